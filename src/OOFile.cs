/*
 * Collects settings as lines of two backslashes, a space and "key: value" in SB through the Set
 * overloads, and looks keys up with GetString in the text held by SZ.
 */
using System;
using System.Windows.Forms;
using System.Text;


namespace Instrumentation {
  public partial class OOFile: IDisposable {
		protected StringBuilder SB;
		protected string SZ;

    public OOFile() {
			SB = new StringBuilder();
		}

		public string GetString(string szKey) {
			int i, k;

			// The first occurrence of the marker plus "key: " wins, and the value ends at the next
			// newline; a missing key, an empty value or no newline after it all read as "".
			szKey = "\\\\ " + szKey + ": ";
			i = SZ.IndexOf(szKey);
			if (i < 0) return "";
			i += szKey.Length;
			k = SZ.IndexOf(Environment.NewLine, i);
			if (k <= i) return "";

			k -= i;
			return SZ.Substring(i, k);
		}

    public bool Set(string szKey, int val) {
			return Set(szKey, val.ToString());
		}
    public bool Set(string szKey, double val) {
			return Set(szKey, val.ToString());
		}
    public bool Set(string szKey, string szVal) {
			return Set("\\\\ " + szKey + ": " + szVal + Environment.NewLine);
		}

    public bool Set(string sz) {
			if (SB == null) return false;
			SB.Append(sz);
			return true;
		}
    void ReleaseManaged() {
			SB = null;
			SZ = null;
		}
    protected virtual void Dispose(bool disposing) {
      if (disposing) ReleaseManaged();
    }
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
