using Microsoft.VisualBasic.Devices;

namespace DuplicateFinder.My
{
    /// <summary>
    /// Takes the place of the My.MyProject module that the VB compiler generated for the project this
    /// form came from: only the Computer that btnSwitchToPathSelection_Click asks for a file.
    /// </summary>
    internal static class MyProject
    {
        private static readonly Computer computer = new Computer();

        internal static Computer Computer
        {
            get
            {
                return computer;
            }
        }
    }
}
