/*
 * Reads a log file as a lazy sequence of JSON records, one frame at a time, between a start offset
 * and an end position. Each frame is length-prefixed, protected for the current user and
 * gzip-compressed. The reader is both the sequence and its enumerator: GetEnumerator copies the
 * public settings into private fields, MoveNext opens the file on its first call and decodes one
 * frame per call, and Dispose closes whatever the numeric state code says is open. A frame that
 * fails any check adds a message to the shared Names list and ends the sequence.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        private sealed partial class FrameReader : IEnumerable<JObject>, IEnumerator<JObject>
        {
            /// <summary>
            /// GetEnumerator copies these settings into the enumerator, so reassigning them
            /// afterwards does not affect an enumeration already started.
            /// </summary>
            public string LogPath;
            public long Offset;
            /// <summary>
            /// It is copied into stopPosition and compared with the absolute stream position, so it
            /// works as an end offset rather than a count from Offset.
            /// </summary>
            public long ByteCount;
            public List<string> Names;
            /// <summary>
            /// Receives the start and end stream positions of each decoded frame. For example, a
            /// frame at 100 with an 8-byte header and 40 payload bytes gives (100, 148).
            /// </summary>
            public Action<long, long, JObject> RecordCallback;

            /// <summary>
            /// The reader is closed only in states -4 and 1, and the stream in those states and in
            /// -3. The state is then set to -2, which lets GetEnumerator reuse this instance.
            /// </summary>
            void IDisposable.Dispose()
            {
                int state = stateCode;
                if (state == -4 || state == -3 || state == 1)
                {
                    try
                    {
                        if (state == -4 || state == 1)
                            CloseReader();
                    }
                    finally
                    {
                        CloseStream();
                    }
                }

                logStream = null;
                binaryReader = null;
                stateCode = -2;
            }

            bool IEnumerator.MoveNext()
            {
                // Errors outside frame decoding, such as failing to open the file, dispose the
                // enumerator and are rethrown.
                try
                {
                    // State 0 is a fresh enumerator and 1 means a record was just yielded. Any
                    // other state means enumeration has finished, so MoveNext returns false.
                    switch (stateCode)
                    {
                        case 0:
                            // Each step records how far setup got, so if a step fails, Dispose
                            // closes exactly what was opened.
                            stateCode = -1;
                            // Shared read, write and delete access keeps the log usable by other
                            // writers while it is scanned.
                            logStream = new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete);
                            stateCode = -3;
                            binaryReader = new BinaryReader(logStream, Encoding.UTF8);
                            stateCode = -4;
                            logStream.Position = startOffset;
                            break;
                        case 1:
                            stateCode = -4;
                            break;
                        default:
                            return false;
                    }

                    if (logStream.Position < stopPosition)
                    {
                        long start = logStream.Position;
                        JObject record;
                        try
                        {
                            // A header needs 8 bytes. At position 195 with an end of 200, only 5
                            // bytes remain, so the frame is rejected.
                            if (stopPosition - logStream.Position < 8L)
                                throw new InvalidDataException(StringResolver.GetString(-280757538));

                            int version = binaryReader.ReadInt32();
                            int length = binaryReader.ReadInt32();
                            // The version must be 1, and the length must be positive, no more than
                            // MaximumFrameBytes and no more than the bytes left before the end.
                            if (version != 1 || length <= 0 || length > MaximumFrameBytes || length > stopPosition - logStream.Position)
                                throw new InvalidDataException(StringResolver.GetString(-280757700));

                            string payload = EncryptionHelper.UnprotectForCurrentUser(
                                Encoding.UTF8.GetString(binaryReader.ReadBytes(length)),
                                StringResolver.GetString(-280757734));
                            // One particular unprotected result counts as a failure.
                            if (payload == StringResolver.GetString(-280993009))
                                throw new InvalidDataException(StringResolver.GetString(-280757695));

                            record = JObject.Parse(GzipStringCodec.Decompress(payload));
                            // The record must have a string value under a fixed key.
                            JToken token = record[StringResolver.GetString(-280766072)];
                            if (token == null || token.Type != JTokenType.String)
                                throw new InvalidDataException(StringResolver.GetString(-280762969));
                        }
                        catch (Exception ex)
                        {
                            // A frame error ends the sequence instead of propagating. The message
                            // is made of the file name, a separator and the exception text.
                            record = null;
                            names.Add(string.Concat(Path.GetFileName(logPath), StringResolver.GetString(-280916254), ex.Message));
                        }

                        if (record == null)
                        {
                            CloseReader();
                            CloseStream();
                            return false;
                        }

                        // The callback runs before the record becomes Current, while the stream
                        // sits just past the frame.
                        recordCallback?.Invoke(start, logStream.Position, record);
                        current = record;
                        stateCode = 1;
                        return true;
                    }

                    // Reaching the end position closes everything, and enumeration ends normally.
                    CloseReader();
                    binaryReader = null;
                    CloseStream();
                    logStream = null;
                    return false;
                }
                catch
                {
                    ((IDisposable)this).Dispose();
                    throw;
                }
            }

            /// <summary>
            /// The state is set to -1 before disposing, so a later Dispose does not close the
            /// stream again.
            /// </summary>
            private void CloseStream()
            {
                stateCode = -1;
                if (logStream != null)
                    ((IDisposable)logStream).Dispose();
            }

            /// <summary>
            /// The state is set to -3, which leaves the stream for CloseStream or Dispose to close.
            /// </summary>
            private void CloseReader()
            {
                stateCode = -3;
                if (binaryReader != null)
                    ((IDisposable)binaryReader).Dispose();
            }

            JObject IEnumerator<JObject>.Current
            {
                get { return current; }
            }

            void IEnumerator.Reset()
            {
                // The sequence cannot be rewound; call GetEnumerator again for a new pass.
                throw new NotSupportedException();
            }

            object IEnumerator.Current
            {
                get { return current; }
            }

            IEnumerator<JObject> IEnumerable<JObject>.GetEnumerator()
            {
                FrameReader reader;
                // This instance serves as its own enumerator only once and only on the thread that
                // created it. In any other case a separate instance is created, so enumerations
                // don't share state.
                if (stateCode == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                {
                    stateCode = 0;
                    reader = this;
                }
                else
                {
                    reader = new FrameReader(0);
                }

                reader.logPath = LogPath;
                reader.stopPosition = ByteCount;
                reader.names = Names;
                reader.startOffset = Offset;
                reader.recordCallback = RecordCallback;
                return reader;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<JObject>)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Holds the shared cancellation, byte and file counters and progress reporting, in whole
        /// percent, for a scan over several files.
        /// </summary>
        private sealed class FileScanContext
        {
            public CancellationToken Cancellation;
            public long TotalBytes;
            public int ReportedPercent;
            public long ProcessedBytes;
            public int ProcessedFiles;
            public IProgress<int> Progress;
        }

        private sealed class SanitizeContext
        {
            public string MaskPattern;
            public string MaskValue;
            public bool RedactKeys;
            public bool RedactValues;

            /// <summary>
            /// Passes the four stored options unchanged to SanitizeDetails for each token.
            /// </summary>
            internal JToken Sanitize(JToken token)
            {
                return SanitizeDetails(token, MaskPattern, MaskValue, RedactKeys, RedactValues);
            }
        }

        private sealed class LogLine
        {
            public string Prefix;

            internal bool HasPrefix(string value)
            {
                // The comparison is ordinal and ignores culture, and Prefix must not be null.
                return Prefix.StartsWith(value, StringComparison.Ordinal);
            }
        }

    }
}

