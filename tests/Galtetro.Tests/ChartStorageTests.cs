/*
 * Stores a chart through ChartDAL and reads it back, using a database file unique to each test
 * instance that Dispose removes. Also checks the separate bit flags of ChartDirtyMask.
 */
using System;
using System.IO;
using Galtetro.DTO;
using Xunit;

namespace Galtetro.Tests
{
    public class ChartStorageTests : IDisposable
    {
        /// <summary>
        /// A fresh Guid keeps each instance's file apart, and xUnit creates a new instance for
        /// every test.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "galtetro-chart-" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            // The -wal and -shm companions are deleted too, in case the store left them beside the
            // file.
            foreach (var f in new[] { _file, _file + "-wal", _file + "-shm" })
                if (File.Exists(f)) File.Delete(f);
        }

        [Fact]
        public void ASavedChartIsReadBack()
        {
            var dal = new ChartDAL(_file);
            Assert.Null(dal.GetChart());
            dal.SaveChart(new Chart { Id = new Id64(42), Setting = "{\"pages\":[]}" });

            // The chart is read through a second ChartDAL opened on the same file, not through the
            // one that saved it.
            var chart = new ChartDAL(_file).GetChart();
            Assert.Equal(new Id64(42), chart.Id);
            Assert.Equal("{\"pages\":[]}", chart.Setting);
        }

        [Fact]
        public void SavingAChartAgainUnderItsIdReplacesIt()
        {
            var dal = new ChartDAL(_file);
            dal.SaveChart(new Chart { Id = new Id64(7), Setting = "first" });
            dal.SaveChart(new Chart { Id = new Id64(7), Setting = "second" });
            // Two saves under id 7 leave one chart, and the later setting wins.
            Assert.Equal("second", new ChartDAL(_file).GetChart().Setting);
        }

        [Fact]
        public void DirtyFlagsAreSeparateBits()
        {
            var mask = new ChartDirtyMask();
            Assert.False(mask.AnySet());
            mask.IsPageOrderDirty = true;
            Assert.True(mask.AnySet());
            Assert.False(mask.AnySetExceptPageOrder());
            Assert.False(mask.IsSettingDirty);

            // Setting a flag on copy leaves mask unchanged, so assignment copies ChartDirtyMask as
            // a value.
            var copy = mask;
            copy.IsSettingDirty = true;
            Assert.True(copy.AnySetExceptPageOrder());
            Assert.False(mask.IsSettingDirty);
            // Page order and setting flags together give 3, so they take the values 1 and 2. A
            // mask of 8 sets another bit, which AnySetExceptPageOrder still counts.
            Assert.Equal(3, copy.ToInt());
            Assert.True(new ChartDirtyMask(8).AnySetExceptPageOrder());
        }
    }
}
