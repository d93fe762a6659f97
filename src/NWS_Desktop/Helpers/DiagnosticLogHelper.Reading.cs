/*
 * Builds an index of diagnostic log frames and reads them back. ReadFrames streams one log file
 * from a byte offset and groups lines into frames at "}," and "};" endings. It parses each frame
 * as JSON and reports the frame's offset and byte length through a callback, yielding only frames
 * closed by "};". GetDiagnosticFrames caches those callbacks per file name in FrameIndex, together
 * with length, last write time, calendar days and gap messages, and reparses a file only when it
 * is new or its length or write time changes. ReadVisibleDiagnosticEvents reopens files at the
 * cached offsets to yield one day's frames, and ReadGroupedDiagnosticEvents folds runs of matching
 * records from that stream into aggregates.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.UI_Objects;
using ThinkGeo.Core;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        #region Methods

        // Reads a diagnostic log file one event at a time instead of buffering the whole file. Only complete lines
        // (those ended with a newline) are parsed to satisfy the JsonReader, and the JsonReader must
        // not reach the last token to avoid complaining about invalid characters at the end from the JsonSerializer
        // completing an already complete read.
        // Yields bounded into frames once a complete "};" landmark is hit, since structural symbols cannot appear
        // in quoted string values.
        private static IEnumerable<JObject> ReadFrames(string file, long length, List<string> gaps, long start = 0, Action<long, long, JObject> frameRead = null)
        {
            // Converts a time string to UTC and treats a string with no zone as already UTC. A
            // null or unparsable string makes TryParse return false and leave result at
            // DateTime.MinValue, which is what gets returned.
            static DateTime Utc(string time)
            {
                DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime result);
                return result;
            }

            using FileStream fileStream = new FileStream(Path.Combine(ProgramConstants.DIAGNOSTIC_LOGS_FOLDER, file), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            // A file whose current length differs from the expected length adds a gap message at
            // the start offset, and reading goes on. That includes a file still being written, or
            // an expected length of -1 when no index entry exists.
            if (fileStream.Length != length) gaps.Add(ProgramConstants.DIAGNOSTIC_GAP(Convert.ToString(start)));

            fileStream.Seek(start, SeekOrigin.Begin);
            // consumed is the byte position of the end of everything grouped so far. Flush and the
            // frameRead callback derive each frame's start offset from it, so it must also count
            // the newline bytes that ReadLine strips.
            long consumed = start;
            var lines = new Queue<string>();
            // When reading starts mid-file, the first line read is handled as the tail of an
            // earlier frame, not as the start of a new one.
            bool continuation = start > 0;

            // Groups consecutive lines into complete frames at "};" landmarks. Only those frames' characters
            // count as read (to be re-read or skipped later).
            (JObject, long) Flush(int removed = 0)
            {
                // Leading blank lines are skipped but still counted, so the next frame's offset
                // lands on its first non-blank line.
                while (lines.Count > 0 && string.IsNullOrWhiteSpace(lines.Peek()))
                {
                    consumed += lines.Dequeue().Length;
                }
                // Returns (null, -1) when only blank lines were queued; -2 marks a frame that
                // failed to parse.
                if (lines.Count == 0) return (null, -1);
                // The length is measured in UTF-8 on the queued lines, which already carry their
                // "\n". Offsets therefore stay byte positions in the file even when characters are
                // multibyte.
                long bytes = lines.Sum(a => (long)Encoding.UTF8.GetByteCount(a));
                // Lines are trimmed and joined without separators. For example, the single line
                // "A":{"x":1}, with its newline counts 13 bytes, loses its comma and parses as
                // {"A":{"x":1}}.
                var frameText = lines.Aggregate(string.Empty, (current, next) => current + next.Trim());
                // A frame closed by "}," or "};" has that trailing "," or ";" removed before the text is wrapped in
                // braces to form one object.
                if (!frameText.EndsWith("}", StringComparison.Ordinal)) frameText = frameText.Remove(frameText.Length - 1, 1);
                lines.Clear();
                // consumed moves past the frame before parsing, so a frame that fails to parse is
                // still skipped and reading resumes after it.
                consumed += bytes;
                JObject frame;
                try
                {
                    // DateParseHandling.None keeps date-like values as strings, so the LocalTime
                    // text reaches GetDiagnosticFrames exactly as written in the file.
                    frame = JsonConvert.DeserializeObject<JObject>('{' + frameText + '}', new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                }
                catch (Exception)
                {
                    // The gap records the byte offset where the unparsable frame started, which is
                    // consumed minus bytes.
                    gaps.Add(ProgramConstants.DIAGNOSTIC_GAP(Convert.ToString(consumed - bytes)));
                    return (null, -2);
                }
                // When lines were dropped before this frame, the gap message carries the drop
                // count and the frame's ServerInfo.WindowsStartTime converted to UTC, or
                // DateTime.MinValue if that value is absent.
                if (removed != 0 && frame != null) gaps.Add(ProgramConstants.DIAGNOSTIC_GAP(string.Format(ProgramConstants.INCOMPLETE_FILE_REMOVED, removed), Utc(((JObject)frame["ServerInfo"])?["WindowsStartTime"]?.ToString())));
                // The callback sees every group that reaches this point, including groups closed
                // by "}," that are never yielded; GetDiagnosticFrames builds its index from these
                // calls.
                frameRead?.Invoke(consumed - bytes, bytes, frame);
                return (frame, bytes);
            }

            // StreamReader buffers ahead of the FileStream position, so fileStream.Position says
            // nothing about line boundaries, and consumed is the only offset kept.
            using var text = new StreamReader(fileStream, Encoding.UTF8);
            while (!text.EndOfStream)
            {
                string line = text.ReadLine();
                if (continuation)
                {
                    // Continuing into this file from the last one, dropping any lines ending unfinished frame.
                    continuation = false;
                    lines.Enqueue(line);
                    int removed = 0;
                    // Only the line just read is queued here. The loop drops it unless it ends
                    // with "};" or "},"; a line that does end that way is flushed as a one-line
                    // group, reported through frameRead but not yielded.
                    while (lines.Count > 0 && !lines.Last().TrimEnd().EndsWith("};") && !lines.Last().TrimEnd().EndsWith("},"))
                    {
                        removed++;
                        consumed += lines.Dequeue().Length;
                    }
                    Flush(removed);
                    // Adds one byte for the newline that ReadLine stripped, since this line was
                    // queued without "\n".
                    consumed += 1;
                    continue;
                }

                if (!line.TrimEnd().EndsWith("},") && !line.TrimEnd().EndsWith("};")) // Line is not complete
                {
                    // The "\n" restores the newline that ReadLine removed, so Flush's byte count
                    // matches the file.
                    lines.Enqueue(line + "\n");
                    continue;
                }

                // Line is complete
                lines.Enqueue(line + "\n");
                // Only "};" ends a yielded frame. A line ending in "}," still flushes its group so
                // that the group is reported, and reading then continues.
                bool landmark = line.TrimEnd().EndsWith("};");
                JObject frame = Flush().Item1;
                if (!landmark) continue;
                // A frame that failed to parse is skipped here; Flush has already recorded its
                // gap.
                if (frame != null) yield return frame;
                // Ends as soon as the bytes accounted for reach the file's current length.
                if (fileStream.Length <= consumed) yield break;
            }
        }

        // Exports all diagnostic logs as a single JSON entry in a zip archive at the destination.
        internal static void Export(string destination)
        {
            try
            {
                if (!TryInitializeState())
                {
                    throw new InvalidOperationException("Diagnostic log availability not initialized.");
                }
                ExportCore(destination);
            }
            catch (Exception ex)
            {
                // Every failure, including uninitialized state, is reported and then rethrown,
                // unlike the read methods, which turn failures into empty results.
                ReportFailure(ex);
                throw;
            }
        }

        /// <summary>
        /// Creates or overwrites the destination and writes the whole log through
        /// WriteDiagnosticLog into a single logs.json entry, in UTF-8 without a byte order mark.
        /// The using declarations dispose in reverse order, so the writer flushes into the entry
        /// before the archive writes its directory and the file closes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ExportCore(string destination)
        {
            using FileStream fileStream = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.None);
            using ZipArchive archive = new ZipArchive(fileStream, ZipArchiveMode.Create);
            using StreamWriter stream =  new StreamWriter(
                stream: archive.CreateEntry("logs.json").Open(),
                encoding: new UTF8Encoding(false)
            );

            WriteDiagnosticLog(stream);
        }

        // Returns the readable text of a specific day's diagnostic log
        internal static string ReadDiagnosticLog(DateTime day, IProgress<int> progress = null, CancellationToken cancellationToken = default)
        {
            try
            {
                // Uninitialized state returns an empty string instead of raising an error.
                return TryInitializeState() ? ReadDiagnosticLogCore(day, progress, cancellationToken) : string.Empty;
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                // Any failure other than cancellation is reported and turned into an empty string.
                // Cancellation is rethrown so callers can tell the two apart.
                ReportFailure(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Renders the chosen day's log into memory through WriteDiagnosticLog and returns the
        /// text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string ReadDiagnosticLogCore(DateTime day, IProgress<int> progress, CancellationToken cancellationToken)
        {
            using var stream = new StringWriter();
            WriteDiagnosticLog(stream, day, progress, cancellationToken);
            return stream.ToString();
        }

        // Returns the list of day in the logs
        internal static List<DateTime> GetDiagnosticLogDates(IProgress<int> progress = null, CancellationToken cancellationToken = default)
        {
            try
            {
                // Keeps the same contract as ReadDiagnosticLog: an empty list when state is
                // uninitialized or after a reported failure, and cancellation rethrown.
                return TryInitializeState() ? GetDiagnosticLogDatesCore(progress, cancellationToken) : [];
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
            return [];
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static List<DateTime> GetDiagnosticLogDatesCore(IProgress<int> progress, CancellationToken cancellationToken)
        {
            var gaps = new List<string>();
            // Gathers every day seen in any indexed frame, removes duplicates and sorts newest
            // first, discarding the collected gaps. For example, frames with days {d2} and {d1,
            // d2}, where d2 is later, give [d2, d1].
            return GetDiagnosticFrames(gaps, progress, cancellationToken).SelectMany(a => a.Item4).Distinct().OrderByDescending(a => a).ToList();
        }

        // Returns each diagnostic log frame's (file, offset, length, days) plus the gaps for the whole set,
        // parsing only frames that are new or changed artifacts reusing the index for frames not touched.
        // The progress takes up to 100 percentage points for reading any missing frames.
        private static List<(string, long, long, HashSet<DateTime>)> GetDiagnosticFrames(List<string> gaps, IProgress<int> progress, CancellationToken cancellationToken, int maximumProgress = 100)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Flush(); // We flush as we are reading files and to make sure new logs appear immediately in charts.

            // Gets the images
            List<(string, long, DateTime)> images;
            lock (FileLock)
            {
                // Only *.txt files are listed, sorted by name, so frames come out file by file in
                // that order. An absent folder gives an empty list.
                images = Directory.Exists(ProgramConstants.DIAGNOSTIC_LOGS_FOLDER) ? // Guards against a missing folder, and will not throw
                    new DirectoryInfo(ProgramConstants.DIAGNOSTIC_LOGS_FOLDER).GetFiles("*.txt").OrderBy(a => a.Name).Select(a => (a.Name, a.Length, a.LastWriteTime)).ToList() : new List<(string, long, DateTime)>();
            }

            // Removes from the index any images that no longer exists
            var currentNames = new HashSet<string>(images.Select(a => a.Item1));
            // Entries for files that are gone are dropped, so their frames are no longer returned.
            foreach (var name in FrameIndex.Keys)
            {
                if (!currentNames.Contains(name)) FrameIndex.TryRemove(name, out _);
            }

            var frames = new List<(string, long, long, HashSet<DateTime>)>();
            // Progress is weighted by file size, and cached files count as read.
            long totalBytes = images.Sum(a => a.Item2);
            long readBytes = 0;
            int previousProgress = -1;
            foreach (var image in images)
            {
                cancellationToken.ThrowIfCancellationRequested();
                
                // The already parsed frames are cached and reused where the file name, length and the last modification all are as recorded
                if (!FrameIndex.TryGetValue(image.Item1, out var current) || current.Item1 != image.Item2 || current.Item2 != image.Item3)
                {
                    // The file is new, or changed, so parse it and cache the result
                    var file = image.Item1;
                    var length = image.Item2;
                    var stored = new List<(long, long, HashSet<DateTime>)>();
                    var storedGaps = new List<string>();
                    // A changed file is parsed from its start, so its frames and gaps are rebuilt
                    // in full.
                    long offset = 0;

                    // The loop body only checks cancellation and merely drives the lazy ReadFrames
                    // to the end. The indexing happens in the frameRead callback, which sees every
                    // flushed group.
                    foreach (var _ in ReadFrames(file, length, storedGaps, offset, (offset, frameLength, frame) =>
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        HashSet<DateTime> days = null;
                        foreach (var entry in frame)
                        {
                            // A day is added only for entries whose key contains "LocalTime" and
                            // whose value object has a LocalTime field.
                            var stamp = entry.Key.Contains("LocalTime") ? ((JObject)entry.Value)?["LocalTime"]?.ToString() : null;
                            if (stamp == null) continue;

                            days ??= new HashSet<DateTime>();
                            // The first six characters are read as a two-digit year added to 2000,
                            // then a month and a day. A shorter or non-numeric stamp makes
                            // Substring or int.Parse throw, which leaves through ReadFrames to the
                            // public method's failure handler.
                            days.Add(new DateTime(2000 + int.Parse(stamp.Substring(0, 2)), int.Parse(stamp.Substring(2, 2)), int.Parse(stamp.Substring(4, 2))));
                        }
                        // Only frames that carry at least one timestamped entry are indexed, so
                        // frames without one are never read again by ReadVisibleDiagnosticEvents
                        // or counted as dates.
                        if (days != null) stored.Add((offset, frameLength, days));
                    }))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    // The cache entry stores the length and write time used in the next
                    // comparison, plus the frames and gaps that were found.
                    current = (image.Item2, image.Item3, stored, storedGaps);
                    FrameIndex[image.Item1] = current;
                }

                // Cached gaps are added again on every call, so a file's gap messages appear each
                // time the file is listed.
                gaps.AddRange(current.Item4);
                frames.AddRange(current.Item3.Select(a => (image.Item1, a.Item1, a.Item2, a.Item3)));

                readBytes += image.Item2;
                // For example, files of 300 and 100 bytes with maximumProgress 100 report 75 and
                // then 100. A set whose files are all empty reports maximumProgress at once.
                int reportedProgress = totalBytes == 0 ? maximumProgress : (int)(readBytes * maximumProgress / totalBytes);
                if (reportedProgress != previousProgress)
                {
                    progress?.Report(reportedProgress);
                    previousProgress = reportedProgress;
                }
            }
            // A final report of maximumProgress is sent at the end, even when it repeats the last
            // value.
            progress?.Report(maximumProgress);
            return frames;
        }

        // Lazily loads the diagnostic logs from all files into one composite stream; parse only the visible frames
        private static IEnumerable<JObject> ReadDiagnosticEvents(List<string> gaps, List<(string, long, long, HashSet<DateTime>)> frames, DateTime? day, IProgress<int> progress, CancellationToken cancellationToken)
        {
            return ReadVisibleDiagnosticEvents(gaps, frames, day, progress, cancellationToken);
        }

        // Yields the events of the visible frames, skipping frames of other days. Still parses only the visible frames.
        private static IEnumerable<JObject> ReadVisibleDiagnosticEvents(List<string> gaps, List<(string, long, long, HashSet<DateTime>)> frames, DateTime? day, IProgress<int> progress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            string previousFile = null;
            long previousOffset = -1;
            int visibleFrames = frames.Count(a => !day.HasValue || a.Item4.Contains(day.Value));
            int totalFrames = frames.Count;
            int readFrames = 0;
            int previousPercentage = -1;
            // Progress in this method spans 0 to 10 points and advances per frame, whether the
            // frame is read or skipped. For example, 40 frames advance one point every four
            // frames.
            const int maximumExportProgress = 10;
            foreach (var frame in frames)
            {
                cancellationToken.ThrowIfCancellationRequested();
                string file = frame.Item1;
                long offset = frame.Item2;
                long length = frame.Item3;

                // Frames that do not carry the requested day only advance the progress; with no
                // day given, every frame is read.
                if (day.HasValue && !frame.Item4.Contains(day.Value))
                {
                    readFrames++;
                    int percentage = totalFrames == 0 ? maximumExportProgress : (readFrames * maximumExportProgress) / totalFrames;
                    if (percentage != previousPercentage)
                    {
                        progress?.Report(percentage);
                        previousPercentage = percentage;
                    }
                    continue;
                }
                if (file != previousFile) previousOffset = -1; // Reset the comparisons

                // Each frame is read from its indexed offset, and reading stops once that frame's bytes are consumed.
                long fileLength = FrameIndex.TryGetValue(file, out var indexed) ? indexed.Item1 : -1;
                // The indexed length is passed as ReadFrames' expected length. A file that has
                // grown or shrunk since indexing, or has no index entry (-1), therefore adds a gap
                // at this frame's offset.
                long end = offset + length;
                long lastStart = offset, lastEnd = offset;
                // The callback tracks the bounds of the most recently flushed group. Because it
                // fires before the yield, lastStart and lastEnd describe the frame about to be
                // yielded.
                foreach (var events in ReadFrames(file, fileLength, gaps, offset, (frameOffset, frameLength, _) => { lastStart = frameOffset; lastEnd = frameOffset + frameLength; }))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // A frame starting at or past this entry's end belongs to a later index entry
                    // and is not yielded.
                    if (lastStart >= end) break;
                    yield return events;
                    // Stops after the frame whose bytes reach the indexed end, leaving the
                    // following frames to their own entries.
                    if (lastEnd >= end) break;
                }
                previousFile = file;
                previousOffset = offset + length;
                readFrames++;
                int currentPercentage = totalFrames == 0 ? maximumExportProgress : (readFrames * maximumExportProgress) / totalFrames;
                if (currentPercentage != previousPercentage)
                {
                    progress?.Report(currentPercentage);
                    previousPercentage = currentPercentage;
                }
            }
            // A final report of 10 points is sent at the end, even when it repeats the last value.
            progress?.Report(maximumExportProgress);
        }
        #endregion

        /// <summary>
        /// Yields the events from ReadDiagnosticEvents unchanged, except that a run of consecutive
        /// qualifying records agreeing on their date and key fields is folded into one aggregate
        /// record. allowedTypes is handed on as the gap list and impactScopes as the frame list,
        /// whose tuple fields act as file name, offset, length and days. Order is kept: an open
        /// aggregate is yielded before the next record that does not merge, and at the end.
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
            // Holds the aggregate being built, or null when no run is open.
            JObject pairingCorrection = null;

            foreach (JObject record in ReadDiagnosticEvents(
                         allowedTypes,
                         impactScopes,
                         sinceLocalDate,
                         progress,
                         cancellationToken))
            {
                var payload = record[StringResolver.GetString(-280758217)] as JObject;

                // A record qualifies when one of its top-level values equals a fixed string and
                // its payload carries one of two fixed values. A missing payload or field does not
                // qualify.
                bool shouldAttach =
                    record[StringResolver.GetString(-280757445)]?.ToString() == StringResolver.GetString(-280763003) &&
                    new[] { StringResolver.GetString(-281007169), StringResolver.GetString(-281008015) }
                        .Contains(payload?[StringResolver.GetString(-280757792)]?.ToString());

                if (shouldAttach)
                {
                    if (pairingCorrection != null)
                    {
                        // Merging needs both records' date fields to be JSON dates on the same
                        // local calendar day, plus deep-equal values in two top-level fields and
                        // two payload fields; otherwise the run ends.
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

                            // The count field is reset to the array length after each append, so
                            // it equals the number of merged records; three merged records give 3.
                            pairingCorrection[StringResolver.GetString(-280758217)]
                                [StringResolver.GetString(-280977769)] = ((JArray)pairingCorrection[StringResolver.GetString(-280758217)]
                                [StringResolver.GetString(-280967211)]).Count;

                            {
                                // When the payload's time is a JSON date, the aggregate's first
                                // time field keeps the earliest value and the second keeps the
                                // latest. A missing or non-date stored value is replaced.
                                JToken time = payload[StringResolver.GetString(-280762988)];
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

                            // A merged record is not yielded on its own.
                            continue;
                        }
                    }

                    // A qualifying record that cannot merge closes the open run first.
                    if (pairingCorrection != null)
                    {
                        yield return pairingCorrection;
                    }

                    // The aggregate starts from a deep copy, so editing its payload leaves the
                    // source record untouched.
                    pairingCorrection =
                        (JObject)record.DeepClone();

                    // The new payload keeps only the two key fields, an array holding the record's
                    // list value, and a count of 1.
                    pairingCorrection[StringResolver.GetString(-280758217)] =
                        new JObject
                        {
                            [StringResolver.GetString(-280965621)] = payload[StringResolver.GetString(-280965621)]?.DeepClone(),
                            [StringResolver.GetString(-280757792)] = payload[StringResolver.GetString(-280757792)]?.DeepClone(),
                            [StringResolver.GetString(-280967211)] = new JArray(payload[StringResolver.GetString(-280967211)]?.DeepClone()),
                            [StringResolver.GetString(-280977769)] = 1
                        };

                    // Both the earliest and latest time fields start at the first record's time,
                    // so a run of one record has equal bounds.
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

                // A record that does not qualify ends any open run, and the aggregate is yielded
                // before it to keep the stream's order.
                if (pairingCorrection != null)
                {
                    yield return pairingCorrection;

                    pairingCorrection = null;
                }

                yield return record;
            }

            // Yields a run that is still open when the input ends.
            if (pairingCorrection != null)
            {
                yield return pairingCorrection;
            }
        }
    }
}
