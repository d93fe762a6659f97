using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        private sealed partial class OperationContext : IDisposable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void FlushBatch()
            {
                try
                {
                    FlushExpiredRecords(this);
                    // Skips the summary rather than blocking when the queue lock is held
                    // elsewhere.
                    if (Monitor.TryEnter(QueueLock))
                    {
                        try
                        {
                            // Only a top-level scope writes a summary, and only when at least ten
                            // distinct keys across the three sets were touched; a key in several
                            // sets counts once.
                            if (!Disposed && Parent == null && AddedKeys.Union(ExcludedKeys).Union(RemovedKeys).Count() >= 10)
                            {
                                // Inserted counts excluded keys in neither the added nor the
                                // removed set, so a key in two sets is not counted twice.
                                Write(LogEventKind.BatchSummary, BatchName, (object)new ChangeSummary<int, int, int>(
                                    AddedKeys.Count,
                                    ExcludedKeys.Except(AddedKeys).Except(RemovedKeys).Count(),
                                    RemovedKeys.Count), false);
                            }
                        }
                        finally
                        {
                            Monitor.Exit(QueueLock);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ReportFailure(ex);
                }
                finally
                {
                    aydr = null;
                    // Runs even on failure, so the enclosing scope always becomes current again.
                    Operation.Value = Parent;
                }
            }
        }
    }
}
