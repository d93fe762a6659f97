/*
 * Shuts the diagnostic log down and decides whether a JSON value holds readable content. Shutdown
 * runs at most once: it disposes the timer, then a thread-pool task flushes pending events. That
 * task writes a session-ended event only when the queue is empty and nothing was dropped, then
 * flushes again. Exceptions at each stage go to ReportFailure instead of propagating.
 */
using CsvHelper;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        /// <summary>
        /// Recurses through the token. An object with both a Name and an InnerException property
        /// counts as readable at once; otherwise any readable property or array element is enough.
        /// Non-string scalars are always readable, and strings need an ASCII letter, so "404" is
        /// false and "E1" is true.
        /// </summary>
        private static bool HasReadableDetails(JToken value)
        {
            if (value == null || value.Type == JTokenType.Null)
            {
                return false;
            }
            if (value is JObject o)
            {
                if (o.Property("Name") != null && o.Property("InnerException") != null)
                    return true;
                return o.Properties().Any(p => HasReadableDetails(p.Value));
            }
            if (value is JArray a)
            {
                return a.Any(HasReadableDetails);
            }
            return value.Type != JTokenType.String ||
                   Regex.IsMatch(value.ToString(), @"[A-Za-z]");
        }

        internal static void Shutdown()
        {
            try
            {
                // Shutdown does nothing when state can't be initialised.
                if (!TryInitializeState())
                {
                    return;
                }

                ShutdownCore();
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShutdownCore()
        {
            try
            {
                // Only the first call swaps 0 to 1 and continues; later or concurrent calls see 1
                // and return.
                if (Interlocked.Exchange(ref _shuttingDown, 1) != 0)
                {
                    return;
                }

                _timer?.Dispose();
                // ShutdownCore returns before this task finishes flushing.
                Task.Run(() =>
                {
                    try
                    {
                        Flush();

                        // TryEnter does not wait, so if another thread holds QueueLock the
                        // session-ended event is skipped.
                        if (!Monitor.TryEnter(QueueLock))
                        {
                            return;
                        }

                        try
                        {
                            // Any event still pending or dropped after the first flush means the
                            // session-ended event is never written.
                            if (Pending.Count != 0 ||
                                Interlocked.Read(ref _dropped) != 0)
                            {
                                return;
                            }

                            Write(
                                LogEventKind.SessionEnded,
                                "Application exited cleanly",
                                new { exitCode = 1 },
                                false);
                        }
                        finally
                        {
                            Monitor.Exit(QueueLock);
                        }

                        Flush();
                    }
                    catch (Exception ex)
                    {
                        ReportFailure(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }
    }
}
