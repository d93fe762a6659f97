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
        private static bool HasReadableDetails(JToken value)
        {
            // A missing token and an explicit JSON null both count as having no details.
            if (value == null || value.Type == JTokenType.Null)
            {
                return false;
            }
            if (value is JObject o)
            {
                // An object that has both a Name and an InnerException property counts as readable
                // without looking at its values.
                if (o.Property("Name") != null && o.Property("InnerException") != null)
                    return true;
                // Otherwise an object or array counts when any nested value does, so an empty
                // object or array gives false.
                return o.Properties().Any(p => HasReadableDetails(p.Value));
            }
            if (value is JArray a)
            {
                return a.Any(HasReadableDetails);
            }
            return value.Type != JTokenType.String ||
                   !Regex.IsMatch(value.ToString(), @"[A-Za-z]");
        }

        internal static void Shutdown()
        {
            try
            {
                // Shutdown does nothing when the logging state cannot be set up.
                if (!TryInitializeState())
                {
                    return;
                }

                ShutdownCore();
            }
            catch (Exception ex)
            {
                // Failures are reported rather than thrown, so shutdown never raises an exception
                // to its caller.
                ReportFailure(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShutdownCore()
        {
            try
            {
                // Only the first caller gets past this exchange, so repeated or concurrent
                // shutdown calls never dispose the timer or queue the end-of-session entry twice.
                if (Interlocked.Exchange(ref _shuttingDown, 1) != 0)
                {
                    return;
                }

                // The timer is disposed before the final flush so no timed flush starts while the
                // shutdown flush runs.
                _timer?.Dispose();
                Task.Run(() =>
                {
                    try
                    {
                        Flush();

                        // The lock is only tried, never waited on, so a thread holding the queue
                        // lock cannot block shutdown; if it is busy, the session-end entry is
                        // skipped.
                        if (!Monitor.TryEnter(QueueLock))
                        {
                            return;
                        }

                        try
                        {
                            // The session-end entry is written only when the first flush left
                            // nothing pending and no entries were dropped.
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

                        // A second flush is needed because the session-end entry was only queued
                        // by the write above.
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

        /// <summary>
        /// Merges runs of consecutive matching records into one entry, passing every other record
        /// through unchanged and in order. Output is lazy, so enumeration drives the underlying
        /// reader, progress and cancellation.
        /// </summary>
        private static IEnumerable<JObject> ReadGroupedDiagnosticEvents(
            List<string> allowedTypes,
            List<(
                string Rdlc,
                long MinTicks,
                long MaxTicks,
                HashSet<DateTime> Dates)> impactScopes,
            DateTime? sinceLocalDate,
            IProgress<int> progress,
            CancellationToken cancellationToken)
        {
            // Holds the merged entry still being built. It is yielded only when a record that
            // cannot join it arrives, or when the input ends.
            JObject pairingCorrection = null;

            foreach (JObject record in ReadDiagnosticEvents(
                         allowedTypes,
                         impactScopes,
                         sinceLocalDate,
                         progress,
                         cancellationToken))
            {
                var payload = record[StringResolver.GetString(-280758217)] as JObject;

                bool shouldAttach =
                    record[StringResolver.GetString(-280757445)]?.ToString() == StringResolver.GetString(-280763003) &&
                    new[] { StringResolver.GetString(-281007169), StringResolver.GetString(-281008015) }
                        .Contains(payload?[StringResolver.GetString(-280757792)]?.ToString());

                if (shouldAttach)
                {
                    if (pairingCorrection != null)
                    {
                        // A record joins the open entry only when both timestamps are dates on the
                        // same local calendar day and the compared fields are deeply equal. A
                        // missing date on either side starts a new entry.
                        if (pairingCorrection[StringResolver.GetString(-280758227)]?.Type == JTokenType.Date &&
                            record[StringResolver.GetString(-280758227)]?.Type == JTokenType.Date &&
                            pairingCorrection[StringResolver.GetString(-280758227)].Value<DateTime>().ToLocalTime().Date ==
                                record[StringResolver.GetString(-280758227)].Value<DateTime>().ToLocalTime().Date &&
                            JToken.DeepEquals(pairingCorrection[StringResolver.GetString(-280758174)], record[StringResolver.GetString(-280758174)]) &&
                            JToken.DeepEquals(pairingCorrection[StringResolver.GetString(-280757413)], record[StringResolver.GetString(-280757413)]) &&
                            JToken.DeepEquals(pairingCorrection[StringResolver.GetString(-280758217)]?[StringResolver.GetString(-280965621)], payload[StringResolver.GetString(-280965621)]) &&
                            JToken.DeepEquals(pairingCorrection[StringResolver.GetString(-280758217)]?[StringResolver.GetString(-280757792)], payload[StringResolver.GetString(-280757792)]))
                        {
                            ((JArray)pairingCorrection
                                [StringResolver.GetString(-280758217)]
                                [StringResolver.GetString(-280967211)])
                                .Add(payload[StringResolver.GetString(-280967211)]
                                    ?.DeepClone());

                            // The count is re-read from the array length instead of being
                            // incremented, so it always matches the number of collected items.
                            pairingCorrection[StringResolver.GetString(-280758217)]
                                [StringResolver.GetString(-280977769)] = ((JArray)pairingCorrection[StringResolver.GetString(-280758217)]
                                [StringResolver.GetString(-280967211)]).Count;

                            {
                                JToken time = payload[StringResolver.GetString(-280762988)];
                                // Times that are not dates leave the earliest and latest bounds
                                // untouched. A bound that is missing or not a date is replaced by
                                // the first valid time.
                                if (time?.Type == JTokenType.Date)
                                {
                                    DateTime timeValue = time.Value<DateTime>();

                                    {
                                        JToken localTime = pairingCorrection[StringResolver.GetString(-280758217)][StringResolver.GetString(-280762899)];
                                        if (localTime == null || localTime.Type != JTokenType.Date || timeValue < localTime.Value<DateTime>())
                                        {
                                            pairingCorrection[StringResolver.GetString(-280758217)][StringResolver.GetString(-280762899)] = timeValue;
                                        }
                                    }

                                    {
                                        JToken localTime = pairingCorrection[StringResolver.GetString(-280758217)][StringResolver.GetString(-280762940)];
                                        if (localTime == null || localTime.Type != JTokenType.Date || timeValue > localTime.Value<DateTime>())
                                        {
                                            pairingCorrection[StringResolver.GetString(-280758217)][StringResolver.GetString(-280762940)] = timeValue;
                                        }
                                    }
                                }
                            }

                            continue;
                        }
                    }

                    if (pairingCorrection != null)
                    {
                        yield return pairingCorrection;
                    }

                    // The record is deep-cloned so the reader's object is never changed by later
                    // merges.
                    pairingCorrection =
                        (JObject)record.DeepClone();

                    pairingCorrection[StringResolver.GetString(-280758217)] =
                        new JObject
                        {
                            [StringResolver.GetString(-280965621)] = payload[StringResolver.GetString(-280965621)]?.DeepClone(),
                            [StringResolver.GetString(-280757792)] = payload[StringResolver.GetString(-280757792)]?.DeepClone(),
                            [StringResolver.GetString(-280967211)] = new JArray(payload[StringResolver.GetString(-280967211)]?.DeepClone()),
                            [StringResolver.GetString(-280977769)] = 1
                        };

                    // For a new entry, the first and last times both start at the record's own
                    // time.
                    pairingCorrection[StringResolver.GetString(-280758217)]
                        [StringResolver.GetString(-280762899)] =
                        payload[StringResolver.GetString(-280762988)]
                            ?.DeepClone();

                    pairingCorrection[StringResolver.GetString(-280758217)]
                        [StringResolver.GetString(-280762940)] =
                        payload[StringResolver.GetString(-280762988)]
                            ?.DeepClone();

                    continue;
                }

                // A record that cannot be merged first closes the open entry, so output order
                // follows input order.
                if (pairingCorrection != null)
                {
                    yield return pairingCorrection;

                    pairingCorrection = null;
                }

                yield return record;
            }

            // The last open entry is emitted after the input ends, otherwise a trailing run would
            // be lost.
            if (pairingCorrection != null)
            {
                yield return pairingCorrection;
            }
        }
    }
}
