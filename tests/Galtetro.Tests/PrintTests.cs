/*
 * Prints the sample's 销售明细 with sixty extra rows through MainForm.Print, then checks the PDF the
 * printer writes. Before printing, the test records which PDFs already exist. WaitForNewPdf polls
 * until a new file appears and the print queue is empty, ReadPages splits pdftotext's text into
 * pages, and Run starts each command-line tool and returns its standard output. The assertions
 * check that the title appears only on the first page, that the sixty customer codes print once
 * each and in order, and that the total is on the last page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    /// <summary>
    /// Printing on the default printer: CUPS's PDF printer (see the README), which writes each job
    /// into the user's PDF folder, read back with pdftotext.
    /// </summary>
    public class PrintTests : SampleWindowTests
    {
        /// <summary>
        /// The folder the PDF printer writes into, under the user's personal folder.
        /// </summary>
        private readonly string _pdfFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PDF");

        public PrintTests()
            : base(false)
        {
        }

        [Fact]
        public void ALongTablePrintsEveryRowOnceOnPagesAfterTheTitle()
        {
            var main = Program.MainForm = new MainForm();
            var project = main.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id).Result;
            main.ProjectHierarchy.FindAndSelectNode(project.GetAllTableNodes().First(n => n.Name == "销售明细"));
            main.OpenTable();
            var table = main.CurrentTable;
            // Sixty rows more before the total row, each with a customer of its own.
            int first = table.Rows.Count - 1;
            table.Rows.Insert(first, 60);
            for (int i = 0; i < 60; i++)
                table[first + i, 1].UpdateValue("R" + (i + 1).ToString("000"));
            // Files already present are recorded, so an older PDF is never taken for this job.
            var before = Directory.Exists(_pdfFolder) ? Directory.GetFiles(_pdfFolder, "*.pdf") : new string[0];

            main.Print();

            var pages = ReadPages(WaitForNewPdf(before));
            Assert.True(pages.Length >= 2);
            Assert.Contains("销售明细表", pages[0]);
            Assert.DoesNotContain(pages.Skip(1), p => p.Contains("销售明细表"));
            var printed = pages.SelectMany(p => Regex.Matches(p, @"R\d{3}").Cast<Match>().Select(m => m.Value)).ToList();
            Assert.Equal(Enumerable.Range(1, 60).Select(i => "R" + i.ToString("000")), printed);
            // The total row prints after all the rows, so its 2,756.00 must be on the last page.
            Assert.Contains("2,756.00", pages.Last());
        }

        private string WaitForNewPdf(string[] before)
        {
            // 120 polls, 500 ms apart, give the printer about a minute.
            for (int wait = 0; wait < 120; wait++)
            {
                Thread.Sleep(500);
                var added = Directory.Exists(_pdfFolder) ? Directory.GetFiles(_pdfFolder, "*.pdf").Except(before).ToList() : null;
                // An empty "lpstat -o" means no job is still queued, so the PDF is complete before
                // it is read. Single throws if more than one new PDF appeared.
                if (added != null && added.Count > 0 && Run("lpstat", "-o").Trim().Length == 0)
                    return added.Single();
            }
            // Reached only when no new PDF appeared, or the queue never emptied, within that
            // minute.
            throw new TimeoutException("the PDF printer wrote no file into " + _pdfFolder);
        }

        private static string[] ReadPages(string pdf)
        {
            // pdftotext ends each page with a form feed.
            var pages = Run("pdftotext", "-layout \"" + pdf + "\" -").Split('\f');
            // The form feed after the last page leaves an empty last piece, which is dropped. For
            // example, two pages split into three pieces and two are kept.
            return pages.Take(pages.Length - 1).ToArray();
        }

        private static string Run(string program, string arguments)
        {
            // Standard output can be redirected only when UseShellExecute is false.
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                // The output is read to the end before WaitForExit, so a large output cannot fill
                // the pipe and stall the child process.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
