/*
 * Tests that row filters chained with First, And and Or keep the expected row keys from a
 * two-column source. They also check that an extract filter draws only from the rows kept before
 * it, that a date filter compares day values, and that serializing and reloading a filter set
 * gives back the same filters and results. Each test builds its own filter set and applies it to a
 * fresh source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galtetro.Model;
using Xunit;

namespace Galtetro.Tests
{
    public class FilterTests
    {
        // Column 0: numbers, column 1: text, rows keyed 1..5.
        private static List<Dictionary<int, FilterValue>> Source()
        {
            // Traced by key, the rows are: 1 = (5, "apple"), 2 = (12, "banana"), 3 = (null, ""), 4
            // = (30, "avocado") and 5 = (12, null).
            object[] numbers = { 5, 12, null, 30, 12 };
            object[] texts = { "apple", "banana", "", "avocado", null };
            var source = new List<Dictionary<int, FilterValue>> { new Dictionary<int, FilterValue>(), new Dictionary<int, FilterValue>() };
            for (int i = 0; i < numbers.Length; i++)
            {
                source[0][i + 1] = FilterValue.FromObject(numbers[i]);
                source[1][i + 1] = FilterValue.FromObject(texts[i]);
            }
            return source;
        }

        [Fact]
        public void FirstAndOrCombineTheFiltersRows()
        {
            var filters = new C1FlexGridFilters();
            filters.First(new GreaterThanFilter<int>(0, 10))
                   .And(new StringStartsWithFilter(1, FilterValue.FromObject("a")));
            // Greater than 10 keeps rows 2, 4 and 5; of these, only row 4's text starts with "a",
            // since "banana" does not and a null text does not match.
            Assert.Equal(new[] { 4 }, filters.Apply(Source()));
            Assert.Equal(1, filters.ResultCount);

            // Or adds the rows whose text is empty, both "" and null (rows 3 and 5), to row 4; the
            // result is sorted because only the set of keys is asserted.
            filters.Or(new EmptyFilter(1));
            Assert.Equal(new[] { 3, 4, 5 }, filters.Apply(Source()).OrderBy(k => k));
        }

        [Fact]
        public void AnExtractFilterTakesOnlyFromTheRowsKeptSoFar()
        {
            var filters = new C1FlexGridFilters();
            filters.First(new StringNotEqualsFilter(1, FilterValue.FromObject("banana")))
                   .And(new EquidistanceFilter(0, 2));
            // An equidistance filter joined by And after another filter is reported as an extract
            // filter.
            Assert.True(filters.IsExtract(filters.filters[1]));
            // Rows 1, 3, 4 and 5 remain (a null text is kept by "not equals"); every second is taken.
            Assert.Equal(new[] { 1, 4 }, filters.Apply(Source()));
        }

        [Fact]
        public void AnOrFirstFilterStartsFromNoRows()
        {
            var filters = new C1FlexGridFilters();
            filters.Or(new StringContainsFilter(1, FilterValue.FromObject("an")));
            // Or starts from an empty set here, so only row 2 is kept: "banana" contains "an",
            // while "apple" and "avocado" do not.
            Assert.Equal(new[] { 2 }, filters.Apply(Source()));
        }

        [Fact]
        public void ADateFilterComparesTheDaysOfBothValues()
        {
            var source = new List<Dictionary<int, FilterValue>> { new Dictionary<int, FilterValue>
            {
                [1] = FilterValue.FromObject(new DateTime(2026, 3, 5, 15, 0, 0)),
                [2] = FilterValue.FromObject(new DateTime(2026, 3, 4, 18, 0, 0)),
                [3] = FilterValue.FromObject(new DateTime(2026, 3, 6, 8, 0, 0)),
            } };
            var filters = new C1FlexGridFilters();
            // The threshold is 5 March at 10:00, so row 2 (4 March) is dropped and rows 1 (5
            // March) and 3 (6 March) are kept.
            filters.First(new GreaterThanOrEqualsFilter<FilterValue>(0, FilterValue.FromObject(new DateTime(2026, 3, 5, 10, 0, 0))));
            Assert.Equal(new[] { 1, 3 }, filters.Apply(source));
        }

        [Fact]
        public void SerializeAndDeserializeKeepTheFilters()
        {
            var filters = new C1FlexGridFilters();
            filters.First(new GreaterThanFilter<int>(0, 10))
                   .And(new StringStartsWithFilter(1, FilterValue.FromObject("a")))
                   .Or(new EmptyFilter(1));
            var text = filters.Serialize();

            var loaded = new C1FlexGridFilters();
            loaded.Deserialize(text);
            Assert.Equal(filters.filters.Select(f => f.GetType()), loaded.filters.Select(f => f.GetType()));
            // The filter added with First comes back from loading with relation And.
            Assert.Equal(new[] { FilterRelation.And, FilterRelation.And, FilterRelation.Or }, loaded.filters.Select(f => f.relation).ToArray());
            Assert.Equal(filters.Apply(Source()).OrderBy(k => k), loaded.Apply(Source()).OrderBy(k => k));

            // An extract filter keeps the number of rows it takes.
            foreach (var extract in new FilterBase[] { new EquidistanceFilter(0, 2), new RandomFilter(0, 2), new PPSFilter(0, 2) })
            {
                var reloaded = new C1FlexGridFilters();
                // Each extract filter is the only one in its set, so it samples 2 of the 5 rows.
                // Only the count is checked, because random and PPS sampling may pick different
                // rows.
                reloaded.Deserialize(new C1FlexGridFilters().First(extract).Serialize());
                Assert.Equal(2, reloaded.Apply(Source()).Count);
            }
        }
    }
}
