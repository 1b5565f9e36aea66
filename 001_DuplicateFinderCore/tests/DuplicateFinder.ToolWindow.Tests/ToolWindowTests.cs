/*
 * Drives the WinForms duplicate finder window on the test thread, in a fresh temporary root for
 * each test. Controls and menu items are looked up by name, inputs are set and buttons clicked,
 * and Application.DoEvents is pumped until the scan button's text returns to "Scan for
 * duplicates". Results are read from the "lb" list's rows and from the count in its first column
 * header. Dispose closes every open form, alerts included, and deletes the root. Tests do not run
 * in parallel, since open forms and the console error stream are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DuplicateFinder.ToolWindow.Tests
{
    /// <summary>
    /// Drives the real tool window as a user does: inputs are set, buttons clicked, and the message
    /// loop pumped until the background scan has finished.
    /// </summary>
    public class ToolWindowTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own
        /// window and root.
        /// </summary>
        private readonly global::DuplicateFinder.DuplicateFinder form = new global::DuplicateFinder.DuplicateFinder();
        private readonly string root = Path.Combine(Path.GetTempPath(), "dftw-" + Guid.NewGuid().ToString("N"));

        public ToolWindowTests()
        {
            Directory.CreateDirectory(root);
            form.Show();
            // Lets the newly shown window handle its pending messages before the test starts
            // clicking.
            Application.DoEvents();
        }

        public void Dispose()
        {
            // The list is copied first, since closing a form removes it from OpenForms during the
            // loop.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            {
                open.Close();
            }
            form.Dispose();
            Directory.Delete(root, true);
        }

        private T Get<T>(string name) where T : Control
        {
            // Searches nested controls too; Single fails unless exactly one control has the name.
            return (T)form.Controls.Find(name, true).Single();
        }

        private ToolStripMenuItem Menu(string name)
        {
            return (ToolStripMenuItem)form.MainMenuStrip.Items[name];
        }

        private ListView List => Get<ListView>("lb");

        /// <summary>
        /// The panel brought to front sits at index 0 of the form's controls, so its name shows
        /// which page is showing.
        /// </summary>
        private string Front => form.Controls[0].Name;

        private string File(string relative, string content)
        {
            string path = Path.Combine(root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Times out after 60 s. A last DoEvents handles messages queued by the final update before
        /// the results are read.
        /// </summary>
        private static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Application.DoEvents();
        }

        /// <summary>Clicks and returns how many modal message boxes came up (each is closed).</summary>
        private int Dialogs(Action click)
        {
            // The timer ticks on the UI thread every 50 ms, also while a modal form runs its own
            // loop inside click. Each tick closes and counts every modal form other than the main
            // window.
            int shown = 0;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Modal).ToList())
                    {
                        shown++;
                        open.Close();
                    }
                };
                timer.Start();
                click();
            }
            return shown;
        }

        private void Next() => Get<Button>("btnSwitchToPathSelection").PerformClick();

        private void Scan(string path)
        {
            Get<TextBox>("txtPath").Text = path;
            Get<Button>("btnScan").PerformClick();
            // The button text returns to "Scan for duplicates" once the background scan has
            // finished.
            Pump(() => Get<Button>("btnScan").Text == "Scan for duplicates");
        }

        private List<string> Rows()
        {
            // Each row is written as "left | right" and sorted, so the tests do not depend on the
            // order in which rows were added.
            return List.Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + " | " + i.SubItems[1].Text).OrderBy(r => r).ToList();
        }

        private int Scanned()
        {
            string header = List.Columns[0].Text;
            // The header starts with the count, for example "4 Files Scanned" gives 4; an empty
            // header means no scan has run.
            return header == "" ? 0 : int.Parse(header.Split(' ')[0]);
        }

        private void Select(params ListViewItem[] items)
        {
            foreach (ListViewItem item in items)
            {
                item.Selected = true;
            }
            // Lets the selection handlers run, so the button states can be checked afterwards.
            Application.DoEvents();
        }

        private ListViewItem[] Items => List.Items.Cast<ListViewItem>().ToArray();

        /// <summary>
        /// Sets only the length, so big files are made quickly; files of the same length read as
        /// equal zero bytes.
        /// </summary>
        private static void Sparse(string path, long length)
        {
            using (FileStream stream = System.IO.File.Create(path))
            {
                stream.SetLength(length);
            }
        }

        /// <summary>
        /// Uppercase hex, so the test checks that the checksum matches regardless of case.
        /// </summary>
        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2")));
            }
        }

        [Fact]
        public void GlobalScanListsEachLaterCopyBesideTheFirstFileSeenAndCounts()
        {
            // Subfolders are scanned before the folder's own files, so sub/one.txt is seen first.
            string first = File("sub/one.txt", "same");
            string two = File("two.txt", "same");
            string three = File("three.txt", "same");
            File("unique.txt", "other");

            Assert.Equal("pnlMode", Front);
            Next();
            Assert.Equal("pnlSettings", Front);
            Scan(root);

            Assert.Equal("pnlResults", Front);
            // Both rows pair sub/one.txt with a later copy; sorted, "three" comes before "two".
            Assert.Equal(new[] { first + " | " + three, first + " | " + two }, Rows());
            // Four files are counted: three copies of "same" and unique.txt.
            Assert.Equal(4, Scanned());
            Assert.Equal("Start Again", Menu("CancelScanToolStripMenuItem").Text);
            Assert.True(Menu("ExportResultsToolStripMenuItem").Enabled);

            // A scan that finds nothing does not keep the previous scan's count.
            Scan(Directory.CreateDirectory(Path.Combine(root, "empty")).FullName);
            Assert.Equal("0 Files Scanned", List.Columns[0].Text);

            // A file that can't be read is skipped; the rest of its folder is still scanned.
            for (int i = 0; i < 20; i++)
            {
                File("many/" + i + ".txt", "many");
            }
            // Opened with FileShare.None for the whole scan, so locked.bin cannot be read, and
            // only the 20 text files are counted.
            using (System.IO.File.Open(Path.Combine(root, "many", "locked.bin"), FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                Scan(Path.Combine(root, "many"));
            }
            Assert.Equal(20, Scanned());
        }

        [Fact]
        public void ImageMusicAndLargeFileFiltersApply()
        {
            string pic1 = File("p/1.jpg", "picture"), pic2 = File("2.jpg", "picture");
            string song1 = File("s/1.mp3", "song"), song2 = File("2.mp3", "song");
            string doc1 = File("d/1.txt", "text"), doc2 = File("2.txt", "text");
            Next();

            Get<RadioButton>("btnPictures").Checked = true;
            Scan(root);
            // With the pictures filter only the two .jpg files are scanned, giving a count of 2.
            Assert.Equal(new[] { pic1 + " | " + pic2 }, Rows());
            Assert.Equal(2, Scanned());

            Get<RadioButton>("btnMusic").Checked = true;
            Scan(root);
            Assert.Equal(new[] { song1 + " | " + song2 }, Rows());

            // Over 100 MiB is skipped and not counted; exactly 100 MiB is still scanned.
            Sparse(Path.Combine(root, "big1.bin"), 104857601);
            Sparse(Path.Combine(root, "big2.bin"), 104857601);
            Sparse(Path.Combine(root, "limit.bin"), 104857600);
            Get<RadioButton>("btnAllFiles").Checked = true;
            Get<CheckBox>("boxLarge").Checked = true;
            Scan(root);
            Assert.Equal(new[] { doc1 + " | " + doc2, pic1 + " | " + pic2, song1 + " | " + song2 }, Rows());
            // Seven are scanned: the six small files plus limit.bin. limit.bin has no copy, so it
            // adds no row, and the two big files are neither counted nor listed.
            Assert.Equal(7, Scanned());
        }

        [Fact]
        public void MissingFolderShowsTheMessageAndStartsNothing()
        {
            Next();
            Get<TextBox>("txtPath").Text = Path.Combine(root, "missing");

            // Exactly one message box is expected, and the page, button text and export menu must
            // stay as they were.
            Assert.Equal(1, Dialogs(() => Get<Button>("btnScan").PerformClick()));
            Assert.Equal("pnlSettings", Front);
            Assert.Equal("Scan for duplicates", Get<Button>("btnScan").Text);
            Assert.False(Menu("ExportResultsToolStripMenuItem").Enabled);
        }

        [Fact]
        public void SpecifiedFileListsItsMatchesAndAMissingFileKeepsTheModePage()
        {
            string chosen = File("chosen.dat", "match me");
            string copy = File("sub/copy.dat", "match me");
            File("other.dat", "no match");
            Get<RadioButton>("boxSpecify").Checked = true;
            Get<TextBox>("txtFilePath").Text = Path.Combine(root, "gone.dat");

            // Next with a file that does not exist raises one message and keeps the mode page in
            // front.
            Assert.Equal(1, Dialogs(Next));
            Assert.Equal("pnlMode", Front);

            Get<TextBox>("txtFilePath").Text = chosen;
            Next();
            Assert.Equal("pnlSettings", Front);
            Scan(root);

            // The chosen file lies under the scanned root, so it is listed as a match of itself
            // beside its copy.
            Assert.Equal(new[] { "Duplicate of specified file: | " + chosen, "Duplicate of specified file: | " + copy }, Rows());
            // The left column holds a label, so only the right-hand buttons follow the selection.
            Select(Items);
            Assert.True(Get<Button>("btnDeleteR").Enabled);
            Assert.False(Get<Button>("btnDeleteL").Enabled);
        }

        [Fact]
        public void ChecksumMustBe32CharactersAndMatchesInAnyCase()
        {
            string match = File("sub/a.bin", "checksum content");
            File("b.bin", "something else");
            Get<RadioButton>("boxChecksum").Checked = true;
            // Dropping the first character leaves 31 characters, which must be rejected.
            Get<TextBox>("txtHash").Text = Md5("checksum content").Substring(1);

            Assert.Equal(1, Dialogs(Next));
            Assert.Equal("pnlMode", Front);

            Get<TextBox>("txtHash").Text = Md5("checksum content");
            Next();
            Assert.Equal("pnlSettings", Front);
            Scan(root);

            // Only sub/a.bin has that content, so exactly one row is listed.
            Assert.Equal(new[] { "Duplicate of specified checksum: | " + match }, Rows());
        }

        [Fact]
        public void DeleteRemovesOnlyTheSelectedRowsFilesFromTheChosenColumn()
        {
            File("a/1.txt", "A"); File("a2.txt", "A");
            File("b/1.txt", "B"); File("b2.txt", "B");
            File("c/1.txt", "C"); File("c2.txt", "C");
            Next();
            Scan(root);
            ListViewItem[] rows = Items;
            // The paths are kept before deleting, so the checks can tell which files are gone.
            string[] left = rows.Select(r => r.SubItems[0].Text).ToArray();
            string[] right = rows.Select(r => r.SubItems[1].Text).ToArray();

            // Two neighbouring rows: removing the first must not skip the second.
            Select(rows[0], rows[1]);
            Get<Button>("btnDeleteR").PerformClick();
            // Only the third row remains, and the files on the right of the two deleted rows are
            // gone from disk.
            Assert.Equal(new[] { rows[2] }, Items);
            Assert.False(System.IO.File.Exists(right[0]) || System.IO.File.Exists(right[1]));
            Assert.True(left.All(System.IO.File.Exists) && System.IO.File.Exists(right[2]));

            Select(rows[2]);
            // The left delete removes only the left file of the selected row and leaves its
            // right-hand file.
            Get<Button>("btnDeleteL").PerformClick();
            Assert.Empty(Items);
            Assert.False(System.IO.File.Exists(left[2]));
            Assert.True(System.IO.File.Exists(right[2]));

            // In the file mode the left column holds a label, so a right-hand delete leaves the left button off.
            string chosen = File("chosen.txt", "D"), copy = File("d/copy.txt", "D");
            // After a scan this menu item reads "Start Again" and returns to the mode page.
            Menu("CancelScanToolStripMenuItem").PerformClick();
            Get<RadioButton>("boxSpecify").Checked = true;
            Get<TextBox>("txtFilePath").Text = chosen;
            Next();
            Scan(root);
            Select(Items.Single(r => r.SubItems[1].Text == copy));
            Get<Button>("btnDeleteR").PerformClick();
            Assert.False(System.IO.File.Exists(copy));
            Assert.False(Get<Button>("btnDeleteL").Enabled);
        }

        [Fact]
        public void AFolderThatCannotBeOpenedReachesTheHostsErrorLogAndAlert()
        {
            File("sub/1.txt", "x");
            File("2.txt", "x");
            Next();
            Scan(root);
            // Deleting the folder after the scan leaves the first row's left path pointing into a
            // folder that no longer exists.
            Directory.Delete(Path.Combine(root, "sub"), true);
            Select(Items);

            TextWriter stderr = Console.Error;
            StringWriter log = new StringWriter();
            // Console.Error is redirected to capture the log and is put back in a finally block,
            // so later tests write to the real stream.
            Console.SetError(log);
            try
            {
                Get<Button>("btnViewL").PerformClick();
            }
            finally
            {
                Console.SetError(stderr);
            }

            Assert.Contains("Exception", log.ToString());
            // The alert is found among the open forms by its text.
            Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.Text == "The file or folder specified may no longer exist.");
        }

        [Fact]
        public void ExportWritesTheListedRows()
        {
            string a1 = File("a/1.txt", "A"), a2 = File("a2.txt", "A");
            string b1 = File("b/1.txt", "B"), b2 = File("b2.txt", "B");
            Next();
            Scan(root);

            Menu("ExportResultsToolStripMenuItem").PerformClick();

            Form alert = Application.OpenForms.Cast<Form>().Single(f => f.Text.StartsWith("Results saved to "));
            // The alert's text carries the export file's path after its fixed prefix.
            string export = alert.Text.Substring("Results saved to ".Length);
            string[] lines = System.IO.File.ReadAllLines(export);
            // The file is deleted before the assertion, so it does not stay behind when the check
            // fails.
            System.IO.File.Delete(export);
            // Each line holds the left and right paths of one row, separated by a tab.
            Assert.Equal(new[] { a1 + "\t" + a2, b1 + "\t" + b2 }, lines.OrderBy(l => l));
        }

        [Fact]
        public void CancelStopsTheScanStartAgainClearsAndBackReturns()
        {
            // 200 equal files in separate folders would give 199 rows in a full scan, enough that
            // a cancel right after the start is expected to stop the scan early.
            for (int i = 0; i < 200; i++)
            {
                File("d" + i + "/f.txt", "same");
            }
            Next();
            Get<Button>("btnBack").PerformClick();
            Assert.Equal("pnlMode", Front);
            Next();

            Get<TextBox>("txtPath").Text = root;
            Get<Button>("btnScan").PerformClick();
            // Canceled right after the click, while the background scan is still running.
            Menu("CancelScanToolStripMenuItem").PerformClick();
            Assert.Equal("Start Again", Menu("CancelScanToolStripMenuItem").Text);
            // Until the cancelled scan has ended, Start Again does nothing, so no new scan meets the busy worker.
            Menu("CancelScanToolStripMenuItem").PerformClick();
            Assert.Equal("pnlResults", Front);
            Pump(() => Get<Button>("btnScan").Text == "Scan for duplicates");
            // Fewer than 200 files scanned and fewer than 199 rows show that the scan stopped
            // before its end.
            Assert.True(Scanned() < 200);
            Assert.True(List.Items.Count < 199);

            Menu("CancelScanToolStripMenuItem").PerformClick();
            Assert.Equal("pnlMode", Front);
            Next();
            Scan(root);
            // A scan that is not canceled lists every later copy beside the first file seen: 199
            // rows.
            Assert.Equal(199, List.Items.Count);
            Menu("CancelScanToolStripMenuItem").PerformClick();
            // Start Again also empties the results list.
            Assert.Empty(List.Items);
            Assert.Equal("pnlMode", Front);
        }
    }
}
