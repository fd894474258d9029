using System;
using System.Diagnostics;
using System.IO;

namespace Instrumentation
{
    /// def debug
    static class debug
    {
        /// <summary>
        /// Where an exception came from, for the error boxes: "file(line): method" of the first
        /// frame that has source information, or the first frame's method when none has.
        /// </summary>
        public static string get_line(StackTrace st)
        {
            StackFrame[] rgframe = st.GetFrames();
            if (rgframe == null || rgframe.Length == 0)
                return "";
            for (int i = 0; i < rgframe.Length; i++)
            {
                if (rgframe[i].GetFileLineNumber() > 0)
                    return Path.GetFileName(rgframe[i].GetFileName()) + "(" + rgframe[i].GetFileLineNumber() + "): " + rgframe[i].GetMethod().Name;
            }
            return rgframe[0].GetMethod() != null ? rgframe[0].GetMethod().DeclaringType + "." + rgframe[0].GetMethod().Name : "";
        }
    }
    /// end debug
}
