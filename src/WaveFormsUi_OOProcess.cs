using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;

namespace Instrumentation
{
    /// def ProcInfo
    public class ProcInfo
    {
        public int pid;
        public int index;
        public string device;
    }
    /// end ProcInfo

    /// def OOProcess
    public partial class OOProcess
    {
        /// <summary>
        /// Per-user folder under LocalApplicationData that holds the records of running instances.
        /// </summary>
        static string szPDir = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Calritor\\WaveForms\\Processes\\";
        static int Index = 0;
        static FileStream ProcessFile = null;

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Update(string szDevice)
        {
            // Uses this instance's static Index, so every caller in the process updates the same
            // record.
            bool ret = Update(Index, szDevice);
            return ret;
        }
    }
    /// end OOProcess
}
