/*
 * Turns changes to model records into diagnostic log events with "old"/"new" diffs, and produces
 * reduced record snapshots for those events. RecordFieldChangeCore logs one property change by
 * comparing it with a per-record array of remembered scalar values in ScalarStates.
 * RecordReplacementCore compares two versions of an item, or takes the earlier version from a
 * reconciling operation's Extras, and logs the item as added, modified or removed. Both rely on
 * GetScalarProperties, which maps a JSON property name to its contract property and an index into
 * these value arrays, and on Capture, which keeps only identity and metadata fields. Locks are
 * only tried, never waited on: on contention the step is skipped, and in most cases _dropped is
 * incremented.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace NWS_Desktop.Helpers
{
    internal static partial class DiagnosticLogHelper
    {
        /// <summary>
        /// Logs a single property change on item as a diff of the remembered value against the
        /// value the property holds now, and stores the new value as the remembered one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RecordFieldChangeCore(object item, string propertyName)
        {
            // Device items are never logged here, and nothing happens unless the shared logging
            // state can be initialized.
            if (item == null || item is Device || string.IsNullOrEmpty(propertyName) || !TryInitializeState())
                return;

            Type itemType = item.GetType();
            // Falls back to the CLR type name when the type has no entry in ModelNames.
            string modelName = ModelNames.TryGetValue(itemType, out var knownModelName) ? knownModelName : itemType.Name;
            var properties = GetScalarProperties(itemType);
            // Only names present in the type's scalar property map are tracked; any other property
            // name is ignored.
            if (!properties.TryGetValue(propertyName, out var property))
                return;

            object currentValue = property.Item1.ValueProvider.GetValue(item);
            // The ID list is copied into an int[] so it can be stored and later compared element
            // by element rather than by reference.
            if (item is FieldServiceMeeting && propertyName == "AdditionalPublishersIDs"
                && currentValue is IEnumerable<int> currentIds)
            {
                currentValue = currentIds.ToArray();
            }
            else if (currentValue != null && !currentValue.GetType().IsValueType && !(currentValue is string))
            {
                // Any other non-string reference value, such as a nested object, ends the call
                // without logging and without updating the remembered state.
                return;
            }

            // The sentinel means no earlier value is known; it stays in place when the record has
            // no state yet.
            object previousValue = UnavailableScalar;
            if (ScalarStates.TryGetValue(item, out var currentState))
            {
                // If another thread holds this record's state array, the state is discarded rather
                // than waited for and the loss is counted, so the record's next change also finds
                // no earlier value.
                if (!Monitor.TryEnter(currentState))
                {
                    ScalarStates.Remove(item);
                    Interlocked.Increment(ref _dropped);
                    return;
                }
                try
                {
                    // Item2 is the property's slot in the state array; the old value is read and
                    // replaced under the same lock.
                    previousValue = currentState[property.Item2];
                    currentState[property.Item2] = currentValue;
                }
                finally
                {
                    Monitor.Exit(currentState);
                }
            }
            else
            {
                // A record seen for the first time is handed to RememberRecord; this change is
                // still logged, with an old value of "[unavailable]".
                RememberRecord(item);
            }

            // Example: a remembered int[]{1,2} and a new int[]{1,2} are different arrays, so
            // Equals is false, but SequenceEqual is true and nothing is logged.
            var antecedent = previousValue != UnavailableScalar;
            if (antecedent
                && (Equals(previousValue, currentValue)
                    || (previousValue is int[] previousIds && currentValue is int[] newIds
                        && previousIds.SequenceEqual(newIds))))
            {
                return;
            }

            var operation = Operation.Value;
            // The event is written only outside a detailed operation, never for the Settings
            // model, and never for properties whose names end in "Data".
            if (operation?.IsDetailed != true && modelName != "Settings"
                && !propertyName.EndsWith("Data", StringComparison.Ordinal))
            {
                var originalObject = Capture(item) as JObject;
                // When PhoneCredentialDecrypted becomes true, the fingerprint uses the item's
                // PersonId value instead of a Person display name.
                bool changedCredentialMetadata = propertyName == "PhoneCredentialDecrypted"
                    && currentValue is bool && (bool)currentValue;
                string personId = (changedCredentialMetadata
                        && properties.TryGetValue("PersonId", out var personIdProperty))
                    ? personIdProperty.Item1.ValueProvider.GetValue(item)?.ToString() : null;
                // In the diff, null becomes JSON null, enums are written by name, and a missing
                // earlier value is written as the text "[unavailable]".
                Write(LogEventKind.Diagnostic,
                    modelName,
                    new
                    {
                        identity = originalObject?["Id"] ?? originalObject?["id"],
                        current = originalObject,
                        timestamp = (item as IExpiringItem)?.Timestamp,
                        fingerprint = !string.IsNullOrEmpty(personId) ? personId : (item as Person)?.DisplayName,
                        personId = (item as PublisherReport)?.PersonID,
                        reportDate = (item as PublisherReport)?.Date,
                        recordSemanticEventKind = StringResolver.GetString(-280757518),
                        previousAvailable = antecedent,
                        diff = new JObject
                        {
                            [propertyName] = new JObject
                            {
                                ["old"] = antecedent
                                    ? (previousValue == null ? JValue.CreateNull()
                                        : previousValue.GetType().IsEnum ? new JValue(previousValue.ToString())
                                        : JToken.FromObject(previousValue))
                                    : new JValue("[unavailable]"),
                                ["new"] = currentValue == null ? JValue.CreateNull()
                                    : currentValue.GetType().IsEnum ? new JValue(currentValue.ToString())
                                    : JToken.FromObject(currentValue)
                            }
                        }
                    },
                    false);
            }
        }

        /// <summary>
        /// Reads the scalar property values of a record; other references are
        /// marked as unavailable.
        /// </summary>
        /// <param name="record">Mutable model about to be changed.</param>
        private static object[] ReadScalarValues(object @record)
        {
            // The array is indexed by each property's Item2 slot, so the values of two records of
            // the same type can be compared slot by slot.
            var current = GetScalarProperties(@record.GetType());
            var values = new object[current.Count];
            foreach (var property in current)
            {
                object currentValue = property.Value.Item1.ValueProvider.GetValue(@record);
                // The same conversion as for single changes is applied: the ID list becomes an
                // int[], and other non-string references become the unavailable sentinel.
                values[property.Value.Item2] = @record is FieldServiceMeeting
                    && property.Key == "AdditionalPublishersIDs"
                    && currentValue is IEnumerable<int> currentIds
                    ? currentIds.ToArray()
                    : currentValue != null && !currentValue.GetType().IsValueType && !(currentValue is string)
                        ? UnavailableScalar : currentValue;
            }
            return values;
        }

        /// <summary>
        /// Record differences between two versions of a collection item.
        /// </summary>
        /// <param name="previous">Backup of a collection item.</param>
        /// <param name="current">Presented collection item, or null after deletion.</param>
        internal static void RecordReplacement(object previous, object current)
        {
            // Any exception is passed to ReportFailure and never reaches the caller.
            try
            {
                if (!TryInitializeState())
                    return;
                RecordReplacementCore(previous, current);
            }
            catch (Exception exception)
            {
                ReportFailure(exception);
            }
        }

        /// <summary>
        /// Compares two versions of an item property by property and logs the differences; when a
        /// reconciling operation is active, the earlier version comes from that operation's Extras.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RecordReplacementCore(object previous, object current)
        {
            OperationContext reconciliation = null;
            // Walks from the current operation up through its parents to the nearest one that is
            // disposed and not failed, and uses it as the reconciliation context.
            for (var operation = Operation.Value; operation != null; operation = operation.Parent)
            {
                if (operation.Disposed && !operation.IsFailed)
                {
                    reconciliation = operation;
                    break;
                }
            }

            // A removal (current null) is logged only during a reconciliation; an empty pair or a
            // Device is never logged.
            if ((current == null && reconciliation == null)
                || (current == null && previous == null)
                || current is Device)
            {
                return;
            }
            Type modelType = (current ?? previous).GetType();
            string modelName = ModelNames.TryGetValue(modelType, out var knownModelName) ? knownModelName : modelType.Name;
            var properties = GetScalarProperties(modelType);

            // During a reconciliation the passed-in previous is replaced by the Extras entry keyed
            // "Model#Id", for example "Person#42"; without a matching entry, previous becomes null
            // and the item is logged as added.
            if (reconciliation != null && current != null)
            {
                if (reconciliation.Extras == null)
                {
                    Interlocked.Increment(ref _dropped);
                    return;
                }
                // Records without an "Id" or "id" property cannot be matched, so nothing is logged
                // for them.
                if (!properties.TryGetValue("Id", out var entityIdProperty)
                    && !properties.TryGetValue("id", out entityIdProperty))
                {
                    return;
                }
                reconciliation.Extras.TryGetValue(
                    modelName + "#" + entityIdProperty.Item1.ValueProvider.GetValue(current)?.ToString(),
                    out previous);
            }

            // Reference equality: the same instance on both sides leaves nothing to compare.
            if (previous == current)
                return;
            RememberRecord(current);
            object[] previousValues = previous != null ? ReadScalarValues(previous) : null;
            // For a removal every current slot stays null, so each field is compared against null.
            object[] currentValues = current != null ? ReadScalarValues(current)
                : new object[properties.Count];
            // previous may be of a different type than the model type, so its fields are looked up
            // by name in its own map; a name it lacks yields the unavailable sentinel.
            Dictionary<string, (JsonProperty, int)> previousProperties =
                previous != null ? GetScalarProperties(previous.GetType()) : null;
            var changes = new JObject();
            foreach (var property in properties)
            {
                // Fields ending in "Data" and PersonId never appear in a diff.
                if (property.Key.EndsWith("Data", StringComparison.Ordinal)
                    || property.Key == "PersonId")
                {
                    continue;
                }

                object currentValue = currentValues[property.Value.Item2];
                // Non-scalar current values were replaced by the sentinel and are skipped.
                if (currentValue == UnavailableScalar)
                    continue;
                // For an added item (previous null) every old value is null.
                object previousValue = previous == null ? null
                    : previousValues != null && previousProperties.TryGetValue(
                        property.Key, out var previousProperty)
                        ? previousValues[previousProperty.Item2] : UnavailableScalar;
                if (Equals(previousValue, currentValue)
                    || (previousValue is int[] previousIds && currentValue is int[] newIds
                        && previousIds.SequenceEqual(newIds)))
                {
                    continue;
                }

                changes[property.Key] = new JObject
                {
                    ["old"] = previousValue == UnavailableScalar ? new JValue("[unavailable]")
                        : previousValue == null ? JValue.CreateNull()
                        : previousValue.GetType().IsEnum ? new JValue(previousValue.ToString())
                        : JToken.FromObject(previousValue),
                    ["new"] = currentValue == null ? JValue.CreateNull()
                        : currentValue.GetType().IsEnum ? new JValue(currentValue.ToString())
                        : JToken.FromObject(currentValue)
                };
            }

            // Inside a detailed operation the diff is computed but not written.
            if (Operation.Value?.IsDetailed ?? false)
                return;

            var original = Capture(current ?? previous) as JObject;
            var originalIdentity = original?["Id"] ?? original?["id"];
            // When no field changed, the "Model#identity" key is added to RedactedKeys on the
            // current operation and each parent, up to and including the first disposed,
            // non-failed one.
            if (!changes.HasValues)
            {
                if (!Monitor.TryEnter(QueueLock))
                {
                    Interlocked.Increment(ref _dropped);
                    return;
                }
                try
                {
                    for (var operation = Operation.Value; operation != null; operation = operation.Parent)
                    {
                        operation.RedactedKeys.Add(modelName + "#" + originalIdentity);
                        if (operation.Disposed && !operation.IsFailed)
                            break;
                    }
                }
                finally
                {
                    Monitor.Exit(QueueLock);
                }
                return;
            }

            // The change counts as remote if any operation in the chain has pending writes or is
            // one of the two snapshot batches; because the loop keeps overwriting, the outermost
            // operation with an Id sets versionScope.
            var isRemote = false;
            var versionScope = modelName;
            for (var operation = Operation.Value; operation != null; operation = operation.Parent)
            {
                if ((operation.Details?["HasPendingWrites"]?.Value<bool>() ?? false)
                    || operation.BatchName == "Document snapshot" || operation.BatchName == "Changes snapshot")
                {
                    isRemote = true;
                }
                if (operation.Details?["Id"] != null)
                    versionScope = operation.Details["Id"].ToString();
            }
            var sourceConflictsWithPendingLocalWrite = false;
            // The lookup key is "scope#identity#timestamp"; if QueueLock is busy, the check is
            // skipped and no conflict is assumed.
            if (isRemote && current != null
                && Monitor.TryEnter(QueueLock))
            {
                try
                {
                    sourceConflictsWithPendingLocalWrite = RemoteRecordVersions.Contains(
                        versionScope + "#" + originalIdentity + "#"
                        + (current as IExpiringItem)?.Timestamp);
                }
                finally
                {
                    Monitor.Exit(QueueLock);
                }
            }

            // This is true for a removal or when the item's PhoneCredentialDecrypted flag is set;
            // the earlier version's snapshot then replaces the current one under "previous".
            bool revealsCredential = current == null
                || (properties.TryGetValue("PhoneCredentialDecrypted", out var credentialFlagProperty)
                    && currentValues[credentialFlagProperty.Item2] is bool credentialFlag && credentialFlag);
            // displayName falls back to the PersonId value only in the credential case, and the
            // event kind is derived from which side is null.
            Write(LogEventKind.Diagnostic,
                modelName,
                new
                {
                    identity = originalIdentity,
                    previous = revealsCredential && previous != null
                        ? Capture(previous) : original,
                    timestamp = (current as IExpiringItem)?.Timestamp,
                    fingerprint = sourceConflictsWithPendingLocalWrite ? SharedRecordFingerprint(current) : null,
                    displayName = (current as Person)?.DisplayName
                        ?? (revealsCredential && current != null
                            && properties.TryGetValue("PersonId", out var personIdProperty)
                            ? currentValues[personIdProperty.Item2]?.ToString() : null),
                    personId = ((current ?? previous) as PublisherReport)?.PersonID,
                    reportDate = ((current ?? previous) as PublisherReport)?.Date,
                    recordSemanticEventKind = current == null ? "RecordRemoved"
                        : previous == null ? "RecordAdded" : "RecordModified",
                    diff = changes
                },
                false);
        }

        /// <summary>
        /// Returns null when the logging state cannot be initialized or when an exception escapes,
        /// which is reported first.
        /// </summary>
        internal static JToken Capture(object value, int depth = 0)
        {
            try
            {
                if (!TryInitializeState())
                    return null;
                return CaptureCore(value, depth);
            }
            catch (Exception exception)
            {
                ReportFailure(exception);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JToken CaptureCore(object value, int depth = 0)
        {
            try
            {
                // Deeper requests return a fixed marker instead of a snapshot.
                if (depth > 8) return new JValue("[depth limit]");
                if (value == null) return JValue.CreateNull();
                // A collection is reduced to its count; an enumerable that is not an ICollection
                // gets a null count.
                if (value is IEnumerable && !(value is string))
                    return new JObject { ["CollectionCount"] = (value as ICollection)?.Count };

                Type type = value.GetType();
                if (type.IsEnum) return new JValue(value.ToString());
                // Primitive-like values are never written directly; they go through ProtectValue.
                if (value is string || type.IsPrimitive || value is decimal || value is DateTime
                    || value is Guid || value is TimeSpan)
                    return ProtectValue(JToken.FromObject(value));

                string modelName = ModelNames.TryGetValue(type, out var knownModelName) ? knownModelName : type.Name;
                var result = new JObject { ["Model"] = modelName };

                // Only identity and record metadata fields are captured.
                foreach (var field in GetScalarProperties(type))
                {
                    string name = field.Key;
                    if (!RecordMetadata.Contains(name) && !IdentityFields.Contains(name))
                        continue;
                    object fieldValue = field.Value.Item1.ValueProvider.GetValue(value);
                    // Reference-valued fields are skipped; every kept value passes through
                    // SanitizeRecordValue with its model and field name.
                    if (fieldValue == null || fieldValue.GetType().IsValueType || fieldValue is string)
                    {
                        result[name] = SanitizeRecordValue(modelName, name,
                            fieldValue == null ? JValue.CreateNull()
                            : fieldValue.GetType().IsEnum ? new JValue(fieldValue.ToString()) : JToken.FromObject(fieldValue));
                    }
                }
                // These type-specific fields are written after the loop, so they overwrite any
                // entries of the same name; only AddressType goes through sanitization.
                if (value is PublisherReport report)
                {
                    result["Date"] = report.Date;
                    result["PersonID"] = report.PersonID;
                }
                if (value is FieldServiceMeeting meeting)
                {
                    result["DateAndTime"] = meeting.DateAndTime;
                }
                if (value is TerritoryAddress address)
                {
                    result["AddressType"] = SanitizeRecordValue(modelName, "AddressType",
                        new JValue((long)address.AddressType));
                }
                if (value is TerritoryAddressApartment apartment)
                {
                    // For an apartment, AddressType is always set to the Apartment name; this
                    // branch runs after the TerritoryAddress one and overwrites it.
                    result["AddressType"] = TerritoryAddressTypes.Apartment.ToString();
                    result["Number"] = apartment.Number;
                }
                if (value is CLMAssignment assignment)
                {
                    result["Date"] = assignment.Date;
                    result["PartType"] = assignment.PartType.ToString();
                    result["School"] = assignment.School;
                    result["LanguageGroupID"] = assignment.LanguageGroupID;
                }
                return result;
            }
            catch (Exception exception)
            {
                ReportFailure(exception);
                // A failed snapshot still returns an object, with the exception type name as its
                // Model.
                return new JObject { ["Model"] = exception.GetType().Name };
            }
        }

        /// <summary>
        /// Returns true either for a listed model/field pair or when the field name plus label
        /// matches a sensitive word after camelCase is split, for example "AccessToken" becoming
        /// "Access Token" and matching "token".
        /// </summary>
        private static bool IsCredential(string model, string name, string label)
        {
            return model == "Device" && name == "CredentialKeyData"
                || model == "Authentication" && (name == "EncryptionKeyData" || name == "DecryptedEncryptionKeyData")
                || model == "Person" && (name == "PhoneData" || name == "DecryptedPhone")
                || model == "PhoneCredential" && name == "DecryptedPhone"
                || model == "Settings" && name == "GmailPassword"
                || Regex.IsMatch(Regex.Replace($"{name} {label}", "([a-z])([A-Z])", "$1 $2"),
                    @"password|secret|token|credential|encryption|encrypted with password|decrypted|private key", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Looks up a label in ModelFields first, then uses the contract's underlying property
        /// name, then the name itself; a caption ending in "Data" maps to the public property
        /// without that suffix, matched case-insensitively, such as "PhoneData" to "Phone" when
        /// that property exists.
        /// </summary>
        private static string FieldLabel(string model, string name, string underlyingName = null)
        {
            if (model != null && ModelFields.TryGetValue(model, out Dictionary<string, string> knownFields)
                && knownFields.TryGetValue(name, out string label))
            {
                return label;
            }

            Type modelType = model != null && ModelTypes.TryGetValue(model, out Type knownType) ? knownType : null;
            if (underlyingName == null && modelType != null
                && Contracts.ResolveContract(modelType) is JsonObjectContract contract)
            {
                underlyingName = contract.Properties
                    .FirstOrDefault(p => p.PropertyName == name)?.UnderlyingName;
            }
            string caption = underlyingName ?? name;
            if (caption.EndsWith("Data", StringComparison.Ordinal) && modelType != null
                && modelType.GetProperty(caption.Substring(0, caption.Length - 4),
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase) is PropertyInfo displayProperty)
            {
                return displayProperty.Name;
            }
            return caption;
        }

        private static JToken ProtectValue(JToken value)
        {
            // Null becomes "[empty]"; strings matching the pattern below are returned as an
            // unchanged copy.
            if (value == null || value.Type == JTokenType.Null) return new JValue("[empty]");
            string serialized = value.ToString(Formatting.None);
            if (value.Type == JTokenType.String && Regex.IsMatch(value.Value<string>(),
                @"^(\d{8}-[0-9A-F]{4}-[1-5][0-9A-F]{3}-[89AB][0-9A-F]{3}-[0-9A-F]{12})?edata-v2(-[A-Za-z0-9_-]{43})?$"))
            {
                return value.DeepClone();
            }
            // Empty strings and containers without values also become "[empty]".
            if (value.Type == JTokenType.String && value.Value<string>().Length == 0
                || value is JContainer container && !container.HasValues)
            {
                return new JValue("[empty]");
            }
            // Any other value is replaced by a description made of a resolved prefix, a "multiple"
            // or "single" wording chosen from the serialized text, and a fingerprint of that text.
            bool hasMultipleFields = serialized == "[]" || serialized == "{}" || serialized == "[null]";
            return new JValue(StringResolver.GetString(-281017958) +
                (hasMultipleFields ? "multiple fields" : "single field") +
                ", fingerprint " + Fingerprint(serialized) + "]");
        }
    }
}
