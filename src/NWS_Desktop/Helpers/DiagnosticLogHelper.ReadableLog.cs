/*
 * Turns diagnostic log records into indented, human-readable text, or into one JSON array when no
 * day is given. WriteDiagnosticLog passes the same gaps list to GetDiagnosticFrames and
 * ReadGroupedDiagnosticEvents, then hands each grouped record to WriteReadable with a running
 * record number. WriteReadable walks a JToken recursively. It drops, relabels and rewrites object
 * properties, gathers scalar entries onto one line, and gives nested containers their own blocks
 * at a deeper indent. A contents dictionary is shared by every record in one call, so a repeated
 * content value can print a back-reference to the record where it first appeared. DelegateCache
 * supplies the selector methods that the LINQ calls use.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        /// <summary>
        /// Writes value at the given indent and recurses into nested containers with the same
        /// contents and reference. Most nested calls add one more indent step; array elements that
        /// are containers keep the current indent. A null contents turns off de-duplication of
        /// content properties. reference is the label stored for the first time such content is
        /// seen. A null value writes nothing.
        /// </summary>
        private static void WriteReadable(TextWriter writer, JToken value, string indent, Dictionary<string, string> contents, string reference)
        {
            // For an object, properties are handled in their own order. Scalars become entries
            // joined onto one line. Containers, change objects and special arrays are written as
            // their own lines.
            if (value is JObject objValue)
            {
                // Holds pending scalar entries. They are flushed when a container property arrives
                // and once more after the last property, so the output keeps the property order.
                var items = new List<string>();
                foreach (var prop in objValue.Properties())
                {
                    // Ten property names, each from StringResolver, are never shown at any depth,
                    // whatever their value.
                    if (prop.Name == StringResolver.GetString(-280798191) || prop.Name == StringResolver.GetString(-280757936) || prop.Name == StringResolver.GetString(-280777117)
                        || prop.Name == StringResolver.GetString(-280799843) || prop.Name == StringResolver.GetString(-280758102) || prop.Name == StringResolver.GetString(-280756675) || prop.Name == StringResolver.GetString(-280758143)
                        || prop.Name == StringResolver.GetString(-280758117) || prop.Name == StringResolver.GetString(-280799246) || prop.Name == StringResolver.GetString(-280773136))
                        continue;

                    // A property that the HasReadableDetails check rejects is dropped here, before
                    // it can flush the pending entries.
                    if (!HasReadableDetails(prop.Value))
                        continue;

                    // This property is skipped when its value is deeply equal to a certain sibling
                    // property of the same object, so the same value is not printed twice.
                    if (prop.Name == StringResolver.GetString(-280775787) && JToken.DeepEquals(prop.Value, objValue[StringResolver.GetString(-280967211)]))
                        continue;

                    // Three named properties are hidden when their text is exactly one particular
                    // StringResolver value.
                    if ((prop.Name == StringResolver.GetString(-280775834) || prop.Name == StringResolver.GetString(-280757251) || prop.Name == StringResolver.GetString(-280776012))
                        && prop.Value.ToString() == StringResolver.GetString(-280913978))
                        continue;

                    // This flag-like property is shown only when it is true. A false boolean is
                    // dropped, but a non-boolean value still passes.
                    if (prop.Name == StringResolver.GetString(-280778151) && prop.Value.Type == JTokenType.Boolean && !(bool)prop.Value)
                        continue;

                    // A container value gets its own line or block, so any scalar entries gathered
                    // so far are written first. Otherwise they would appear after the container
                    // instead of before it.
                    if (prop.Value is JContainer && items.Count > 0)
                    {
                        writer.WriteLine(indent + string.Join(StringResolver.GetString(-280998240), items));
                        items.Clear();
                    }

                    if (prop.Name == StringResolver.GetString(-280758117) && prop.Value.Type == JTokenType.Integer && (int)prop.Value == 0)
                        continue;

                    // Two exact values of this property are hidden. Any other value reaches the
                    // long value mapping further down.
                    if (prop.Name == StringResolver.GetString(-280757792) && (prop.Value.ToString() == StringResolver.GetString(-280757518) || prop.Value.ToString() == StringResolver.GetString(-280772934)))
                        continue;

                    // This value is hidden here. As a result, the matching rewrite for the same
                    // value further down is never reached.
                    if (prop.Name == StringResolver.GetString(-280776859) && (prop.Value.ToString() == StringResolver.GetString(-280776967)))
                        continue;

                    // The default label comes from two regex replacements on the raw name, both
                    // using the same replacement text, followed by uppercasing the first
                    // character.
                    var propName = Regex.Replace(Regex.Replace(prop.Name, StringResolver.GetString(-280792772), StringResolver.GetString(-280758004)), StringResolver.GetString(-280792812), StringResolver.GetString(-280758004));
                    propName = char.ToUpper(propName[0]) + propName.Substring(1);

                    // Known raw names replace the default label, and the first match in the chain
                    // wins; three raw names share one label here. The regex branch builds a label
                    // from the character at index 6 of the raw name between two fixed strings.
                    // That index throws for names shorter than seven characters, so the branch
                    // depends on its pattern never matching such names.
                    if (prop.Name == StringResolver.GetString(-280967211) || prop.Name == StringResolver.GetString(-280908659) || prop.Name == StringResolver.GetString(-280756735))
                        propName = StringResolver.GetString(-280792724);
                    else if (prop.Name == StringResolver.GetString(-280773246))
                        propName = StringResolver.GetString(-280792708);
                    else if (prop.Name == StringResolver.GetString(-280799286))
                        propName = StringResolver.GetString(-280792747);
                    else if (prop.Name == StringResolver.GetString(-280757792))
                        propName = StringResolver.GetString(-280791602);
                    else if (prop.Name == StringResolver.GetString(-280758117))
                        propName = StringResolver.GetString(-280792925);
                    else if (prop.Name == StringResolver.GetString(-280758267))
                        propName = StringResolver.GetString(-280792941);
                    else if (prop.Name == StringResolver.GetString(-280800057))
                        propName = StringResolver.GetString(-280792840);
                    else if (prop.Name == StringResolver.GetString(-280799929))
                        propName = StringResolver.GetString(-280792894);
                    else if (prop.Name == StringResolver.GetString(-280799980))
                        propName = StringResolver.GetString(-280793052);
                    else if (prop.Name == StringResolver.GetString(-280799893))
                        propName = StringResolver.GetString(-280793066);
                    else if (prop.Name == StringResolver.GetString(-280777174))
                        propName = StringResolver.GetString(-280793019);
                    else if (prop.Name == StringResolver.GetString(-280775834))
                        propName = StringResolver.GetString(-280792995);
                    else if (prop.Name == StringResolver.GetString(-280777093))
                        propName = StringResolver.GetString(-280792148);
                    else if (prop.Name == StringResolver.GetString(-280757251))
                        propName = StringResolver.GetString(-280792095);
                    else if (Regex.IsMatch(prop.Name, StringResolver.GetString(-280792108)))
                        propName = StringResolver.GetString(-280792274) + prop.Name[6] + StringResolver.GetString(-280792311);
                    else if (prop.Name == StringResolver.GetString(-280797527))
                        propName = StringResolver.GetString(-280792221);
                    else if (prop.Name == StringResolver.GetString(-280961528))
                        propName = StringResolver.GetString(-280792193);
                    else if (prop.Name == StringResolver.GetString(-280773287))
                        propName = StringResolver.GetString(-280792235);
                    else if (prop.Name == StringResolver.GetString(-280773464))
                        propName = StringResolver.GetString(-280792405);
                    else if (prop.Name == StringResolver.GetString(-280773499))
                        propName = StringResolver.GetString(-280792437);
                    else if (prop.Name == StringResolver.GetString(-280773482))
                        propName = StringResolver.GetString(-280792341);
                    else if (prop.Name == StringResolver.GetString(-280773395))
                        propName = StringResolver.GetString(-280792361);
                    else if (prop.Name == StringResolver.GetString(-280773551))
                        propName = StringResolver.GetString(-280792517);
                    else if (prop.Name == StringResolver.GetString(-280757812))
                        propName = StringResolver.GetString(-280792548);
                    else if (prop.Name == StringResolver.GetString(-280757797))
                        propName = StringResolver.GetString(-280792463);

                    // An array under this name is written as one line per period instead of a
                    // nested block. Elements that are not objects are skipped by OfType.
                    if (prop.Name == StringResolver.GetString(-280757769) && prop.Value is JArray periods)
                    {
                        foreach (var period in periods.OfType<JObject>())
                        {
                            // Collects the readable forms of the period's two timestamp fields. A
                            // field that is missing or does not parse is left out.
                            var notes = new List<string>();
                            // Each field is parsed with one exact format under the invariant
                            // culture, treated as UTC, and shown in local time. The field that
                            // matched decides which of two prefixes is used.
                            foreach (var tag in new[] { StringResolver.GetString(-280757812), StringResolver.GetString(-280757797) })
                            {
                                if (DateTime.TryParseExact(period[tag]?.ToString(), StringResolver.GetString(-280768776), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var time))
                                    notes.Add((tag == StringResolver.GetString(-280757812) ? StringResolver.GetString(-280792485) : StringResolver.GetString(-280792491)) + time.ToLocalTime().ToString(StringResolver.GetString(-281007579)));
                            }
                            // The line holds a prefix and the period's value under one field. When
                            // any timestamps parsed, a separator and the notes joined with another
                            // separator follow.
                            writer.WriteLine(indent + StringResolver.GetString(-280789586) + period[StringResolver.GetString(-280967211)]?.ToString()
                                + (notes.Count == 0 ? string.Empty : StringResolver.GetString(-280916254) + string.Join(StringResolver.GetString(-280925156), notes)));
                        }
                        // Skips the generic container branch, so the periods are not also printed
                        // as a nested block.
                        continue;
                    }

                    // When this name holds an array, its elements are flattened to text and joined
                    // on one line; null elements join as empty text. A scalar under the same name
                    // falls through to the generic path with the label chosen above.
                    if (prop.Name == StringResolver.GetString(-280967211) && prop.Value is JArray users)
                    {
                        writer.WriteLine(indent + StringResolver.GetString(-280789626) + string.Join(StringResolver.GetString(-280914452), users.Select(DelegateCache.Instance.ToTokenText)));
                        continue;
                    }

                    if (prop.Name == StringResolver.GetString(-280773246) && prop.Value is JArray entries)
                    {
                        // Only the number of entries is written, never the entries themselves.
                        writer.WriteLine(indent + StringResolver.GetString(-280789613) + entries.Count);
                        continue;
                    }

                    // De-duplicates two content properties across all records of one call. It
                    // applies only when contents was supplied and the value text matches a
                    // pattern. For example, if records 3 and 7 carry the same text, record 3
                    // prints nothing for it and record 7 prints a prefix followed by "3". A
                    // non-matching value or a null contents falls through to normal rendering.
                    if ((prop.Name == StringResolver.GetString(-280799271) || prop.Name == StringResolver.GetString(-280799442))
                        && contents != null && Regex.IsMatch(prop.Value.ToString(), StringResolver.GetString(-280799756)))
                    {
                        var content = prop.Value.ToString();
                        // The prefix depends on which of the two property names carried the
                        // content. seenAt is the reference of the record that first held it.
                        if (contents.TryGetValue(content, out var seenAt))
                        {
                            writer.WriteLine(indent + (prop.Name == StringResolver.GetString(-280799271) ? StringResolver.GetString(-280789539) : StringResolver.GetString(-280789518)) + seenAt);
                            continue;
                        }
                        // The key is the full text, so only exact repeats are matched. First
                        // sightings are recorded but deliberately not printed.
                        contents[content] = reference;
                        continue;
                    }

                    // Each history entry gets one line with its name field, a date and one more
                    // field, in that order.
                    if (prop.Name == StringResolver.GetString(-280804848) && prop.Value is JArray history)
                    {
                        foreach (var entry in history)
                        {
                            // The date is used only when the token type is Date, meaning the JSON
                            // reader already parsed it. Date-like strings are not parsed, and any
                            // non-Date token falls back to a fixed text.
                            DateTime? date = entry[StringResolver.GetString(-280918197)]?.Type == JTokenType.Date
                                ? entry[StringResolver.GetString(-280918197)].Value<DateTime>()
                                : (DateTime?)null;
                            // Only UTC values are shifted to local time. Local and unspecified
                            // kinds are shown as they are.
                            if (date.HasValue && date.Value.Kind == DateTimeKind.Utc)
                                date = date.Value.ToLocalTime();
                            writer.WriteLine(indent + StringResolver.GetString(-280789706) + entry[StringResolver.GetString(-280967211)]?.ToString()
                                + StringResolver.GetString(-280789756) + (date?.ToString(StringResolver.GetString(-281007579)) ?? StringResolver.GetString(-280778679))
                                + StringResolver.GetString(-280789738) + entry[StringResolver.GetString(-280918203)]?.ToString());
                        }
                        continue;
                    }

                    // Writes a heading, then reduces each object record to a signature built from
                    // its property values. Signatures go six to a line, one indent step deeper.
                    // For example, 14 records give lines of 6, 6 and 2 signatures; non-object
                    // elements are ignored.
                    if (prop.Name == StringResolver.GetString(-280791943) && prop.Value is JArray records)
                    {
                        writer.WriteLine(indent + StringResolver.GetString(-280789661));
                        var signatures = records.OfType<JObject>().Select(DelegateCache.Instance.BuildRecordSignature).ToList();
                        for (int index = 0; index < signatures.Count; index += 6)
                            writer.WriteLine(indent + StringResolver.GetString(-280767183) + string.Join(StringResolver.GetString(-280998240), signatures.Skip(index).Take(6)));
                        continue;
                    }

                    // An object value that has both of two named members is treated as a change
                    // and printed as a before-and-after pair, not as a nested block.
                    if (prop.Value is JObject change && change.Property(StringResolver.GetString(-280758241)) != null && change.Property(StringResolver.GetString(-280758261)) != null)
                    {
                        var oldToken = change[StringResolver.GetString(-280758241)];
                        var newToken = change[StringResolver.GetString(-280758261)];
                        // For six property names where both sides are strings, a finer comparison
                        // is tried. The attempts run in order: parse both as JSON, then compare
                        // pattern matches, then trim the common prefix and suffix.
                        if (new[] { StringResolver.GetString(-280789844), StringResolver.GetString(-280789838), StringResolver.GetString(-280775574), StringResolver.GetString(-280789885), StringResolver.GetString(-280787166), StringResolver.GetString(-280789859) }.Contains(prop.Name)
                            && oldToken.Type == JTokenType.String && newToken.Type == JTokenType.String)
                        {
                            var before = oldToken.Value<string>();
                            var after = newToken.Value<string>();
                            // Both strings are parsed as JSON only when, ignoring leading
                            // whitespace, both start with the same StringResolver prefix.
                            if (before.TrimStart().StartsWith(StringResolver.GetString(-281017966)) && after.TrimStart().StartsWith(StringResolver.GetString(-281017966)))
                            {
                                try
                                {
                                    var changes = new JObject();
                                    // CaptureChanges fills changes from the two parsed tokens. The
                                    // heading suffix then says whether anything differed, and any
                                    // differences are rendered recursively one level deeper.
                                    CaptureChanges(JToken.Parse(before), JToken.Parse(after), null, string.Empty, changes);
                                    writer.WriteLine(indent + propName + (changes.HasValues ? StringResolver.GetString(-280789906) : StringResolver.GetString(-280789761)));
                                    if (changes.HasValues)
                                        WriteReadable(writer, changes, indent + StringResolver.GetString(-280767183), contents, reference);
                                    // Leaving from inside the try block means the text comparisons
                                    // below are skipped once JSON parsing succeeds. A
                                    // JsonException is swallowed and falls through to them, while
                                    // other exceptions still propagate.
                                    continue;
                                }
                                catch (JsonException)
                                {
                                }
                            }

                            // Both strings are scanned with one pattern. If they have the same
                            // non-zero number of matches and become identical once every match is
                            // replaced by one placeholder, only the matched pieces differ.
                            var beforeMatches = Regex.Matches(before, StringResolver.GetString(-280789933));
                            var afterMatches = Regex.Matches(after, StringResolver.GetString(-280789933));
                            if (beforeMatches.Count > 0 && beforeMatches.Count == afterMatches.Count
                                && Regex.Replace(before, StringResolver.GetString(-280789933), StringResolver.GetString(-280758471)) == Regex.Replace(after, StringResolver.GetString(-280789933), StringResolver.GetString(-280758471)))
                            {
                                writer.WriteLine(indent + propName + StringResolver.GetString(-280789064));
                                // Lists only the differing pairs, numbered from 1. For example,
                                // with three matches on each side where only the second differs, a
                                // single line for position 2 is written. If every pair is equal,
                                // only the heading appears.
                                for (int index = 0; index < beforeMatches.Count; index++)
                                {
                                    if (beforeMatches[index].Value != afterMatches[index].Value)
                                        writer.WriteLine(indent + StringResolver.GetString(-280789201) + (index + 1) + StringResolver.GetString(-280916254)
                                            + beforeMatches[index].Value + StringResolver.GetString(-280921399) + afterMatches[index].Value);
                                }
                            }
                            else
                            {
                                // start counts the equal leading characters, up to the shorter
                                // length. It then moves back while the preceding character belongs
                                // to a fixed StringResolver set, so the shown fragment begins at
                                // such a character.
                                int start = 0;
                                while (start < Math.Min(before.Length, after.Length) && before[start] == after[start])
                                    start++;
                                while (start > 0 && StringResolver.GetString(-280789191).IndexOf(before[start - 1]) >= 0)
                                    start--;

                                // end counts the equal trailing characters, capped at the shorter
                                // length minus start. This keeps length minus start minus end
                                // non-negative for both strings, so the Substring calls below
                                // cannot overlap or underflow.
                                int end = 0;
                                while (end < Math.Min(before.Length, after.Length) - start && before[before.Length - end - 1] == after[after.Length - end - 1])
                                    end++;
                                // Like start, end backs off over characters from the same set so
                                // the fragment ends on such a boundary. Only the before string is
                                // checked, because the trailing characters counted in end are
                                // equal on both sides.
                                while (end > 0 && StringResolver.GetString(-280789191).IndexOf(before[before.Length - end]) >= 0)
                                    end--;

                                // Example, assuming neither string contains characters from the
                                // set: "abcXdef" and "abcYYdef" give start 3 and end 3. The
                                // heading then reports position 4, and the next line shows "X"
                                // against "YY" as JSON string literals.
                                writer.WriteLine(indent + propName + StringResolver.GetString(-280789225) + (start + 1) + StringResolver.GetString(-280789344));
                                writer.WriteLine(indent + StringResolver.GetString(-280767183) + JsonConvert.SerializeObject(before.Substring(start, before.Length - start - end))
                                    + StringResolver.GetString(-280921399) + JsonConvert.SerializeObject(after.Substring(start, after.Length - start - end)));
                            }
                        }
                        else
                        {
                            // Other changes show both sides as compact JSON. Only on the before
                            // side is one exact string replaced by a fixed display text.
                            var oldText = oldToken.ToString(Formatting.None);
                            if (oldToken.Type == JTokenType.String && oldToken.Value<string>() == StringResolver.GetString(-280778679))
                                oldText = StringResolver.GetString(-280789363);
                            var newText = newToken.ToString(Formatting.None);
                            // Date tokens on either side are shown in local time when they are
                            // UTC. They use a date-only format at midnight and a full format
                            // otherwise.
                            if (oldToken.Type == JTokenType.Date)
                            {
                                var oldDate = oldToken.Value<DateTime>();
                                if (oldDate.Kind == DateTimeKind.Utc)
                                    oldDate = oldDate.ToLocalTime();
                                oldText = oldDate.ToString(oldDate.TimeOfDay == TimeSpan.Zero ? StringResolver.GetString(-280910660) : StringResolver.GetString(-281007579));
                            }
                            if (newToken.Type == JTokenType.Date)
                            {
                                var newDate = newToken.Value<DateTime>();
                                if (newDate.Kind == DateTimeKind.Utc)
                                    newDate = newDate.ToLocalTime();
                                newText = newDate.ToString(newDate.TimeOfDay == TimeSpan.Zero ? StringResolver.GetString(-280910660) : StringResolver.GetString(-281007579));
                            }
                            // A side whose text matches one pattern is shown as a fixed
                            // replacement text instead of its value. A separator joins the before
                            // and after parts.
                            writer.WriteLine(indent + propName + StringResolver.GetString(-280916254)
                                + (Regex.IsMatch(oldText, StringResolver.GetString(-280789266)) ? StringResolver.GetString(-280789460) : oldText)
                                + StringResolver.GetString(-280921399)
                                + (Regex.IsMatch(newText, StringResolver.GetString(-280789266)) ? StringResolver.GetString(-280789460) : newText));
                        }
                    }
                    else if (prop.Name == StringResolver.GetString(-280799906) && prop.Value.Type == JTokenType.String)
                    {
                        // A multi-line string property is written as a heading followed by one
                        // line per text line, one indent step deeper. Splitting on both '\r' and
                        // '\n' with empty entries removed means CRLF breaks and blank lines
                        // produce no empty output lines.
                        writer.WriteLine(indent + StringResolver.GetString(-280789503));
                        foreach (var line in prop.Value.Value<string>().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                            writer.WriteLine(indent + StringResolver.GetString(-280767183) + line.TrimStart());
                    }
                    else if (prop.Value is JContainer)
                    {
                        // Any other container gets a heading made of its label and a suffix, then
                        // a recursive block one level deeper.
                        writer.WriteLine(indent + propName + StringResolver.GetString(-280921364));
                        WriteReadable(writer, prop.Value, indent + StringResolver.GetString(-280767183), contents, reference);
                    }
                    else
                    {
                        // Strings are used raw, without quotes. Other scalars use compact JSON
                        // text, so a null shows as null. The rewrites below run in order, and each
                        // sees the result of the ones before it.
                        var displayValue = prop.Value.Type == JTokenType.String ? prop.Value.Value<string>() : prop.Value.ToString(Formatting.None);

                        if (prop.Name == StringResolver.GetString(-280777134) && displayValue == StringResolver.GetString(-280778326))
                            displayValue = StringResolver.GetString(-280789487);

                        // Dates are shown in local time when they are UTC, using a date-only
                        // format at midnight and a full format otherwise.
                        if (prop.Value.Type == JTokenType.Date)
                        {
                            var date = prop.Value.Value<DateTime>();
                            if (date.Kind == DateTimeKind.Utc)
                                date = date.ToLocalTime();
                            displayValue = date.ToString(date.TimeOfDay == TimeSpan.Zero ? StringResolver.GetString(-280910660) : StringResolver.GetString(-281007579));
                        }

                        // This pattern is tested against the raw token text, not against
                        // displayValue. A match replaces whatever earlier rewrites produced with
                        // one fixed text.
                        if (Regex.IsMatch(prop.Value.ToString(), StringResolver.GetString(-280789379)))
                            displayValue = StringResolver.GetString(-280789460);

                        if (prop.Name == StringResolver.GetString(-280764217))
                        {
                            // Two exact values map to fixed texts. A value matching a pattern is
                            // rebuilt from its character at index 5 plus an optional suffix when
                            // it ends with a given string, compared ordinally. Anything else gets
                            // a regex replacement. The index needs the pattern to ensure at least
                            // six characters.
                            displayValue = displayValue == StringResolver.GetString(-280963992) ? StringResolver.GetString(-280965020)
                                : displayValue == StringResolver.GetString(-280790607) ? StringResolver.GetString(-280790752)
                                : Regex.IsMatch(displayValue, StringResolver.GetString(-280790655))
                                    ? StringResolver.GetString(-280790554) + displayValue[5] + (displayValue.EndsWith(StringResolver.GetString(-280964146), StringComparison.Ordinal) ? StringResolver.GetString(-280790575) : string.Empty)
                                    : Regex.Replace(displayValue, StringResolver.GetString(-280757967), StringResolver.GetString(-280758004));
                        }

                        // Four exact values of this property each map to their own display text.
                        // The checks run in sequence, so a rewritten value is also compared
                        // against the later ones.
                        if (prop.Name == StringResolver.GetString(-280776859) && displayValue == StringResolver.GetString(-280776855))
                            displayValue = StringResolver.GetString(-280790770);
                        if (prop.Name == StringResolver.GetString(-280776859) && displayValue == StringResolver.GetString(-280777033))
                            displayValue = StringResolver.GetString(-280790860);
                        if (prop.Name == StringResolver.GetString(-280776859) && displayValue == StringResolver.GetString(-280776967))
                            displayValue = StringResolver.GetString(-280790997);
                        if (prop.Name == StringResolver.GetString(-280776859) && displayValue == StringResolver.GetString(-280777002))
                            displayValue = StringResolver.GetString(-280790034);

                        // Enum.TryParse (case-sensitive here) also accepts numeric text. A number
                        // with no defined member then comes back as digits. The member name gets
                        // the same regex replacement used elsewhere.
                        if (prop.Name == StringResolver.GetString(-280942613) && Enum.TryParse<UI_Objects.Enums.AssignmentTypes>(displayValue, out var t))
                            displayValue = Regex.Replace(t.ToString(), StringResolver.GetString(-280757967), StringResolver.GetString(-280758004));

                        if (prop.Name == StringResolver.GetString(-280800140))
                            displayValue = displayValue == StringResolver.GetString(-280790243) ? StringResolver.GetString(-280790205)
                                : displayValue == StringResolver.GetString(-280790164) ? StringResolver.GetString(-280790158)
                                : Regex.Replace(displayValue, StringResolver.GetString(-280757967), StringResolver.GetString(-280758004));

                        // Names ending with one suffix are treated as compact timestamps when the
                        // value is exactly 14 characters long. The value is parsed with the exact
                        // format as UTC and shown in local time; other lengths are left alone.
                        if (prop.Name.EndsWith(StringResolver.GetString(-280920001), StringComparison.Ordinal) && displayValue.Length == 14 && DateTime.TryParseExact(displayValue, StringResolver.GetString(-280768776), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var b))
                            displayValue = b.ToLocalTime().ToString(StringResolver.GetString(-281007579));

                        // Maps known codes of this property to display texts. A few pairs of codes
                        // share one text, and a code not listed keeps its current text.
                        if (prop.Name == StringResolver.GetString(-280757792) && displayValue != null)
                        {
                            if (displayValue == StringResolver.GetString(-280774222) || displayValue == StringResolver.GetString(-280774327))
                                displayValue = StringResolver.GetString(-280790178);
                            else if (displayValue == StringResolver.GetString(-280757518))
                                displayValue = StringResolver.GetString(-280790302);
                            else if (displayValue == StringResolver.GetString(-280991011))
                                displayValue = StringResolver.GetString(-280790321);
                            else if (displayValue == StringResolver.GetString(-280949897))
                                displayValue = StringResolver.GetString(-280790499);
                            else if (displayValue == StringResolver.GetString(-280949930))
                                displayValue = StringResolver.GetString(-280795727);
                            else if (displayValue == StringResolver.GetString(-280774459))
                                displayValue = StringResolver.GetString(-280795689);
                            else if (displayValue == StringResolver.GetString(-280774419))
                                displayValue = StringResolver.GetString(-280795894);
                            else if (displayValue == StringResolver.GetString(-281008098))
                                displayValue = StringResolver.GetString(-280797213);
                            else if (displayValue == StringResolver.GetString(-281008056))
                                displayValue = StringResolver.GetString(-280795778);
                            else if (displayValue == StringResolver.GetString(-280774492))
                                displayValue = StringResolver.GetString(-280795823);
                            else if (displayValue == StringResolver.GetString(-280774471))
                                displayValue = StringResolver.GetString(-280795974);
                            else if (displayValue == StringResolver.GetString(-280772970))
                                displayValue = StringResolver.GetString(-280796007);
                            else if (displayValue == StringResolver.GetString(-280772888))
                                displayValue = StringResolver.GetString(-280795937);
                            else if (displayValue == StringResolver.GetString(-280772902))
                                displayValue = StringResolver.GetString(-280796133);
                            else if (displayValue == StringResolver.GetString(-281007981))
                                displayValue = StringResolver.GetString(-280796089);
                            else if (displayValue == StringResolver.GetString(-280773059))
                                displayValue = StringResolver.GetString(-280795164);
                            else if (displayValue == StringResolver.GetString(-280773100))
                                displayValue = StringResolver.GetString(-280795347);
                            else if (displayValue == StringResolver.GetString(-281007764))
                                displayValue = StringResolver.GetString(-280795272);
                            else if (displayValue == StringResolver.GetString(-280772915))
                                displayValue = StringResolver.GetString(-280795421);
                            else if (displayValue == StringResolver.GetString(-281007803))
                                displayValue = StringResolver.GetString(-280795603);
                            else if (displayValue == StringResolver.GetString(-280774263))
                                displayValue = StringResolver.GetString(-280795536);
                            else if (displayValue == StringResolver.GetString(-280774146) || displayValue == StringResolver.GetString(-280774183))
                                displayValue = StringResolver.GetString(-280795560);
                            else if (displayValue == StringResolver.GetString(-281008089))
                                displayValue = StringResolver.GetString(-280796772);
                            else if (displayValue == StringResolver.GetString(-281007646))
                                displayValue = StringResolver.GetString(-280796717);
                            else if (displayValue == StringResolver.GetString(-281007112))
                                displayValue = StringResolver.GetString(-280796918);
                            else if (displayValue == StringResolver.GetString(-281007193))
                                displayValue = StringResolver.GetString(-280796855);
                            else if (displayValue == StringResolver.GetString(-281007169) || displayValue == StringResolver.GetString(-281008015))
                                displayValue = StringResolver.GetString(-280797055);
                            else if (displayValue == StringResolver.GetString(-281007669))
                                displayValue = StringResolver.GetString(-280796944);
                            else if (displayValue == StringResolver.GetString(-281007810))
                                displayValue = StringResolver.GetString(-280797138);
                            else if (displayValue == StringResolver.GetString(-281007840))
                                displayValue = StringResolver.GetString(-280797164);
                            else if (displayValue == StringResolver.GetString(-281007862))
                                displayValue = StringResolver.GetString(-280796235);
                            else if (displayValue == StringResolver.GetString(-280910226))
                                displayValue = StringResolver.GetString(-280796171);
                            else if (displayValue == StringResolver.GetString(-280910250))
                                displayValue = StringResolver.GetString(-280796365);
                            else if (displayValue == StringResolver.GetString(-280910213))
                                displayValue = StringResolver.GetString(-280796337);
                            else if (displayValue == StringResolver.GetString(-281007791))
                                displayValue = StringResolver.GetString(-280796530);
                            else if (displayValue == StringResolver.GetString(-281007737))
                                displayValue = StringResolver.GetString(-280796472);
                            else if (displayValue == StringResolver.GetString(-280774169))
                                displayValue = StringResolver.GetString(-280796612);
                            else if (displayValue == StringResolver.GetString(-280774505))
                                displayValue = StringResolver.GetString(-280796560);
                            else if (displayValue == StringResolver.GetString(-281006228))
                                displayValue = StringResolver.GetString(-280796592);
                            else if (displayValue == StringResolver.GetString(-281008121))
                                displayValue = StringResolver.GetString(-280793666);
                            else if (displayValue == StringResolver.GetString(-280989290))
                                displayValue = StringResolver.GetString(-280793610);
                            else if (displayValue == StringResolver.GetString(-281006272))
                                displayValue = StringResolver.GetString(-280793633);
                            else if (displayValue == StringResolver.GetString(-281007876))
                                displayValue = StringResolver.GetString(-280793833);
                            else if (displayValue == StringResolver.GetString(-281007209))
                                displayValue = StringResolver.GetString(-280793783);
                            else if (displayValue == StringResolver.GetString(-281007255))
                                displayValue = StringResolver.GetString(-280793873);
                        }

                        // One last exact rewrite for a single property, applied after all the
                        // others.
                        if (prop.Name == StringResolver.GetString(-280799335) && displayValue == StringResolver.GetString(-281007148))
                            displayValue = StringResolver.GetString(-280793893);

                        // The entry is joined as label, separator and value. It appears when the
                        // next container forces a flush or when the object ends.
                        items.Add(propName + StringResolver.GetString(-280916254) + displayValue);
                    }
                }
                // Writes the entries left after the last property. An object whose properties were
                // all dropped writes nothing.
                if (items.Count > 0)
                    writer.WriteLine(indent + string.Join(StringResolver.GetString(-280998240), items));
            }
            else if (value is JArray arrValue)
            {
                // Array elements are written in order. An object with a certain key field becomes
                // one line holding the key and its remaining properties. Other containers recurse
                // at the same indent, and scalars get a prefixed line each.
                for (int index = 0; index < arrValue.Count; ++index)
                {
                    // The key field and one other field are left out of the joined properties.
                    // Null values, a false boolean for one name and one exact value for another
                    // name are dropped as well.
                    if (arrValue[index] is JObject log && log[StringResolver.GetString(-280756675)] != null)
                        writer.WriteLine(indent + StringResolver.GetString(-280794087) + log[StringResolver.GetString(-280756675)]?.ToString() + StringResolver.GetString(-280916254)
                            + string.Join(StringResolver.GetString(-280914452), log.Properties().Where(a => a.Name != StringResolver.GetString(-280756675)
                        && a.Name != StringResolver.GetString(-280757936) && a.Value.Type != JTokenType.Null && !(a.Name == StringResolver.GetString(-280922194) && a.Value.Type == JTokenType.Boolean && !(bool)a.Value)
                        && !(a.Name == StringResolver.GetString(-280920001) && a.Value.ToString() == StringResolver.GetString(-280913978))).Select(DelegateCache.Instance.RenderProperty)));
                    else if (arrValue[index] is JContainer)
                        WriteReadable(writer, arrValue[index], indent, contents, reference);
                    else
                        writer.WriteLine(indent + StringResolver.GetString(-280794087) + arrValue[index]?.ToString());
                }
            }
            else if (value != null)
                writer.WriteLine(indent + value.ToString(Formatting.None));
        }

        // Writes the events of one day as readable text followed by the gaps met while reading,
        // or, without a day (the export), every event as one JSON array.
        private static void WriteDiagnosticLog(TextWriter writer, DateTime? day = null, IProgress<int> progress = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // The gaps list is filled by both readers. It is written after the records in readable
            // mode and not at all in export mode.
            var gaps = new List<string>();
            var events = ReadGroupedDiagnosticEvents(gaps, GetDiagnosticFrames(gaps, progress, cancellationToken), day, progress, cancellationToken);
            if (!day.HasValue)
            {
                // CloseOutput = false keeps the caller's writer open when the JsonTextWriter is
                // disposed at the end of this block.
                using var json = new JsonTextWriter(writer) { CloseOutput = false };
                json.WriteStartArray();
                // The loop casts each event to JObject, so any element of another type throws
                // InvalidCastException.
                foreach (JObject record in events) record.WriteTo(json);
                json.WriteEndArray();
                return;
            }
            // A new dictionary per call means back-references only ever point to records in the
            // same output.
            var contents = new Dictionary<string, string>();
            int number = 0;
            // Records are numbered from 1. That number is the reference stored for content first
            // seen in the record, including content inside its nested blocks.
            foreach (JObject record in events) WriteReadable(writer, record, string.Empty, contents, Convert.ToString(++number));
            foreach (string gap in gaps) writer.WriteLine(gap);
        }

        /// <summary>
        /// The selectors WriteReadable hands to LINQ.
        /// </summary>
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// One shared instance whose methods are passed as method-group selectors to Select.
            /// </summary>
            public static readonly DelegateCache Instance = new DelegateCache();

            /// <summary>
            /// A null token gives null, which string.Join writes as empty text.
            /// </summary>
            internal string ToTokenText(JToken token) => token?.ToString();

            /// <summary>
            /// Joins every property value's text in property order. Property names are left out, so
            /// records whose values match give the same signature.
            /// </summary>
            internal string BuildRecordSignature(JObject record) => string.Join(StringResolver.GetString(-280916254), record.PropertyValues());

            /// <summary>
            /// JValue text is used as is, so strings appear without quotes. Objects and arrays
            /// appear as compact JSON.
            /// </summary>
            internal string RenderProperty(JProperty property) => property.Name + StringResolver.GetString(-280916254) + (property.Value is JValue ? property.Value.ToString() : property.Value.ToString(Formatting.None));
        }
    }
}
