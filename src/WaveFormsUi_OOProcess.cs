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

        /// <summary>
        /// Writes this instance's record (process id, index, device) to the file named by the
        /// index. The file stays open for the life of the process, so the record is rewritten in
        /// place and a new index moves the record to a new file.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Update(int index, string szDevice)
        {
            try
            {
                if (ProcessFile != null && index != Index)
                {
                    string szOld = ProcessFile.Name;
                    ProcessFile.Dispose();
                    ProcessFile = null;
                    File.Delete(szOld);
                }
                if (ProcessFile == null)
                {
                    Directory.CreateDirectory(szPDir);
                    ProcessFile = new FileStream(szPDir + index + ".txt", FileMode.Create, FileAccess.Write, FileShare.Read);
                }
                Index = index;
                byte[] rgb = System.Text.Encoding.UTF8.GetBytes(System.Diagnostics.Process.GetCurrentProcess().Id + Environment.NewLine + index + Environment.NewLine + szDevice + Environment.NewLine);
                ProcessFile.SetLength(0);
                ProcessFile.Write(rgb, 0, rgb.Length);
                ProcessFile.Flush();
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// The records of the other running instances; a record whose process has ended is
        /// skipped.
        /// </summary>
        public static System.Collections.Generic.List<ProcInfo> Others()
        {
            System.Collections.Generic.List<ProcInfo> rg = new System.Collections.Generic.List<ProcInfo>();
            if (!Directory.Exists(szPDir))
                return rg;
            int pidSelf = System.Diagnostics.Process.GetCurrentProcess().Id;
            foreach (string sz in Directory.GetFiles(szPDir, "*.txt"))
            {
                try
                {
                    string[] rgsz;
                    using (StreamReader sr = new StreamReader(new FileStream(sz, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                        rgsz = sr.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                    ProcInfo pi = new ProcInfo();
                    pi.pid = int.Parse(rgsz[0]);
                    pi.index = int.Parse(rgsz[1]);
                    pi.device = rgsz[2];
                    if (pi.pid != pidSelf && !System.Diagnostics.Process.GetProcessById(pi.pid).HasExited)
                        rg.Add(pi);
                }
                catch (Exception)
                {
                }
            }
            return rg;
        }
    }
    /// end OOProcess
}
