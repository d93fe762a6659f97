/*
 * Turns diagnostic payloads and exceptions into log-safe JSON by allowlisting what may be copied.
 * SanitizeRecordValue and SanitizeDetails copy a value only when its model, field, JSON type and,
 * for strings, pattern or lookup-set membership match a rule; anything unmatched is handed to
 * ProtectValue. PublishFailureAsync writes a Failed event whose payload comes from CaptureFailure.
 * CaptureFailure reduces an exception to its type name, HRESULT, a fixed message token, the
 * application's own stack frames and, recursively, its inner exceptions. Both halves rely on the
 * class's shared lookup sets, such as RecordMetadata, IdentityFields, EnumNames and
 * FailureCategories.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Helpers
{
    /// <summary>Builds provenance-safe logs whose information is semantically restricted to a bounded schema.</summary>
    internal static partial class DiagnosticLogHelper
    {
        // Keyed enum identifiers are schema tokens, not identity-bearing record text.
        private static JToken SanitizeRecordValue(string model, string field, JToken value)
        {
            // The checks below form an ordered allowlist: the first rule matching model, field and
            // JSON type returns a deep copy, and a value that no rule accepts goes to ProtectValue
            // at the end. For address types, an integer defined in TerritoryAddressTypes is logged
            // as its member name, so numeric and string forms log alike; undefined integers and
            // unknown names fall through.
            if ((model == "Address" || model == "LabAddress") && field == "Type")
            {
                if (value != null && value.Type == JTokenType.Integer && Enum.IsDefined(typeof(TerritoryAddressTypes), value.Value<int>())) return new JValue(((TerritoryAddressTypes)value.Value<int>()).ToString());
                if (value != null && value.Type == JTokenType.String && Enum.GetNames(typeof(TerritoryAddressTypes)).Contains(value.ToString())) return value.DeepClone();
            }
            if (model == "LabAddress" && field == "LabName" && value != null && value.Type == JTokenType.String) return value.DeepClone();
            if (model == "Householder")
            {
                // These four Householder fields pass only as dates or integers, or, for
                // SourceOfContact, as text listed in PartTypeNames.
                if (field == "VisitStatus" || field == "FollowUpStatus" || field == "PublisherInterest" || field == "SourceOfContact")
                {
                    if ((value != null && value.Type == JTokenType.Date) || (value != null && value.Type == JTokenType.Integer) || (field == "SourceOfContact" && PartTypeNames.Contains(value?.ToString()))) return value.DeepClone();
                }
            }
            // Metadata fields keep null, integer, boolean and date values; a C# null comes back as
            // null, not as a JSON null token.
            if (RecordMetadata.Contains(field)) if (value == null || value.Type == JTokenType.Null || value.Type == JTokenType.Integer || value.Type == JTokenType.Boolean || value.Type == JTokenType.Date) return value?.DeepClone();
            // Machine key and option order is not protected customer content.
            if (field == "SaveQueueKey" || field == "ImportOrder") if (value != null && value.Type == JTokenType.String && Regex.IsMatch(value.Value<string>(), @"^m_[0-9a-f]{16}_\d{8,}$")) return value.DeepClone();
            // For the FileName model any string SaveQueueKey passes, including one that failed the
            // machine-key pattern just above.
            if (model == "FileName" && field == "SaveQueueKey" && value != null && value.Type == JTokenType.String) return value.DeepClone();
            // Identity fields keep dates, integers and EnumNames strings; any other text is
            // protected.
            if (IdentityFields.Contains(field)) if (value != null && value.Type == JTokenType.Date || (value != null && value.Type == JTokenType.Integer || (value != null && value.Type == JTokenType.String && EnumNames.Contains(value.ToString())))) return value.DeepClone();
            if (model == "Assignment" && (field == "VisitStatus" || field == "FollowUpStatus") || model == "Statistic" && Enumerable.Contains(new[] { "AppliedFilters", "Envelopes", "Contacted", "NotAtHome", "RequestedNoVisit", "NoSecure", "DoInternetPhone" }, field)) if (value != null && value.Type == JTokenType.Date || value != null && value.Type == JTokenType.Integer) return value.DeepClone();
            // GroupValue passes only as an array whose elements are all strings; an empty array
            // passes, since All is true for no elements.
            if (model == "Statistic" && field == "GroupValue") if (value is JArray items) if (items.All(x => x.Type == JTokenType.String)) return ((JToken)items).DeepClone();
            if (model == "HistoryEntry" && value != null && value.Type == JTokenType.Integer) return value.DeepClone();
            if (model == "Workshift" && value != null && value.Type == JTokenType.Boolean) return value.DeepClone();
            // Anything not accepted above, including nulls for most fields, is handled by
            // ProtectValue.
            return ProtectValue(value);
        }

        /// <summary>
        /// Walks a JSON tree recursively: objects are rebuilt property by property, arrays element
        /// by element under the same field name, and scalars are tested against an ordered rule
        /// list keyed by field, model and the two flags. The first rule that passes returns a copy;
        /// otherwise ProtectValue decides. changedValues marks a change-diff payload, and
        /// maintenanceDecision lets string Changes through.
        /// </summary>
        private static JToken SanitizeDetails(JToken value, string field = "", string model = null, bool changedValues = false, bool maintenanceDecision = false)
        {
            // This runs before the null check, so a C# null here returns null rather than a JSON
            // null token.
            if (model == "TaskQueueInfo" && new[] { "Status", "Running", "From", "Total", "Progress" }.Contains(field)) return value?.DeepClone();
            if (model == "Settings")
            {
                if (field == "PrintReports" || field == "PhoneNumberFormats")
                {
                    // These Settings objects are copied whole without recursion; non-object values
                    // continue to the rules below.
                    if (value is JObject settingsObject) return settingsObject.DeepClone();
                }
            }
            // Changed settings values are re-run with changedValues off, so the Settings branches
            // above apply to them; other models' changes reach CaptureChanges below.
            if (changedValues && field == "Changes" && model == "Settings") return SanitizeDetails(value, field, "Settings");
            // Both C# null and JSON null become a JSON null token, so every later branch can
            // dereference value.
            if (value == null || value.Type == JTokenType.Null) return JValue.CreateNull();
            if (value is JObject o)
            {
                var safe = new JObject();
                // An object with a string WindowName is treated as a record-editor payload and
                // handled entirely in this block, returning before the generic walk.
                var name = o["WindowName"]?.Value<string>();
                if (name != null)
                {
                    // Unknown window names are logged as "Unknown", but FieldLabel and
                    // SanitizeRecordValue below still receive the name as sent.
                    safe["WindowName"] = Enumerable.Contains(ModelNames.Values, name) ? name : "Unknown";
                    // Only properties whose label is record metadata, an identity field, an
                    // address Type or a LabName are kept, after the credential check; every other
                    // property is dropped rather than protected.
                    foreach (var p in o.Properties().Where(x => x.Name != "WindowName"))
                    {
                        var f = FieldLabel(name, p.Name);
                        if (IsCredential(name, p.Name, f)) continue;
                        // UserMessage is intentionally constructed from known resource-key categories. No adjacent
                        // search term or address value is included, and any non-approved value is still replaced.
                        if (RecordMetadata.Contains(f) || IdentityFields.Contains(f) || (((name == "Address" || name == "LabAddress") && f == "Type") || (name == "LabAddress" && f == "LabName"))) safe[f] = SanitizeRecordValue(name, f, p.Value);
                    }
                    // A message such as "RecordEditor_Saved" is kept; any other value, or a
                    // missing one, is replaced by a Fingerprint of the whole compact object.
                    safe["UserMessage"] = o["UserMessage"]?.Type == JTokenType.String && Regex.IsMatch(o["UserMessage"].ToString(), "^RecordEditor_[A-Za-z0-9]+$") ? o["UserMessage"].DeepClone() : new JValue(Fingerprint(o.ToString(Formatting.None)));
                    return safe;
                }
                foreach (var p in o.Properties())
                {
                    // Three cases follow. Under Changes with changedValues, each entry is diffed;
                    // under ArraySizes, integer counts named after known models are kept;
                    // everything else, including ArraySizes entries failing that test, recurses
                    // with the property name as field. Names not matching the identifier pattern
                    // are stored as CustomField, so several of them overwrite one another and the
                    // last remains.
                    if (field == "Changes" && changedValues)
                    {
                        var f = FieldLabel(model, p.Name);
                        if (IsCredential(model, p.Name, f)) continue;
                        // Only a {From, To} object whose two values differ reaches CaptureChanges,
                        // which writes into safe; unchanged, malformed and credential entries
                        // leave nothing.
                        if (p.Value is JObject change && change.Property("From") != null && change.Property("To") != null && !JToken.DeepEquals(change["From"], change["To"])) CaptureChanges(change["From"], change["To"], model, f, safe);
                    }
                    else if (field == "ArraySizes" && p.Value.Type == JTokenType.Integer && Enumerable.Contains(ModelNames.Values, p.Name)) safe[p.Name] = p.Value.DeepClone();
                    else safe[Regex.IsMatch(p.Name, "^[A-Za-z$_][A-Za-z$_0-9]{0,127}$") ? p.Name : "CustomField"] = SanitizeDetails(p.Value, p.Name, model, changedValues, maintenanceDecision);
                }
                return safe;
            }
            // Array elements inherit the parent's field, so each is judged by the same rules as a
            // scalar of that field.
            if (value is JArray a)
                return new JArray(a.Select(x => SanitizeDetails(x, field, model, changedValues, maintenanceDecision)));
            // From here value is a scalar and the rules are tried in order; the first match wins,
            // so reordering them changes what is logged.
            if (model == "Settings" && new[] { "CurrentFile", "CurrentRoute", "CurrentAddress" }.Contains(field)) return value.DeepClone();
            // Inside a change diff, scalar From and To values are copied as they are.
            if (changedValues && new[] { "From", "To" }.Contains(field)) return value.DeepClone();
            if (maintenanceDecision && field == "Changes" && value.Type == JTokenType.String) return value.DeepClone();
            if (NumericMetadata.Contains(field)) if (value.Type == JTokenType.Integer || value.Type == JTokenType.Float) return value.DeepClone();
            if (BooleanMetadata.Contains(field) && value.Type == JTokenType.Boolean) return value.DeepClone();
            if (new[] { "StartTime", "Preferred", "EnvelopeCheckedOnUtc" }.Contains(field) && value.Type == JTokenType.Date) return value.DeepClone();
            // Non-strings get an empty s, so pattern rules reject them. Rules that test only the
            // field, such as Message, FailureCategory and StackTrace below, accept any type.
            var s = value.Type == JTokenType.String ? value.Value<string>() : string.Empty;
            if (field == "FormattedValue" && Regex.IsMatch(s, "^[0-9a-fA-F]{4}$")) return value.DeepClone();
            if (field == "Message" || field == "FailureCategory" || field == "StackTrace") return value.DeepClone();
            if (field == "Type" & changedValues && value.Type == JTokenType.String) return value.DeepClone();
            if (model == "Referral" && new[] { "ReferralStatus", "Priority", "Source", "Outcome", "Channel" }.Contains(field)) return value.DeepClone();
            // ChangeKind is compared through ToString, so any JSON type whose text is one of the
            // four kinds passes.
            if (field == "ChangeKind" & changedValues && new[] { "Added", "Removed", "Updated", "Moved" }.Contains(value.ToString())) return value.DeepClone();
            if (field == "Step" && TechnicalStages.Contains(s)) return value.DeepClone();
            if (field == "BeforeChecked" && Regex.IsMatch(s, "^(?:\\s|x|X|□|■)$")) return value.DeepClone();
            // A NumericMetadata field holding a machine-key string, e.g. m_ followed by 16 hex
            // digits, an underscore and eight or more digits, passes.
            if (NumericMetadata.Contains(field) && Regex.IsMatch(s, @"^m_[0-9a-f]{16}_\d{8,}$")) return value.DeepClone();
            if (model == "FileName" && (field == "GrandValue" || field == "CellValue")) return value.DeepClone();
            if (field == "Token" && Regex.IsMatch(s, "^[0-9]{8}$")) return value.DeepClone();
            if (new[] { "Order", "Action", "Type", "State", "ReferralStatus", "Step" }.Contains(field) && DiagnosticDecisions.Contains(s)) return value.DeepClone();
            if (field == "Step" || field == "SuccessStep") if (FailureCategories.Contains(s)) return value.DeepClone();
            if (field == "Step" || field == "SuccessStep") if (EnumNames.Contains(s)) return value.DeepClone();
            // An Order inside a change diff that is not a known decision is logged only as
            // "Changed".
            if (field == "Order" && changedValues) return new JValue("Changed");
            if (new[] { "Model", "Type" }.Contains(field)) if (Enumerable.Contains(ModelNames.Values, s) || DataTypeNames.Contains(s)) return value.DeepClone();
            // These text fields pass only when they contain a slash or backslash; otherwise they
            // reach ProtectValue.
            if (field == "Name" || field == "Title" || field == "Status" || field == "CurrentTask" || field == "UserMessage" || field == "FormattedValue")
                if (Regex.IsMatch(s, "[/\\\\]")) return value.DeepClone();
            if (field == "File" || field == "FileName")
                if (KnownFileNames.IsMatch(s)) return value.DeepClone();
            // Type passes as a placeholder such as <PART_ followed by at least ten digits and >.
            if (field == "Type" && Regex.IsMatch(s, @"^<PART_\d{10,}>$")) return value.DeepClone();
            // Checklist markdown is summarized positionally; labels are intentionally not uploaded.
            if (field == "SidebarText" || field == "Note" || field == "RecentContactNotes" || field == "ChecklistSummary")
            {
                // Each non-empty line becomes an item only if it starts with a TechnicalStages
                // entry. If "Sync" were a stage and "Done" an EnumNames entry, "- [x] Sync Done"
                // would become Step "Sync", BeforeChecked "x", SuccessStep "Done".
                var items = new JArray();
                int ignored = 0;
                // A line with no stage counts as ignored unless it is entirely a <<...>>
                // placeholder; a non-string value yields no items and a count of zero.
                foreach (string row in s.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Match prefix = Regex.Match(row.Trim(), @"^(?:[-*]\s+)?\[(\s|x|X|□|■)\]\s*");
                    string clean = row.Trim().Substring(prefix.Success ? prefix.Length : 0);
                    // The longest matching stage is taken, so a stage that is a prefix of another
                    // cannot claim the line.
                    string stage = TechnicalStages.Where(x => clean.StartsWith(x)).OrderByDescending(x => x.Length).FirstOrDefault();
                    if (stage != null)
                    {
                        var item = new JObject() { ["Step"] = stage, ["BeforeChecked"] = prefix.Success ? prefix.Groups[1].Value : null };
                        string outcome = clean.Substring(stage.Length).Trim();
                        // A remainder that is not an EnumNames entry is dropped and counted; an
                        // empty remainder is not counted.
                        if (EnumNames.Contains(outcome)) item["SuccessStep"] = outcome; else if (outcome.Length > 0) ignored++;
                        items.Add(item);
                    }
                    else if (!Regex.IsMatch(clean, "^<<[^<>]*>>$")) ignored++;
                }
                return new JObject() { ["Items"] = items, ["IgnoredLineCount"] = ignored };
            }
            return ProtectValue(value);
        }

        /// <summary>
        /// Records a failure in the diagnostic log; nothing is sent anywhere.
        /// </summary>
        internal static System.Threading.Tasks.Task PublishFailureAsync(string component, Exception exception, object details = null)
        {
            // The failure is captured inside the delegate given to Write, so capture happens when
            // Write invokes it. The returned task is already complete, so awaiting it adds no
            // asynchrony.
            Write(LogEventKind.Failed, component, () => new { Failure = CaptureFailure(exception), Details = details });
            return System.Threading.Tasks.Task.CompletedTask;
        }

        internal static JObject CaptureFailure(Exception exception)
        {
            try
            {
                // Returns null if state cannot be initialised. Any exception is passed to
                // ReportFailure and also yields null, so callers receive null instead of an
                // exception.
                if (!TryInitializeState()) return null;
                return CaptureFailureCore(exception);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }

            return null;
        }

        /// <summary>
        /// NoInlining keeps the core capture as its own stack frame. On an internal exception,
        /// fields set so far are still returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JObject CaptureFailureCore(Exception exception)
        {
            var safe = new JObject();
            try
            {
                safe["FailureCategory"] = exception.GetType().FullName;
                // The raw HResult is kept. The test below matches a failure HRESULT with the Win32
                // facility and turns its low 16 bits into a system message; e.g. 0x80070002 looks
                // up code 2. Only one branch sets Message; ArgumentNullException is tested before
                // ArgumentException because it derives from it, and unlisted types get no Message.
                safe["ErrorCode"] = exception.HResult;
                // Win32 exceptions carry a capped OS number but not persisted user data.
                if ((exception.HResult & unchecked((int)0xFFFF0000)) == unchecked((int)0x80070000))
                    safe["Message"] = new System.ComponentModel.Win32Exception(exception.HResult & 0xFFFF).Message;
                else if (exception is Newtonsoft.Json.JsonReaderException jsonReader)
                {
                    // Only the line and position are kept, never the parser's own message text.
                    safe["Message"] = "JsonParserFailure";
                    safe["LineNumber"] = jsonReader.LineNumber;
                    safe["LinePosition"] = jsonReader.LinePosition;
                }
                else if (exception is Newtonsoft.Json.JsonSerializationException jsonSerialization)
                {
                    safe["Message"] = "JsonModelConversionFailure";
                    safe["LineNumber"] = jsonSerialization.LineNumber;
                    safe["LinePosition"] = jsonSerialization.LinePosition;
                }
                else if (exception is TimeoutException) safe["Message"] = "OperationTimeout";
                else if (exception is OperationCanceledException) safe["Message"] = "OperationCanceled";
                else if (exception is InvalidDataException) safe["Message"] = "DataFormatMismatch";
                else if (exception is System.Security.Cryptography.CryptographicException) safe["Message"] = "CryptographicFailure";
                else if (exception is ArgumentNullException) safe["Message"] = "RequiredOperationValueMissing";
                else if (exception is ArgumentException) safe["Message"] = "InvalidOperationArgument";
                else if (exception is NullReferenceException) safe["Message"] = "NullReferenceState";
                // The type is matched by name and HttpRequestError is read through reflection;
                // where that property is absent, head is null and no later line here changes
                // anything.
                if (exception.GetType().FullName == "System.Net.Http.HttpRequestException")
                {
                    string head = exception.GetType().GetProperty("HttpRequestError")?.GetValue(exception)?.ToString();
                    // The category becomes the error name only when FailureCategories lists it,
                    // and a Message set here replaces any set above.
                    if (FailureCategories.Contains(head)) safe["FailureCategory"] = head;
                    if (head == "ConnectionError") safe["Message"] = "ServerConnectionFailure";
                    else if (head == "RequestTimedOut") safe["Message"] = "RequestTimeout";
                    else if (head == "ProtocolError") safe["Message"] = "ServerProtocolFailure";
                    else if (head == "TrustFailure") safe["Message"] = "CertificateTrustFailure";
                    else if (head == "SecureConnectionError") safe["Message"] = "SecureConnectionFailure";
                }
                // Frames are taken without file information, and only methods declared under the
                // NWS_Desktop namespace are kept, each as type full name plus method name; a trace
                // without frames gives an empty array.
                safe["StackTrace"] = new JArray((new StackTrace(exception, false).GetFrames() ?? Array.Empty<StackFrame>()).Select(x => x.GetMethod()).Where(x => x.DeclaringType?.FullName.StartsWith("NWS_Desktop.", StringComparison.Ordinal) == true).Select(x => x.DeclaringType?.FullName + "." + x.Name));
                // The inner exception goes through CaptureFailure, so each nested level is guarded
                // separately and a level that fails is recorded as null.
                if (exception.InnerException != null)
                    safe["InnerException"] = CaptureFailure(exception.InnerException);
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }

            return safe;
        }
    }
}
