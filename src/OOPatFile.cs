using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class OOPatFile : System.IDisposable
    {
        public int Columns;
        public bool Headers;
        public int Datas;

        public string[] Header;
        public UInt32[,] Data;
        public UInt32[,] DataZ;
        public UInt32[] Bits;
        public UInt32[] Mask;

        public int FileColumns;
        public int FileDatas;
        public int Start;
        public int Length;

        

        public OOPatFile(int Columns, int Datas)
        {
            this.Columns = Columns;
            this.Headers = Headers;
            this.Datas = Datas;

            this.Header = new string[Columns];
            this.Bits = new UInt32[Columns];
            this.Mask = new UInt32[Columns];
            // Data and DataZ share one Columns-by-Datas shape indexed [column, row]; 4 columns by
            // 100 rows gives 400 cells each.
            this.Data = new UInt32[Columns, Datas];
            this.DataZ = new UInt32[Columns, Datas];
        }


        public static OOPatFile Open(string szFile)
        {
            OOPatFile pOOPatFile = Open(szFile, null);
            return pOOPatFile;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Resources are released only on an explicit Dispose call; a false flag does nothing.
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Skips finalization once resources are released.
            GC.SuppressFinalize(this);
        }
    }
}
