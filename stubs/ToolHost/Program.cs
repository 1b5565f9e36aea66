// Stand-in for the host program's start of a tool window: it loads the plug-in assembly (from its
// own folder, or the path given as the first argument), creates the real DuplicateFinder form and
// runs it.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ToolHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string plugin = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DuplicateFinder.ToolWindow.dll");
            Application.EnableVisualStyles();
            Form tool = (Form)Assembly.LoadFrom(plugin).CreateInstance("DuplicateFinder.DuplicateFinder");
            Application.Run(tool);
        }
    }
}
