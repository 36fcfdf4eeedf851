/*
 * Row filters for text columns. Each subclass supplies the base class's filter predicate, which
 * receives a row's FilterValue as candidate and compares its string form with the filter's own
 * Value; the column index and value go straight to ComparisonFilter. When either side's underlying
 * Value is null, the negated tests (not begin, not end, not contains) keep the row and the
 * positive tests reject it. The two equality filters handle nulls separately.
 */
using System;
using System.Linq;
using Galtetro.Model;
using Newtonsoft.Json;

namespace Galtetro.Model {
    /// <summary>
    /// Base of the text filters below: each compares a row's value with the filter's own
    /// FilterValue.
    /// </summary>
    [global::System.Serializable]
    public abstract class StringFilter : ComparisonFilter<FilterValue> {
        public StringFilter(int col, FilterValue value) : base(col, value) {
        }
        public StringFilter() {
        }
    }

    [global::System.Serializable]
    public class StringNotBeginwith : StringFilter {
        public StringNotBeginwith(int col, FilterValue value) : base(col, value) {
        }
        public StringNotBeginwith() {
        }
        /// <summary>
        /// The lambda is built anew on each get and reads Value when it runs rather than when it is
        /// built.
        /// </summary>
        protected override  Predicate<FilterValue> filter {
            get {
                return candidate => {
                    // Either side null counts as "does not begin with", so rows with empty cells
                    // stay in.
                    if(candidate.Value == null || Value.Value == null)
                        return true;
                    // StartsWith(string) with no comparison argument is culture-sensitive and
                    // case-sensitive. For example, "Apple" does not start with "app", so that row
                    // passes this filter.
                    return !candidate.ToString().StartsWith(Value.ToString());
                };
            }
        }
    }

    [global::System.Serializable]
    public class StringNotEndwith : StringFilter {
        public StringNotEndwith(int col, FilterValue value) : base(col, value) {
        }
        public StringNotEndwith() {
        }
        protected override Predicate<FilterValue> filter {
            get {
                return candidate => {
                    if(candidate.Value == null || Value.Value == null)
                        return true;
                    // EndsWith(string) is likewise culture-sensitive and case-sensitive.
                    return !candidate.ToString().EndsWith(Value.ToString());
                };
            }
        }
    }

    [global::System.Serializable]
    public class StringContainsFilter : StringFilter {
        public StringContainsFilter(int col, FilterValue value) : base(col, value) {
        }
        public StringContainsFilter() {
        }
        protected override Predicate<FilterValue> filter {
            get {
                return candidate => {
                    // A null on either side rejects the row. Contains is ordinal and
                    // case-sensitive: "Hello" contains "ell" but not "ELL".
                    if(candidate.Value == null || Value.Value == null)
                        return false;
                    return candidate.ToString().Contains(Value.ToString());
                };
            }
        }
    }

    [global::System.Serializable]
    public class StringEndsWithFilter : StringFilter {
        public StringEndsWithFilter(int col, FilterValue value) : base(col, value) { }
        public StringEndsWithFilter() { }
        protected override Predicate<FilterValue> filter {
            get {
                return candidate => {
                    if(candidate.Value == null || Value.Value == null)
                        return false;
                    return candidate.ToString().EndsWith(Value.ToString());
                };
            }
        }
    }

    [global::System.Serializable]
    public class StringEqualsFilter : StringFilter {
        public StringEqualsFilter(int col, FilterValue value) : base(col, value) { }
        public StringEqualsFilter() { }
        protected override Predicate<FilterValue> filter {
            get {
                return candidate => {
                    // A null candidate matches only a filter whose own underlying value is also
                    // null.
                    if(candidate.Value == null) {
                        if(Value.Value == null)
                            return true;
                        return false;
                    }
                    // The row matches if the string forms are equal or the display values are
                    // equal. So a cell whose raw value differs but shows the same text as the
                    // filter value still counts as equal.
                    return Value.ToString().Equals(candidate.ToString()) || Value.DisplayValue == candidate.DisplayValue;
                };
            }
        }
    }

    public class StringNotContainsFilter : StringFilter {
        public StringNotContainsFilter(int col, FilterValue value) : base(col, value) {
        }
        public StringNotContainsFilter() {
        }
        protected override Predicate<FilterValue> filter {
            get {
                return candidate => {
                    // As in the other negated filters, a null on either side keeps the row.
                    if(candidate.Value == null || Value.Value == null)
                        return true;
                    return !candidate.ToString().Contains(Value.ToString());
                };
            }
        }
    }

    [global::System.Serializable]
    public class StringNotEqualsFilter : StringFilter {
        public StringNotEqualsFilter(int col, FilterValue value) : base(col, value) { }
        public StringNotEqualsFilter() { }
        protected override Predicate<FilterValue> filter {
            get {
                return candidate => {
                    // This mirrors StringEqualsFilter's null case: a null candidate is excluded
                    // only when the filter value is null too.
                    if(candidate.Value == null) {
                        if(Value.Value == null)
                            return false;
                        return true;
                    }
                    // Non-null candidates are compared with FilterValue.Equals, not the string and
                    // DisplayValue test that StringEqualsFilter uses. So the two filters need not
                    // be exact opposites.
                    return !Value.Equals(candidate);
         
                };
            }
        }
    }

    [global::System.Serializable]
    public class StringStartsWithFilter : StringFilter {
        public StringStartsWithFilter(int col, FilterValue value) : base(col, value) { }
        public StringStartsWithFilter() { }
        protected override Predicate<FilterValue> filter {
            get {
                return candidate => {
                    // A null on either side rejects the row.
                    if(candidate.Value == null || Value.Value == null)
                        return false;
                    return candidate.ToString().StartsWith(Value.ToString());
                };
            }
        }
    }
}
