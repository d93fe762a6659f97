/*
 * Holds the shared static state of the diagnostic log helper and sets it up lazily. Most fields
 * start unset and are filled by InitializeStateCore, which TryInitializeState calls under
 * InitializationLock so that it completes at most once. Callers are never blocked, and no retry
 * happens after the first failure. Code that reads these fields can check TryInitializeState's
 * result first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        private static Dictionary<Type, string> ModelNames;
        private static Dictionary<string, Type> ModelTypes;
        private static HashSet<string> EnumNames;
        private static HashSet<string> DataTypeNames;
        private static HashSet<string> PartTypeNames;
        private static Regex KnownFileNames;

        private const int FormatVersion = 1;
        /// <summary>
        /// Worked sizes: 64 * 1024 is 65,536 bytes, 8 * 1024 * 1024 is 8,388,608 bytes and 32 *
        /// 1024 * 1024 is 33,554,432 bytes.
        /// </summary>
        private const int BatchBytes = 64 * 1024;
        private const int MaximumQueuedBytes = 8 * 1024 * 1024;
        private const int MaximumFrameBytes = 32 * 1024 * 1024;
        private const string Entropy = "BRILEVIO Desktop Diagnostic Logs v1";
        private static object QueueLock;
        private static object FileLock;
        /// <summary>
        /// Keyed by string; each value pairs a long and a DateTime with a list of (long, long, set
        /// of DateTime) triples and a list of strings.
        /// </summary>
        private static ConcurrentDictionary<string, ValueTuple<long, DateTime, List<ValueTuple<long, long, HashSet<DateTime>>>, List<string>>> FrameIndex;
        private static Queue<string> Pending;
        private static Dictionary<LogEventKind, List<long>> ScheduledEvents;
        private static ConcurrentDictionary<SharingDataChangeSource, byte> ActiveSources;
        private static HashSet<string> RemoteHistoryRecorded;
        private static Dictionary<string, JArray> RemoteRecordHistory;
        private static HashSet<string> RemoteRecordVersions;
        private static Dictionary<string, JArray> RemoteReplacementHistory;
        private static AsyncLocal<OperationContext> Operation;
        private static DefaultContractResolver Contracts;
        /// <summary>
        /// A sentinel object that is compared by reference, so it can never equal any real scalar
        /// value.
        /// </summary>
        private static readonly object UnavailableScalar = new object();
        /// <summary>
        /// Entries here do not keep their key objects alive, and an entry disappears once its key
        /// is garbage collected.
        /// </summary>
        private static ConditionalWeakTable<object, object[]> ScalarStates;
        private static ConcurrentDictionary<Type, Dictionary<string, ValueTuple<JsonProperty, int>>> ScalarProperties;
        private static readonly object FailureLock = new object();
        private static readonly Queue<Exception> PendingFailures = new Queue<Exception>();
        private static HashSet<string> RecordMetadata;
        private static HashSet<string> IdentityFields;
        private static Dictionary<string, Dictionary<string, string>> ModelFields;
        private static HashSet<string> NumericMetadata;
        private static HashSet<string> BooleanMetadata;
        private static HashSet<string> DiagnosticDecisions;
        private static string[] FailureCategories;
        private static string[] TechnicalStages;
        private static byte[] _fingerprintKey;
        private static string Session;
        private static string SessionFile;
        private static System.Threading.Timer _timer;
        private static CongregationDataViewModel _data;
        private static string _file;
        private static int _part;
        private static int _queuedBytes;
        private static int _flushQueued;
        private static int _shuttingDown;
        private static long _sequence;
        private static long _dropped;
        private static DateTime _lastCleanup;
        private static DateTime _fileDay;
        /// <summary>
        /// Each thread has its own copy of this flag, which starts as false.
        /// </summary>
        [ThreadStatic]
        private static bool _reportingFailure;
        private static int _failureLogQueued;
        private static int _suppressedFailures;
        private static int _failureReports;
        private static bool _stateInitialized;
        private static bool _stateInitializationFailed;
        private static readonly object InitializationLock = new object();

        private static bool TryInitializeState()
        {
            // This read pairs with the Volatile.Write below, so a thread that sees true also sees
            // every field InitializeStateCore assigned.
            if (Volatile.Read(ref _stateInitialized))
                return true;
            // TryEnter does not wait. While another thread is initializing, this caller gets false
            // at once instead of blocking.
            if (!Monitor.TryEnter(InitializationLock))
                return false;
            try
            {
                // Check again under the lock, because another thread may have finished
                // initializing between the first read and acquiring the lock.
                if (_stateInitialized)
                    return true;
                // A failure is permanent: later calls return false without running
                // InitializeStateCore again.
                if (_stateInitializationFailed)
                    return false;
                try
                {
                    InitializeStateCore();
                    Volatile.Write(ref _stateInitialized, true);
                    return true;
                }
                catch (Exception error)
                {
                    // The flag is set before reporting. If reporting leads back here on the same
                    // thread, the reentrant lock is acquired and the call returns false rather
                    // than starting initialization again.
                    _stateInitializationFailed = true;
                    ReportFailure(error);
                    return false;
                }
            }
            finally
            {
                Monitor.Exit(InitializationLock);
            }
        }
    }
}
