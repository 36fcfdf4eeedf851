/*
 * Checks a page strip of round tab buttons. Selecting with a null value falls to the first tab. A
 * left mouse-down on another tab then moves the selection, switches which tab is checked and
 * raises the change callback once more.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class ChartPageStripTests
    {
        [Fact]
        public void ClickingAPageTabSelectsThatPage()
        {
            var strip = new ChartPagePanelEx { Width = 500, Height = 40 };
            var tabs = new[] { "p1", "p2", "p3" }.Select(id => new RoundButton_TransparentBackground { Text = "页" + id, Value = new StringOperand(id) }).ToList();
            strip.PopuldateButtonList(new List<RoundButton_TransparentBackground>(tabs));
            int changes = 0;
            strip.SelectedValueChangedHandle = () => changes++;
            strip.AllowChangeSelectedButtonOnClick = () => true;
            // A null value selects the first button, "p1", and counts as one change, so changes is
            // 1 before any click.
            strip.TrySelectButtonByValue(null);
            Assert.Equal("p1", strip.SelectedButtonValue);
            Assert.Equal(1, changes);

            // OnMouseDown is protected, so it is reached by reflection in place of a real click on
            // the third tab. AllowChangeSelectedButtonOnClick was set above to return true.
            typeof(RoundButton_TransparentBackground).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tabs[2], new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });

            Assert.Equal("p3", strip.SelectedButtonValue);
            Assert.True(tabs[2].Checked && !tabs[0].Checked);
            // The click adds exactly one change to the one made by the null selection.
            Assert.Equal(2, changes);
        }
    }
}
