// State fields, constructors and Dispose of the two hand-expanded iterators in
// DiagnosticLogHelper.DateRangeIterator.cs (DateRangeIterator) and DiagnosticLogHelper.FrameReader.cs (FrameReader), which
// no file declared; written from how those files use them.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        private sealed partial class DateRangeIterator
        {
            // Parameters, copied into each enumerator by GetEnumerator.
            public List<string> ayci;
            public List<(string, long, long, HashSet<DateTime>)> ayce;
            public DateTime? ayck;
            public IProgress<int> Progress;
            public CancellationToken CancelToken;

            private int ayca;
            private readonly int aycc;
            private JObject current;
            private List<string> aych;
            private List<(string, long, long, HashSet<DateTime>)> aycd;
            private DateTime? SinceDate;
            private IProgress<int> progress;
            private CancellationToken cancelToken;
            private DiagnosticLogSource aycl;
            private long ayco;
            private long processedBytes;
            private int lastPercent;
            private List<(string, long, long, HashSet<DateTime>)>.Enumerator aycr;
            private (string, long, long, HashSet<DateTime>) aycs;
            private IEnumerator<JObject> ayct;
            private string[] aycu;
            private int idIndex;
            private JObject entry;
            private bool done;

            public DateRangeIterator(int state)
            {
                ayca = state;
                aycc = Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// State -3 holds the file enumerator open, and -4 and 1 to 3 the frame enumerator as
            /// well.
            /// </summary>
            void IDisposable.Dispose()
            {
                int state = ayca;
                if (state == -3 || state == -4 || (state >= 1 && state <= 3))
                {
                    try
                    {
                        if (state != -3)
                            DisposeFrameEnumerator();
                    }
                    finally
                    {
                        DisposeFileEnumerator();
                    }
                }
                aycr = default;
                ayct = null;
                aycu = null;
                entry = null;
                current = null;
                ayca = -2;
            }
        }

        private sealed partial class DelegateCache
        {
            public static Func<(string, long, long, HashSet<DateTime>), long> SpanLength;

            /// <summary>
            /// Bytes between a frame span's start and end offsets.
            /// </summary>
            internal long GetSpanLength((string, long, long, HashSet<DateTime>) span) => span.Item3 - span.Item2;
        }

        private sealed partial class FrameReader
        {
            private int aykj;
            private JObject aykk;
            private readonly int aykl;
            private string aykm;
            private long ayko;
            private long aykq;
            private List<string> ayks;
            private Action<long, long, JObject> ayku;
            private FileStream aykw;
            private BinaryReader aykx;

            public FrameReader(int state)
            {
                aykj = state;
                aykl = Environment.CurrentManagedThreadId;
            }
        }
    }
}
