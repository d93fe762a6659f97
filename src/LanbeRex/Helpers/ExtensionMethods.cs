/*
 * Extension helpers that flatten an exception chain into numbered text and wrap a sequence in an
 * ObservableCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LanbeRex.Helpers
{
    public static class ExtensionMethods
    {
        public static string GetAllExceptions(this Exception ex)
        {
            var i = 0;
            var strMessage = "EXCEPTION #{0}:\r\n{1}";
            var ret = string.Format(strMessage, ++i, ex.ToString());

            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                // Inner exceptions add only their Message, unlike the outermost's full ToString,
                // and are numbered #2, #3 and so on.
                ret += "\r\n============\r\n" + string.Format(strMessage, ++i, ex.Message);
            }

            return ret;
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> col)
        {
            return new ObservableCollection<T>(col);
        }
    }
}
