// Stand-in for the host program's API class, which the duplicate finder tool window
// (DuplicateFinder.DuplicateFinder) calls. The real host can't be had; this holds only the members
// the tool window calls. Text passes untranslated, errors go to standard error, the busy indicator
// is the wait cursor and an alert is a small window that closes itself.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace System_Ninja
{
    public static class API
    {
        public static string translate_string(string str)
        {
            return str;
        }

        public static void translate_form(Form form)
        {
        }

        public static void start_progress_marquee(bool start)
        {
            Application.UseWaitCursor = start;
        }

        public static void write_error(Exception ex)
        {
            Console.Error.WriteLine(ex.ToString());
        }

        /// <summary>
        /// Writes each row of the list, its columns separated by a tab, to a new text file in the
        /// temporary folder, and tells where.
        /// </summary>
        public static void save_listview_to_log(ListView list)
        {
            StringBuilder text = new StringBuilder();
            foreach (ListViewItem item in list.Items)
            {
                string[] cells = new string[item.SubItems.Count];
                for (int i = 0; i < cells.Length; i++)
                {
                    cells[i] = item.SubItems[i].Text;
                }
                text.AppendLine(string.Join("\t", cells));
            }
            string path = Path.Combine(Path.GetTempPath(), "DuplicateFinder-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
            File.WriteAllText(path, text.ToString());
            Console.WriteLine("Results saved to " + path);
            display_tooltip_alert("Results saved to " + path);
        }

        public static void display_tooltip_alert(string text)
        {
            Form alert = new Form();
            alert.Text = text;
            alert.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            alert.ShowInTaskbar = false;
            alert.TopMost = true;
            alert.StartPosition = FormStartPosition.Manual;
            alert.ClientSize = new Size(420, 40);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            alert.Location = new Point(area.Right - alert.Width - 10, area.Bottom - alert.Height - 10);
            Label label = new Label();
            label.Text = text;
            label.Dock = DockStyle.Fill;
            alert.Controls.Add(label);
            Timer timer = new Timer();
            timer.Interval = 5000;
            timer.Tick += delegate { alert.Close(); };
            alert.FormClosed += delegate { timer.Dispose(); };
            timer.Start();
            alert.Show();
        }
    }
}
