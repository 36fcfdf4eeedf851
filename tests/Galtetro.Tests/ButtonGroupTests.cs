/*
 * Checks that ChartRender_ButtonGroup fills a ButtonGroupControl with one round button per value
 * of the card's data source, and that a click moves the selection and raises the change handler.
 * It also checks that rendering again keeps the selected value. Render builds a button-group card
 * whose formula the renderer looks up through a lambda, so the operand passed in is what that
 * formula yields. Press calls the non-public OnMouseDown by reflection to act as a left click.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class ButtonGroupTests
    {
        private static ButtonGroupControl Render(ButtonGroupControl group, Operand source, IsFillFormula fill)
        {
            var card = new ChartCard_AnNiuZu { DataSourceFormula = "Regions()", ButtonWidth = 80, ButtonHeight = 30 };
            var renderer = new ChartRender_ButtonGroup();
            // The first lambda answers only the card's formula "Regions()", with the given
            // operand, and null for anything else; the second returns the same fill settings
            // whatever it is asked for, and those may be null.
            renderer.Render(group, renderer.GetChartRenderSetting(card, f => f == "Regions()" ? source : null, f => fill));
            return group;
        }

        private static void Press(ButtonGroupElement_RoundButton button)
        {
            // Point (5, 5) lies inside any 80 × 30 button.
            typeof(ButtonGroupElement_RoundButton).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        [Fact]
        public void ButtonsAreLaidOutForTheValuesAndAClickSelectsOne()
        {
            var group = new ButtonGroupControl { Width = 400, Height = 100 };
            int changes = 0;
            group.SelectedValueChangedHandle = () => changes++;
            // From "b|a||b|c" the buttons asserted below are a, b and c: the empty value and the
            // second b give no button, and with IsLqAsc set they come in ascending order.
            Render(group, new StringOperand("b|a||b|c"), new IsFillFormula { IsLqAsc = true });

            var buttons = group.Controls.Cast<ButtonGroupElement_RoundButton>().ToList();
            // For the locations checked next: three buttons of 80 with two gaps of 30 take 300 of
            // the 400 pixels, so the row starts at (400 − 300) / 2 = 50 and each next button
            // starts 110 further on; the top is (100 − 30) / 2 = 35.
            Assert.Equal(new[] { "a", "b", "c" }, buttons.Select(b => b.Text));
            // One row of three 80-pixel buttons, 30 apart, centred in 400 x 100.
            Assert.Equal(new[] { new Point(50, 35), new Point(160, 35), new Point(270, 35) }, buttons.Select(b => b.Location));
            // Rendering already selects the first button and raises the handler once, before any
            // click.
            Assert.True(buttons[0].Checked);
            Assert.Equal(1, changes);

            // Clicking the third button must select c, uncheck the first and raise the handler a
            // second time.
            Press(buttons[2]);
            Assert.Equal("c", group.SelectedButtonValue.ToStringOp().Value);
            Assert.False(buttons[0].Checked);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void ARefreshKeepsTheSelectedButtonWhereverItMoved()
        {
            // With no fill settings the values keep their source order, so c is the last button.
            var group = Render(new ButtonGroupControl { Width = 400, Height = 100 }, new StringOperand("a|b|c"), null);
            Press(group.Controls.Cast<ButtonGroupElement_RoundButton>().Last());

            // Here c moves from third to second place, and the selection must follow the value,
            // not the position.
            Render(group, new StringOperand("x|c"), null);
            Assert.Equal("c", group.SelectedButtonValue.ToStringOp().Value);
        }
    }
}
