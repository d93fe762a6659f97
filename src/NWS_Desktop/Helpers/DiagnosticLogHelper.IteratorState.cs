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
            public List<string> ErrorList;
            public List<(string, long, long, HashSet<DateTime>)> Spans;
            public DateTime? Since;
            public IProgress<int> Progress;
            public CancellationToken CancelToken;

            private int stateCode;
            private readonly int initialThreadId;
            private JObject current;
            private List<string> errors;
            private List<(string, long, long, HashSet<DateTime>)> spans;
            private DateTime? SinceDate;
            private IProgress<int> progress;
            private CancellationToken cancelToken;
            private DiagnosticLogSource logSource;
            private long totalSpanBytes;
            private long processedBytes;
            private int lastPercent;
            private List<(string, long, long, HashSet<DateTime>)>.Enumerator spanEnumerator;
            private (string, long, long, HashSet<DateTime>) currentSpan;
            private IEnumerator<JObject> frameEnumerator;
            private string[] entryLines;
            private int idIndex;
            private JObject entry;
            private bool done;

            public DateRangeIterator(int state)
            {
                stateCode = state;
                initialThreadId = Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// State -3 holds the file enumerator open, and -4 and 1 to 3 the frame enumerator as
            /// well.
            /// </summary>
            void IDisposable.Dispose()
            {
                int state = stateCode;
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
                spanEnumerator = default;
                frameEnumerator = null;
                entryLines = null;
                entry = null;
                current = null;
                stateCode = -2;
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
            private int stateCode;
            private JObject current;
            private readonly int initialThreadId;
            private string logPath;
            private long startOffset;
            private long stopPosition;
            private List<string> names;
            private Action<long, long, JObject> recordCallback;
            private FileStream logStream;
            private BinaryReader binaryReader;

            public FrameReader(int state)
            {
                stateCode = state;
                initialThreadId = Environment.CurrentManagedThreadId;
            }
        }
    }
}
