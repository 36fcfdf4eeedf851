using System;
using System.Windows.Forms;
using Xunit;

namespace Galtetro.Tests
{
    /// <summary>
    /// Pasting values into the sample's 销售明细 opened from the main window.
    /// </summary>
    public class PasteTests : SampleWindowTests
    {
        [Fact]
        public void APriceCopiedAndPastedIsStoredAsANumber()
        {
            var editor = Open("销售明细");
            editor.Select(2, 4, 2, 4);
            editor.Copy();
            editor.Select(1, 4, 1, 4);

            // The clipboard is read on the window's thread, so the window has its handle and
            // messages are pumped while the paste runs, as in the running program.
            Assert.NotEqual(IntPtr.Zero, _main.View.Handle);
            var paste = editor.PasteValue();
            while (!paste.IsCompleted)
                Application.DoEvents();
            paste.Wait();

            Assert.Equal(12.5, Table[1, 4].Value);
        }
    }
}
