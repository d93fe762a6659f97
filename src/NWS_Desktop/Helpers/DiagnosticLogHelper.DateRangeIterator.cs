/*
 * Streams log entries as JObjects from a list of file spans, filtering them, cleaning their values
 * and merging closely spaced matching entries into one. For each span tuple it reads frames
 * through ReadFrames, splits one string field of each frame into lines, parses each line as JSON
 * and records unparsable lines in the shared errors list. An entry that can be merged is held in
 * DiagnosticLogSource.Pending, and later matching entries within WRITE_TO_FILE_DELAY_SECONDS are
 * folded into it before it is yielded. Progress runs from 50 to 100 as spans finish, cancellation
 * is checked per span and per line, and stateCode with idIndex lets MoveNext resume after each
 * yield.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        private sealed partial class DateRangeIterator : IEnumerable<JObject>, IEnumerable, IEnumerator<JObject>, IDisposable, IEnumerator
        {
            /// <summary>
            /// Each call resumes after the previous yield: stateCode records which yield point was
            /// used, and the switch restores the loop position, usually by advancing idIndex and
            /// setting resuming so the loops below re-enter the current frame's lines without
            /// fetching a new span or frame. Any stateCode other than 0 to 4 returns false.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                try
                {
                    bool resuming = false;
                    switch (stateCode)
                    {
                        case 0:
                            stateCode = -1;
                            // One DiagnosticLogSource per enumeration holds the entry awaiting
                            // merge; it lives across spans, so a held entry can absorb entries
                            // read from the next span.
                            logSource = new DiagnosticLogSource();
                            logSource.Pending = null;
                            // The span-length delegate is created once and cached in
                            // DelegateCache; the sum is the denominator for the progress
                            // percentage further down.
                            totalSpanBytes = spans.Sum(DelegateCache.SpanLength ?? (DelegateCache.SpanLength = DelegateCache.Instance.GetSpanLength));
                            processedBytes = 0L;
                            lastPercent = -1;
                            spanEnumerator = spans.GetEnumerator();
                            // -3 marks being inside the span loop; any exception from here on
                            // reaches the catch below, which disposes the iterator.
                            stateCode = -3;
                            break;
                        // Resumes after an entry yielded straight from the kind check; nothing was
                        // held back for it, so only the line index advances.
                        case 1:
                            stateCode = -4;
                            idIndex++;
                            resuming = true;
                            break;
                        // Resumes after the held entry was flushed. The entry that triggered the
                        // flush is still unhandled: if it is not mergeable it is yielded now,
                        // otherwise it becomes the new held entry and reading continues.
                        case 2:
                            stateCode = -4;
                            logSource.Pending = null;
                            if (!done)
                            {
                                current = entry;
                                stateCode = 3;
                                return true;
                            }
                            logSource.Pending = entry;
                            entry = null;
                            idIndex++;
                            resuming = true;
                            break;
                        // Resumes after an ordinary entry was yielded; the reference is dropped
                        // and the next line follows.
                        case 3:
                            stateCode = -4;
                            entry = null;
                            idIndex++;
                            resuming = true;
                            break;
                        // The final held entry has been yielded, so only the closing 100 percent
                        // remains.
                        case 4:
                            stateCode = -1;
                            progress?.Report(100);
                            return false;
                        default:
                            return false;
                    }
                    while (true)
                    {
                        // When resuming, both fetches are skipped so the current frame's lines
                        // continue at idIndex.
                        if (!resuming)
                        {
                            if (!spanEnumerator.MoveNext())
                            {
                                break;
                            }
                            currentSpan = spanEnumerator.Current;
                            cancelToken.ThrowIfCancellationRequested();
                            // Frames of the span are read lazily, with Item3 passed before Item2
                            // and the same errors list shared; -4 marks that a frame enumerator is
                            // open.
                            frameEnumerator = DiagnosticLogHelper.ReadFrames(currentSpan.Item1, currentSpan.Item3, errors, currentSpan.Item2, null).GetEnumerator();
                            stateCode = -4;
                        }
                        while (resuming || frameEnumerator.MoveNext())
                        {
                            if (!resuming)
                            {
                                JObject frame = frameEnumerator.Current;
                                // One frame carries many log lines in a single string field;
                                // RemoveEmptyEntries drops blank lines, so a trailing newline adds
                                // no entry.
                                entryLines = frame[StringResolver.GetString(-280766072)].Value<string>().Split(new char[1]
                                {
                                    '\n'
                                }, StringSplitOptions.RemoveEmptyEntries);
                                // idIndex is a field rather than a local so the position within
                                // entryLines survives a yield.
                                idIndex = 0;
                            }
                            resuming = false;
                            for (; idIndex < entryLines.Length; idIndex++)
                            {
                                string text = entryLines[idIndex];
                                cancelToken.ThrowIfCancellationRequested();
                                try
                                {
                                    entry = JObject.Parse(text);
                                }
                                catch (JsonException)
                                {
                                    // A line that is not valid JSON is not fatal. The file name is
                                    // recorded in errors and reading continues with the next line.
                                    errors.Add(Path.GetFileName(currentSpan.Item1) + StringResolver.GetString(-280757467));
                                    continue;
                                }
                                // With SinceDate set, an entry lacking the time field, or whose
                                // time converted to local time falls on a different calendar day,
                                // is skipped.
                                if (SinceDate.HasValue)
                                {
                                    JToken timeToken = entry[StringResolver.GetString(-280758227)];
                                    if (timeToken == null || timeToken.Value<DateTime>().ToLocalTime().Date != SinceDate.Value.Date)
                                    {
                                        continue;
                                    }
                                }
                                // kind is null when the field is missing, which matches none of
                                // the comparisons below.
                                string kind = entry[StringResolver.GetString(-280757445)]?.ToString();
                                JObject details = entry[StringResolver.GetString(-280758217)] as JObject;
                                // Three kinds skip value cleaning: two always, the third only when
                                // details has a particular sub-field. They are yielded at once
                                // without flushing Pending, so they can come out ahead of a held
                                // entry read earlier.
                                if (kind == StringResolver.GetString(-280757489) || kind == StringResolver.GetString(-280757477) || (kind == StringResolver.GetString(-280757385) && details?[StringResolver.GetString(-280757437)] != null))
                                {
                                    // An entry of the third kind is dropped as a repeat when an
                                    // entry is held, its string field and one more field
                                    // deep-equal the held entry's, and two fields of its target
                                    // object equal two fields of the held entry; of the target's
                                    // pair of fields, the first is used when present, else the
                                    // second.
                                    if (kind == StringResolver.GetString(-280757385) && logSource.Pending != null
                                        && entry[StringResolver.GetString(-280757413)]?.Type == JTokenType.String
                                        && JToken.DeepEquals(entry[StringResolver.GetString(-280757413)], logSource.Pending[StringResolver.GetString(-280757413)])
                                        && JToken.DeepEquals(entry[StringResolver.GetString(-280758174)], logSource.Pending[StringResolver.GetString(-280758174)]))
                                    {
                                        if (details?[StringResolver.GetString(-280757869)] is JObject target
                                            && target[StringResolver.GetString(-280756675)]?.ToString() == logSource.Pending[StringResolver.GetString(-280757589)]?.ToString()
                                            && (target[StringResolver.GetString(-280908659)] ?? target[StringResolver.GetString(-280756735)])?.ToString() == logSource.Pending[StringResolver.GetString(-280758217)]?[StringResolver.GetString(-280967211)]?.ToString())
                                        {
                                            continue;
                                        }
                                    }
                                    current = entry;
                                    stateCode = 1;
                                    return true;
                                }
                                // values is null when details or this sub-object is missing or not
                                // an object, which skips both cleanups below.
                                JObject values = details?[StringResolver.GetString(-280758267)] as JObject;
                                if (kind == StringResolver.GetString(-280757573) && values != null)
                                {
                                    // For this kind three keys are removed from values outright,
                                    // before any other check.
                                    values.Remove(StringResolver.GetString(-280920001));
                                    values.Remove(StringResolver.GetString(-280998100));
                                    values.Remove(StringResolver.GetString(-280757624));
                                    if (details != null)
                                    {
                                        bool? flag = details[StringResolver.GetString(-280757605)]?[StringResolver.GetString(-280922194)]?.Value<bool>();
                                        // A missing flag counts as false through
                                        // GetValueOrDefault; when it is true and the only
                                        // remaining value is one particular key, the entry is
                                        // dropped.
                                        if (flag.GetValueOrDefault() && values.Count == 1 && values[StringResolver.GetString(-280922180)] != null)
                                        {
                                            continue;
                                        }
                                    }
                                    (entry[StringResolver.GetString(-280758217)]?[StringResolver.GetString(-280757605)] as JObject)?.Remove(StringResolver.GetString(-280920001));
                                    if (!values.HasValues)
                                    {
                                        continue;
                                    }
                                }
                                if (values != null)
                                {
                                    // ToList takes a snapshot because properties are removed from
                                    // values inside the loop.
                                    foreach (JProperty property in values.Properties().ToList())
                                    {
                                        // Names can be dotted paths and only the last segment is
                                        // compared, so "a.b.c" gives "c". A property is removed
                                        // when that segment is one of two names, or when the full
                                        // name contains a marker and either the segment is a third
                                        // name or the property's other sub-field is null while
                                        // previous is null, empty, one of two placeholder strings
                                        // or DateTime.MinValue.
                                        string leaf = property.Name.Split('.').Last();
                                        JToken previous = property.Value[StringResolver.GetString(-280758261)];
                                        if (new string[2]
                                            {
                                                StringResolver.GetString(-280920001),
                                                StringResolver.GetString(-280998100)
                                            }.Contains(leaf)
                                            || (property.Name.Contains(StringResolver.GetString(-280892894))
                                                && (leaf == StringResolver.GetString(-280908659)
                                                    || (property.Value[StringResolver.GetString(-280758241)]?.Type == JTokenType.Null
                                                        && previous != null
                                                        && (previous.Type == JTokenType.Null
                                                            || previous.ToString() == string.Empty
                                                            || previous.ToString() == StringResolver.GetString(-280913978)
                                                            || previous.ToString() == StringResolver.GetString(-280757522)
                                                            || (previous.Type == JTokenType.Date && previous.Value<DateTime>() == DateTime.MinValue))))))
                                        {
                                            values.Remove(property.Name);
                                        }
                                    }
                                }
                                // For this kind, an entry whose values were emptied by the
                                // removals is dropped.
                                if (kind == StringResolver.GetString(-280757573) && (values == null || !values.HasValues))
                                {
                                    continue;
                                }
                                // done marks a mergeable entry: this kind, non-empty values and a
                                // details field equal to one specific string. Every other kind
                                // leaves done false, so it never becomes the held entry.
                                done = kind == StringResolver.GetString(-280757573) && values != null && values.HasValues
                                    && entry[StringResolver.GetString(-280758217)]?[StringResolver.GetString(-280757792)]?.ToString() == StringResolver.GetString(-280757518);
                                // Merging needs both time fields to be JSON dates so the
                                // subtraction below compares real timestamps.
                                if (done && logSource.Pending != null
                                    && entry[StringResolver.GetString(-280758227)]?.Type == JTokenType.Date
                                    && logSource.Pending[StringResolver.GetString(-280758227)]?.Type == JTokenType.Date)
                                {
                                    DateTime entryTime = entry[StringResolver.GetString(-280758227)].Value<DateTime>();
                                    DateTime pendingTime = logSource.Pending[StringResolver.GetString(-280758227)].Value<DateTime>();
                                    // The entry merges into the held one when it is on the same
                                    // local day, not earlier, no more than
                                    // WRITE_TO_FILE_DELAY_SECONDS later, deep-equal on four fields
                                    // and one details field, and every value passes
                                    // MatchesPrevious. Entries 4 seconds apart merge only if the
                                    // constant is at least 4.
                                    if (entryTime.ToLocalTime().Date == pendingTime.ToLocalTime().Date
                                        && entryTime >= pendingTime
                                        && (entryTime - pendingTime).TotalSeconds <= ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS
                                        && JToken.DeepEquals(entry[StringResolver.GetString(-280758174)], logSource.Pending[StringResolver.GetString(-280758174)])
                                        && JToken.DeepEquals(entry[StringResolver.GetString(-280757413)], logSource.Pending[StringResolver.GetString(-280757413)])
                                        && JToken.DeepEquals(entry[StringResolver.GetString(-280757560)], logSource.Pending[StringResolver.GetString(-280757560)])
                                        && JToken.DeepEquals(entry[StringResolver.GetString(-280757589)], logSource.Pending[StringResolver.GetString(-280757589)])
                                        && entry[StringResolver.GetString(-280758217)]?[StringResolver.GetString(-280967211)] != null
                                        && JToken.DeepEquals(entry[StringResolver.GetString(-280758217)][StringResolver.GetString(-280967211)], logSource.Pending[StringResolver.GetString(-280758217)]?[StringResolver.GetString(-280967211)])
                                        && values.Properties().All(logSource.PropertyFilter ?? (logSource.PropertyFilter = logSource.MatchesPrevious)))
                                    {
                                        // A value name the held entry lacks is added as a deep
                                        // clone; an existing one only has the sub-field read into
                                        // previous replaced, so the held entry keeps its first
                                        // copy of the other sub-field.
                                        foreach (JProperty property in values.Properties())
                                        {
                                            if (!(logSource.Pending[StringResolver.GetString(-280758217)][StringResolver.GetString(-280758267)][property.Name] is JObject existing))
                                            {
                                                logSource.Pending[StringResolver.GetString(-280758217)][StringResolver.GetString(-280758267)][property.Name] = property.Value.DeepClone();
                                            }
                                            else
                                            {
                                                existing[StringResolver.GetString(-280758261)] = property.Value[StringResolver.GetString(-280758261)].DeepClone();
                                            }
                                        }
                                        // The held time moves to the newest merged entry, so the
                                        // window slides and a chain of entries each within the
                                        // delay of the last keeps merging.
                                        logSource.Pending[StringResolver.GetString(-280758227)] = entry[StringResolver.GetString(-280758227)].DeepClone();
                                        continue;
                                    }
                                }
                                // A held entry that could not absorb this one is flushed first;
                                // the current entry is handled on resume in case 2.
                                if (logSource.Pending != null)
                                {
                                    current = logSource.Pending;
                                    stateCode = 2;
                                    return true;
                                }
                                // With nothing held, a mergeable entry is kept back instead of
                                // yielded; entry is cleared so later steps do not reuse it.
                                if (done)
                                {
                                    logSource.Pending = entry;
                                    entry = null;
                                    continue;
                                }
                                // A non-mergeable entry with nothing held is yielded directly.
                                current = entry;
                                stateCode = 3;
                                return true;
                            }
                            // This frame is finished; the next frame resets idIndex to 0.
                            entryLines = null;
                        }
                        DisposeFrameEnumerator();
                        frameEnumerator = null;
                        // Progress counts bytes per whole span, so it only advances when a span is
                        // finished, not line by line.
                        processedBytes += currentSpan.Item3 - currentSpan.Item2;
                        // Reading progress fills the upper half of the scale, 50 to 100, so an
                        // earlier phase can report 0 to 50. Example: 300 of 1200 bytes processed
                        // gives 50 + 300*50/1200 = 62. When totalSpanBytes is zero, 100 is reported at once
                        // so nothing divides by zero.
                        int percent = ((totalSpanBytes == 0L) ? 100 : (50 + (int)(processedBytes * 50L / totalSpanBytes)));
                        // lastPercent starts at -1, so the first finished span always reports and
                        // repeats of the same percent are skipped.
                        if (percent != lastPercent)
                        {
                            progress?.Report(percent);
                            lastPercent = percent;
                        }
                        currentSpan = default(ValueTuple<string, long, long, HashSet<DateTime>>);
                    }
                    // All spans are read: the span enumerator is closed and any held entry is
                    // yielded last, with 100 percent reported on the following call.
                    DisposeFileEnumerator();
                    spanEnumerator = default(List<(string, long, long, HashSet<DateTime>)>.Enumerator);
                    if (logSource.Pending != null)
                    {
                        current = logSource.Pending;
                        stateCode = 4;
                        return true;
                    }
                    progress?.Report(100);
                    return false;
                }
                catch
                {
                    ((IDisposable)this).Dispose();
                    // Any exception, including OperationCanceledException from the token checks or
                    // a JSON failure outside the parse, disposes the iterator and is rethrown with
                    // its stack trace kept.
                    throw;
                }
            }

            /// <summary>
            /// Sets -1, the finished state, before disposing the span enumerator.
            /// </summary>
            private void DisposeFileEnumerator()
            {
                stateCode = -1;
                spanEnumerator.Dispose();
            }

            /// <summary>
            /// Returns to -3, the span level, and disposes the frame enumerator when one is open.
            /// </summary>
            private void DisposeFrameEnumerator()
            {
                stateCode = -3;
                frameEnumerator?.Dispose();
            }

            JObject IEnumerator<JObject>.Current
            {
                [DebuggerHidden]
                get
                {
                    // Holds the last yielded entry; it is not cleared when enumeration ends.
                    return current;
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Restarting is not supported; a new enumeration comes from GetEnumerator.
                throw new NotSupportedException();
            }

            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return current;
                }
            }

            /// <summary>
            /// The first call on the creating thread reuses this object when its stateCode is -2;
            /// any other call gets a new iterator in state 0. Either way the parameter fields are
            /// copied into the working fields, so each enumeration starts from the same inputs.
            /// </summary>
            [DebuggerHidden]
            IEnumerator<JObject> IEnumerable<JObject>.GetEnumerator()
            {
                DateRangeIterator iterator;
                if (stateCode == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                {
                    stateCode = 0;
                    iterator = this;
                }
                else
                {
                    iterator = new DateRangeIterator(0);
                }
                iterator.errors = ErrorList;
                iterator.spans = Spans;
                iterator.SinceDate = Since;
                iterator.progress = Progress;
                iterator.cancelToken = CancelToken;
                return iterator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<JObject>)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Per-enumeration merge state: the held entry and the cached predicate that checks
        /// incoming values against it.
        /// </summary>
        private sealed class DiagnosticLogSource
        {
            public JObject Pending;

            /// <summary>
            /// Built once from MatchesPrevious on first use and reused for later merge checks.
            /// </summary>
            public Func<JProperty, bool> PropertyFilter;

            /// <summary>
            /// True when the held entry has no value under this name; otherwise the held value's
            /// sub-field read into previous must deep-equal the incoming value's other sub-field,
            /// so the two changes chain.
            /// </summary>
            internal bool MatchesPrevious(JProperty property)
            {
                if (Pending[StringResolver.GetString(-280758217)]?[StringResolver.GetString(-280758267)]?[property.Name] != null)
                {
                    return JToken.DeepEquals(Pending[StringResolver.GetString(-280758217)][StringResolver.GetString(-280758267)][property.Name][StringResolver.GetString(-280758261)], property.Value[StringResolver.GetString(-280758241)]);
                }
                return true;
            }
        }

        /// <summary>
        /// Predicate over Json.NET contract properties: it matches when the serialized name equals
        /// PropertyName exactly, using case-sensitive ordinal comparison.
        /// </summary>
        private sealed class FieldNameFilter
        {
            public string PropertyName;

            internal bool MatchesPropertyName(JsonProperty property)
            {
                return property.PropertyName == PropertyName;
            }
        }
    }
}

