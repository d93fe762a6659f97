/*
 * Provides shared helpers that parse and format dates and date ranges, check and hash congregation
 * IDs, map event types to list positions, compute data expiry dates, build public speaker records
 * and log lines, and configure Json.NET. ConfigureJsonSerialization is the only part that keeps
 * state. It builds one contract resolver and one settings object and attaches deserialization
 * callbacks to the enum properties of a fixed list of model types. It then installs those settings
 * as JsonConvert.DefaultSettings, so it has to run before any JsonConvert call that relies on
 * them. FindWeekendCongregationEvent and CreatePublicSpeakerCongregation both read from a
 * CongregationDataViewModel, and the two expiry methods share the same year rule and fallback.
 */
#nullable enable

using Google.Cloud.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Handles all the methods that are used in multiple classes/controls.
    /// </summary>
    public static partial class HelperMethods
    {
        /// <summary>
        /// Converts a string date to a <see cref="DateTime"/> object, or return <see cref="DateTime.MinValue"/> if the string date is empty or null or invalid
        /// </summary>
        /// <param name="shortDate">The date as a string.</param>
        /// <returns>A DateTime object.</returns>
        internal static DateTime ParseDateWithPrimaryFormats(string shortDate)
        {
            // Tries the patterns in a fixed order and keeps the first one that parses. Each
            // attempt runs only while the result is still DateTime.MinValue. TryParseExact writes
            // MinValue to its out value when it fails, so a failed attempt leaves that sentinel in
            // place for the next check. With the invariant culture and DateTimeStyles.None, the
            // input must match a pattern exactly, with no surrounding spaces.
            DateTime shortDateTime = DateTime.MinValue;
            if (shortDateTime == DateTime.MinValue)
            {
                // English (United States) 
                DateTime.TryParseExact(shortDate, @"M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // Chinese (Simplified, PRC)
                DateTime.TryParseExact(shortDate, @"yyyy/M/d", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // Dutch (Belgium)
                DateTime.TryParseExact(shortDate, @"d/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // Dutch (Netherlands)
                DateTime.TryParseExact(shortDate, @"d-M-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // English (United Kingdom)
                DateTime.TryParseExact(shortDate, @"dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // French (France)
                DateTime.TryParseExact(shortDate, @"dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // French (Canada)
                DateTime.TryParseExact(shortDate, @"yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // French (Switzerland)
                DateTime.TryParseExact(shortDate, @"dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // Russian (Russia)
                DateTime.TryParseExact(shortDate, @"yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // Other
                DateTime.TryParseExact(shortDate, @"M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // Other
                DateTime.TryParseExact(shortDate, @"d.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // Other
                DateTime.TryParseExact(shortDate, @"d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            if (shortDateTime == DateTime.MinValue)
            {
                // Other
                DateTime.TryParseExact(shortDate, @"d.M.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out shortDateTime);
            }
            // A failed parse and an input that really is the first day of year 1 both give
            // DateTime.MinValue, so callers cannot tell them apart.
            return shortDateTime;
        }

        /// <summary>
        /// Converts a string date and time to a <see cref="DateTime"/>, or return <see cref="DateTime.MinValue"/> if the string date or time is empty or null or invalid
        /// </summary>
        /// <param name="shortDateTime">The date and time as a string.</param>
        /// <returns>A DateTime object.</returns>
        internal static DateTime ParseDateWithAlternateFormats(string shortDateTime)
        {
            // Uses the same first-match chain as ParseDateWithPrimaryFormats, but every pattern
            // requires a space and a 24-hour time with seconds. A date without a time, or a time
            // without seconds, therefore returns DateTime.MinValue.
            DateTime result = DateTime.MinValue;
            if (result == DateTime.MinValue)
            {
                // English (United States) 
                DateTime.TryParseExact(shortDateTime, @"M/d/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            if (result == DateTime.MinValue)
            {
                // Chinese (Simplified, PRC)
                DateTime.TryParseExact(shortDateTime, @"yyyy/M/d HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            if (result == DateTime.MinValue)
            {
                // Dutch (Belgium)
                DateTime.TryParseExact(shortDateTime, @"d/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            if (result == DateTime.MinValue)
            {
                // Dutch (Netherlands)
                DateTime.TryParseExact(shortDateTime, @"d-M-yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            if (result == DateTime.MinValue)
            {
                // English (United Kingdom)
                DateTime.TryParseExact(shortDateTime, @"dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            if (result == DateTime.MinValue)
            {
                // French (Canada)
                DateTime.TryParseExact(shortDateTime, @"yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            if (result == DateTime.MinValue)
            {
                // French (Switzerland)
                DateTime.TryParseExact(shortDateTime, @"dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            if (result == DateTime.MinValue)
            {
                // Other
                DateTime.TryParseExact(shortDateTime, @"M/d/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            if (result == DateTime.MinValue)
            {
                // Other
                DateTime.TryParseExact(shortDateTime, @"d.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            if (result == DateTime.MinValue)
            {
                // Other
                DateTime.TryParseExact(shortDateTime, @"d/M/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            if (result == DateTime.MinValue)
            {
                // Other
                DateTime.TryParseExact(shortDateTime, @"d.M.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            return result;
        }

        /// <summary>
        /// Retrieves a formatted date range string based on the specified parameters.
        /// </summary>
        /// <param name="firstDate">The first date of the range.</param>
        /// <param name="lastDate">The last date of the range.</param>
        /// <param name="dateRangeFormat">The format used for the date range.</param>
        /// <param name="cultureInfo">The culture information used for formatting.</param>
        /// <param name="shortMonth">Indicates whether short month names should be used.</param>
        /// <param name="withYear">Indicates whether the year should be included in the date range.</param>
        public static string GetDateRangeString(DateTime firstDate, DateTime lastDate, string dateRangeFormat, CultureInfo cultureInfo, bool shortMonth = false, bool withYear = false)
        {
            // Branches on the format string: the standard "M" month-day pattern, the literal
            // "dd.MM", and every other value. In each branch, shortMonth swaps the format for a
            // numeric one, and withYear appends a space and the last date as "yyyy-MM".
            if (dateRangeFormat == @"M")
            {
                if (shortMonth)
                {
                    dateRangeFormat = "MM-dd";
                }

                // Only the month numbers are compared, so two dates in the same month of different
                // years also take this shorter form. With the invariant culture, whose "M" pattern
                // is "MMMM dd", the 3rd and 17th of March give "March 03 - 17".
                if (firstDate.Month == lastDate.Month)
                {
                    return firstDate.ToString(dateRangeFormat, cultureInfo) + " - " + lastDate.ToString("dd") + (withYear ? " " + lastDate.ToString("yyyy-MM") : string.Empty);
                }
                else
                {
                    return firstDate.ToString(dateRangeFormat, cultureInfo) + " - " + lastDate.ToString(dateRangeFormat, cultureInfo) + (withYear ? " " + lastDate.ToString("yyyy-MM") : string.Empty);
                }
            }
            else if (dateRangeFormat == @"dd.MM")
            {
                if (shortMonth)
                {
                    dateRangeFormat = "dd.MM";
                }

                if (firstDate.Month == lastDate.Month)
                {
                    // The first date shows only its day and a dot. For the 3rd and 17th of the
                    // same month the result is "03. - 17.03".
                    return firstDate.ToString("dd.") + " - " + lastDate.ToString(dateRangeFormat, cultureInfo) + (withYear ? " " + lastDate.ToString("yyyy-MM") : string.Empty);
                }
                else
                {
                    return firstDate.ToString(dateRangeFormat, cultureInfo) + " - " + lastDate.ToString(dateRangeFormat, cultureInfo) + (withYear ? " " + lastDate.ToString("yyyy-MM") : string.Empty);
                }
            }
            else
            {
                if (shortMonth)
                {
                    // In a custom format, "/" is replaced by the culture's date separator. For the
                    // 3rd and 17th of one month this gives "03 - 17/03" under a culture that uses
                    // "/" and "03 - 17.03" under one that uses ".".
                    dateRangeFormat = "dd/MM";
                }

                if (firstDate.Month == lastDate.Month)
                {
                    // Any other format string ends up here, and again the first date shows only
                    // its day when both dates share a month number.
                    return firstDate.ToString("dd") + " - " + lastDate.ToString(dateRangeFormat, cultureInfo) + (withYear ? " " + lastDate.ToString("yyyy-MM") : string.Empty);
                }
                else
                {
                    return firstDate.ToString(dateRangeFormat, cultureInfo) + " - " + lastDate.ToString(dateRangeFormat, cultureInfo) + (withYear ? " " + lastDate.ToString("yyyy-MM") : string.Empty);
                }
            }
        }

        /// <summary>
        /// Returns a formatted string representing a range of months.
        /// </summary>
        /// <param name="firstMonth">The first month in the range.</param>
        /// <param name="lastMonth">The last month in the range.</param>
        /// <param name="cultureInfo">The culture information used for formatting the month names.</param>
        public static string GetMonthRangeString(SelectableItem2 firstMonth, SelectableItem2 lastMonth, CultureInfo cultureInfo)
        {
            // If either month is missing, the result is an empty string rather than a partial
            // range.
            if (firstMonth == null || lastMonth == null)
            {
                return string.Empty;
            }

            // The casts force a reference comparison, so two distinct items that hold the same
            // month still take the range branch and print that month twice.
            if ((object)firstMonth != (object)lastMonth)
            {
                if (firstMonth.Date.Year == lastMonth.Date.Year)
                {
                    // Within one year, the first month uses the culture's "Y" year-month pattern
                    // and the last uses "yyyy MMM". Across years both use "yyyy MMM". The
                    // separator is an en dash, unlike the hyphen in GetDateRangeString.
                    return firstMonth.Date.ToString("Y", cultureInfo) + " – " + lastMonth.Date.ToString("yyyy MMM", cultureInfo);
                }
                else
                {
                    return firstMonth.Date.ToString("yyyy MMM", cultureInfo) + " – " + lastMonth.Date.ToString("yyyy MMM", cultureInfo);
                }
            }
            else
            {
                return firstMonth.Date.ToString("yyyy MMM", cultureInfo);
            }
        }

        /// <summary>
        /// Determines whether the provided congregation ID is not empty and matches the congregation ID pattern,
        /// or the form CreateCongregationIdAsync gives the program's own IDs.
        /// </summary>
        /// <param name="id">The congregation ID to check.</param>
        internal static bool IsValidCongregationId(string? id)
        {
            // The blank check comes first, so Regex.IsMatch, which throws on null, is never handed
            // null. The ID is accepted when either pattern matches.
            return !string.IsNullOrWhiteSpace(id) && (ProgramConstants.CONGREGATION_ID_REGEX.IsMatch(id) || CreatedCongregationIdRegex.IsMatch(id));
        }

        // Three groups of 100-999 (the first may be the extended prefix and one digit), joined by the separator CreateCongregationIdAsync uses.
        private static readonly System.Text.RegularExpressions.Regex CreatedCongregationIdRegex = new("^(" + System.Text.RegularExpressions.Regex.Escape(StringResolver.GetString(-280816594)) + "[1-9]|[1-9][0-9]{2})(" + System.Text.RegularExpressions.Regex.Escape(StringResolver.GetString(-280913405)) + "[1-9][0-9]{2}){2}$");

        /// <summary>
        /// Hashes a congregation ID and inserts a separator after the third character.
        /// </summary>
        internal static string FormatEncryptedCode(string? congregationId)
        {
            // A null or blank ID returns an empty string without hashing.
            if (string.IsNullOrWhiteSpace(congregationId))
            {
                return string.Empty;
            }

            var hashedCongregationId = EncryptionHelper.Md5Hex(congregationId);
            // Insert throws ArgumentOutOfRangeException if the hash text is shorter than three
            // characters. Otherwise the result is the hash with one "-" after its third character,
            // so it is one character longer.
            return hashedCongregationId.Insert(3, "-");
        }

        /// <summary>
        /// Configures the default Newtonsoft.Json settings so that undefined enum values
        /// in the data models are handled during deserialization.
        /// </summary>
        internal static void ConfigureJsonSerialization()
        {
            // One resolver instance serves both the contract lookups below and the settings built
            // at the end. DefaultContractResolver keeps the contracts it resolves, so callbacks
            // added to them here are the ones the deserializer later meets through the same
            // resolver.
            var cachedResolver = new DefaultContractResolver();
            // Holds, for each object being deserialized, the undefined enum values recorded before
            // its members are set. ConditionalWeakTable matches keys by object identity and does
            // not keep them alive, so an entry goes away once its object is collected.
            var propertyValues = new ConditionalWeakTable<object, Dictionary<JsonProperty, object?>>();

            // Only these model types get the enum callbacks. A type not listed here is
            // deserialized without them, even when it has enum properties.
            var serializableTypes = new[]
            {
                typeof(AppDataToReceive),
                typeof(AppDataToSend),
                typeof(Assignment),
                typeof(AssignToTypeItem),
                typeof(Circuit),
                typeof(CLMAssignment),
                typeof(Congregation),
                typeof(CongregationEvent),
                typeof(CongregationTerritory),
                typeof(COVisitActivity),
                typeof(DisplayAwayPublicTalkSchedule),
                typeof(DisplayWeekendSchedule),
                typeof(DutiesHistory),
                typeof(Duty),
                typeof(Email),
                typeof(EmailReport),
                typeof(LifeAndMinistryMeetingSchedule),
                typeof(MidweekMeetingData),
                typeof(PaperSize),
                typeof(Person),
                typeof(PublicSpeakerCongregation),
                typeof(PublicSpeakerRequest),
                typeof(PublicSpeakerRequestApproval),
                typeof(Schedule),
                typeof(SelectCLMPersonItem),
                typeof(SelectPublicTalkPersonItem),
                typeof(SelectUserAssignment),
                typeof(ServerLog),
                typeof(Settings),
                typeof(SharedData),
                typeof(TaskAutomatic),
                typeof(Territory),
                typeof(TerritoryAssignment),
                typeof(UserAccess)
            };

            var configuredEnumProperties = new HashSet<Type>();
            foreach (var type in serializableTypes)
            {
                // Types that do not resolve to an object contract, such as ones Json.NET treats as
                // collections or dictionaries, are skipped.
                if (cachedResolver.ResolveContract(type) is not JsonObjectContract jsonObjectContract)
                {
                    continue;
                }

                // Collects the properties typed as an enum or a nullable enum. Both callbacks
                // below capture this list.
                var legacyEnumProperties = jsonObjectContract.Properties
                    .Where(property => property.PropertyType != null
                        && (Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType).IsEnum)
                    .ToList();

                if (legacyEnumProperties.Count > 0)
                {
                    // OnDeserializing runs after the object is constructed but before its JSON
                    // members are set, and OnDeserialized runs after they are set. Together they
                    // record any undefined enum values present at the first point and write them
                    // back at the second.
                    jsonObjectContract.OnDeserializingCallbacks.Add((obj, _) => CacheLegacyUnderlyingValues(obj, legacyEnumProperties));
                    jsonObjectContract.OnDeserializedCallbacks.Add((obj, _) => RestoreCachedLegacyValues(obj, legacyEnumProperties));
                }

                // Only properties declared exactly as List<T> are inspected. Arrays, other
                // collection classes and interface-typed properties are not.
                var nestedEnumProperties = jsonObjectContract.Properties
                    .Where(property => property.PropertyType != null
                        && property.PropertyType.IsGenericType
                        && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>));

                foreach (var enumProperty in nestedEnumProperties)
                {
                    // The element type, unwrapped if it is nullable, decides whether the list gets
                    // filtering. For example, List<int> is skipped because int is not an enum.
                    var enumType = Nullable.GetUnderlyingType(enumProperty.PropertyType!.GetGenericArguments()[0])
                        ?? enumProperty.PropertyType!.GetGenericArguments()[0];
                    if (!enumType.IsEnum)
                    {
                        continue;
                    }

                    // Keyed by the list type, so a List of one enum that appears in several models
                    // gets a single filter callback rather than one per property.
                    if (!configuredEnumProperties.Add(enumProperty.PropertyType!))
                    {
                        continue;
                    }

                    // The callback sits on the list type's own contract, so it runs after any list
                    // of that enum type is filled through this resolver, wherever the list
                    // appears.
                    cachedResolver.ResolveContract(enumProperty.PropertyType!).OnDeserializedCallbacks.Add((obj, _) => RemoveUndefinedEnumValues(enumType, obj));
                }
            }

            var cachedSettings = new JsonSerializerSettings
            {
                ContractResolver = cachedResolver
            };

            // Every error is marked handled, so Json.NET skips the member that failed and carries
            // on instead of the JsonConvert call throwing.
            cachedSettings.Error += (_, errorArgs) => errorArgs.ErrorContext.Handled = true;

            // back up the value before
            void cacheLegacyUnderlyingValue(object value, JsonProperty property)
            {
                // Properties whose type Json.NET did not determine are ignored.
                if (property.PropertyType == null)
                {
                    return;
                }

                var enumType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (!enumType.IsEnum)
                {
                    return;
                }

                // Reads the property's current value through Json.NET's value provider. A null
                // nullable enum has nothing to record.
                var rawValue = property.ValueProvider!.GetValue(value);
                if (rawValue == null)
                {
                    return;
                }

                // Only undefined values are recorded. For an enum with members 0 and 1, a property
                // holding 7 has 7 stored for this object under that property, while a defined
                // value is left for deserialization to overwrite.
                if (!Enum.IsDefined(enumType, rawValue))
                {
                    // GetOrCreateValue adds an empty dictionary the first time an object needs
                    // one, so objects with only defined values never get an entry.
                    var valueMap = propertyValues.GetOrCreateValue(value);
                    valueMap[property] = rawValue;
                }
            }

            void CacheLegacyUnderlyingValues(object value, IEnumerable<JsonProperty> properties)
            {
                foreach (var property in properties)
                {
                    cacheLegacyUnderlyingValue(value, property);
                }
            }

            // restore the value afterwards
            void restoreCachedLegacyValue(object value, List<JsonProperty> properties)
            {
                // Objects with nothing recorded are left exactly as deserialized.
                if (!propertyValues.TryGetValue(value, out var valueMap))
                {
                    return;
                }

                foreach (var property in properties)
                {
                    // Writes each recorded value back over whatever the JSON set for that
                    // property. Properties without a recorded value are not touched.
                    if (valueMap.TryGetValue(property, out object? cachedValue)
                        && cachedValue is not null)
                    {
                        property.ValueProvider!.SetValue(value, cachedValue);
                    }
                }
            }

            // Each call restores every recorded property of the object, so repeating it once per
            // property gives the same result as a single call.
            void RestoreCachedLegacyValues(object value, List<JsonProperty> properties)
            {
                foreach (var property in properties)
                {
                    restoreCachedLegacyValue(value, properties);
                }
            }

            void RemoveUndefinedEnumValues(Type enumType, object value)
            {
                // Anything that is not an IList is left alone.
                if (value is not IList list)
                {
                    return;
                }

                // Walks from the end so that RemoveAt never shifts entries that are still to be
                // checked. With members 0 and 1, the list [1, 5, 0, 9] becomes [1, 0]. Null
                // entries in a list of nullable enums are kept.
                for (var i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i] != null && !Enum.IsDefined(enumType, list[i]))
                    {
                        list.RemoveAt(i);
                    }
                }
            }

            // Every later JsonConvert call that passes no settings of its own gets this same
            // object, so the callbacks and the error handler apply program-wide from here on.
            // Calls made before this method runs do not get them.
            JsonConvert.DefaultSettings = () =>
            {
                return cachedSettings;
            };
        }

        /// <summary>
        /// Ensures that the specified enum value is defined. If the value is not defined, returns the provided default value.
        /// </summary>
        /// <typeparam name="TEnum">The enum type.</typeparam>
        /// <param name="value">The enum value to check.</param>
        /// <param name="defaultValue">The default value to return if the enum value is not defined.</param>
        internal static TEnum GetDefinedEnumOrDefault<TEnum>(TEnum value, TEnum defaultValue) where TEnum : struct, Enum
        {
            // Enum.IsDefined looks for a named member, so for a flags enum a combination of named
            // flags counts as undefined and is replaced by defaultValue.
            return Enum.IsDefined(typeof(TEnum), value)
                ? value
                : defaultValue;
        }

        /// <summary>
        /// If no member has the given value, resets it through resetter and returns a message
        /// describing the change. A defined value returns an empty string and resetter is not
        /// called. TEnum is only constrained to struct, so a non-enum type makes Enum.IsDefined
        /// throw ArgumentException.
        /// </summary>
        internal static string BuildUndefinedEnumMessage<TEnum>(string name, TEnum value, Action<TEnum> resetter) where TEnum : struct
        {
            if (Enum.IsDefined(typeof(TEnum), value))
            {
                return string.Empty;
            }

            // Convert.ToInt32 throws OverflowException for an enum whose underlying value does not
            // fit in an int.
            var underlyingValue = Convert.ToInt32(value);
            // Enum.GetValues sorts values by unsigned magnitude, so the replacement is the
            // smallest value, not necessarily the first declared member. An enum with no members
            // throws here.
            var defaultValue = (TEnum)Enum.GetValues(typeof(TEnum)).GetValue(0)!;
            resetter(defaultValue);
            // Example: with name "Theme", value 9 and members Light = 0 and Dark = 1, resetter
            // receives Light. The text is a line break, then "Theme: 9 not defined; set Theme to
            // Light", then another line break.
            return $"{Environment.NewLine}{name}: {underlyingValue} not defined; set {name} to {defaultValue}{Environment.NewLine}";
        }

        /// <summary>
        /// Does the same check for callers that hold the enum as an int plus its Type.
        /// Enum.IsDefined needs the value's type to match the enum's underlying type, so an enum
        /// not based on int throws ArgumentException.
        /// </summary>
        internal static string BuildUndefinedEnumMessageFromType(string name, Type enumType, int value, Action<int> resetter)
        {
            if (Enum.IsDefined(enumType, value))
            {
                return string.Empty;
            }

            // The replacement is passed to resetter and printed as a number. For example, with
            // members starting at 0, a value of 12 gives "Status: 12 not defined; set Status to
            // 0".
            var defaultValue = Convert.ToInt32(Enum.GetValues(enumType).GetValue(0));
            resetter(defaultValue);
            return $"{Environment.NewLine}{name}: {value} not defined; set {name} to {defaultValue}{Environment.NewLine}";
        }

        /// <summary>
        /// Positions 0 to 6 map to event types in a fixed order. Any other number, including a
        /// negative one, gives EventTypes.Other.
        /// </summary>
        public static EventTypes IndexToEventType(int index)
        {
            return index switch
            {
                0 => EventTypes.Assembly,
                1 => EventTypes.Convention,
                2 => EventTypes.CircuitOverseer,
                3 => EventTypes.Memorial,
                4 => EventTypes.MeetingDayChange,
                5 => EventTypes.NoMeeting,
                6 => EventTypes.ServiceOverseerVisit,
                _ => EventTypes.Other
            };
        }

        /// <summary>
        /// Reverses IndexToEventType. Positions 0 to 6 survive a round trip unchanged, and Other or
        /// any unlisted member maps to 7, which IndexToEventType turns back into Other.
        /// </summary>
        public static int EventTypeToIndex(EventTypes eventType)
        {
            return eventType switch
            {
                EventTypes.CircuitOverseer => 2,
                EventTypes.Assembly => 0,
                EventTypes.Convention => 1,
                EventTypes.Memorial => 3,
                EventTypes.MeetingDayChange => 4,
                EventTypes.NoMeeting => 5,
                EventTypes.ServiceOverseerVisit => 6,
                _ => 7
            };
        }

        /// <summary>
        /// Forwards to FindWeekendCongregationEvent. When the caller gives no language group,
        /// languageGroupID defaults to -2 here.
        /// </summary>
        internal static CongregationEvent? GetCongregationEventThisWeekend(CongregationDataViewModel hData, DateTime weekendDate, int languageGroupID = -2, PublicSpeakerCongregation? publicSpeaker = null) => FindWeekendCongregationEvent(hData, weekendDate, languageGroupID, publicSpeaker);

        /// <summary>
        /// Returns a single special event for a weekend entry. The events of the resolved
        /// <paramref name="publicSpeaker"/> are used when provided, otherwise the current congregation events.
        /// An event on the resolved weekend meeting date is preferred; otherwise the first event near the weekend date is returned.
        /// </summary>
        /// <param name="hData">Helper data container.</param>
        /// <param name="weekendDate">The weekend date.</param>
        /// <param name="languageGroupID">The language group whose weekend meeting is meant.</param>
        /// <param name="publicSpeaker">
        /// The resolved public speaker for that weekend, including remote away-speaker data when found.
        /// </param>
        internal static CongregationEvent? FindWeekendCongregationEvent(CongregationDataViewModel hData, DateTime weekendDate, int languageGroupID, PublicSpeakerCongregation? publicSpeaker)
        {
            // When a speaker is given and has an event list, that list replaces the local
            // congregation's. A speaker whose Events is null falls back to the local list.
            var events = publicSpeaker?.Events
                ?? hData.CongregationEventsList;

            DateTime weekendMeetingDateTime = SaturdayDateToCongregationWeekendMeetingDateTime(
                date: weekendDate,
                _nwsDataObject: hData,
                languageGroup: null,
                publicSpeakerCongregation: publicSpeaker,
                languageGroupID: languageGroupID,
                adjustForEvents: false);

            // Only calendar dates are compared, so the meeting's time of day does not matter.
            // Events with no StartDate never match.
            var eventOnResolvedSpeakerWeekendDateOrLocalWeekendDate = events
                .FirstOrDefault(x => x.StartDate?.Date == weekendMeetingDateTime.Date);
            if (eventOnResolvedSpeakerWeekendDateOrLocalWeekendDate is not null)
            {
                return eventOnResolvedSpeakerWeekendDateOrLocalWeekendDate;
            }

            // Falls back to the first event in list order that starts from six days before to six
            // days after weekendDate, inclusive, which is not necessarily the nearest one. For a
            // Saturday weekendDate, events from the previous Sunday through the following Friday
            // qualify.
            return events
                .FirstOrDefault(x => x.StartDate?.Date >= weekendDate.AddDays(-6) && x.StartDate?.Date <= weekendDate.AddDays(6));
        }

        public static DateTime GetFieldServiceReportExpiryDate(DateTime dateTime)
        {
            DateTime defaultDateTime;
            // Dates from September onward get one extra year. A date in October of year Y expires
            // on January 1 of Y+3, while one in August of Y expires on January 1 of Y+2.
            if (dateTime.Month >= 9)
            {
                defaultDateTime = new DateTime(dateTime.Year + 3, 1, 1);
            }
            else
            {
                defaultDateTime = new DateTime(dateTime.Year + 2, 1, 1);
            }

            // If HasValidExpiryDate rejects the computed date, the expiry becomes today plus
            // DATA_EXPIRY_DAYS_DELETED_DATA days.
            if (!HasValidExpiryDate(defaultDateTime))
            {
                defaultDateTime = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }

            return defaultDateTime;
        }

        public static DateTime GetTerritoryAssignmentExpiryDate(DateTime dateTime)
        {
            DateTime defaultDateTime;
            // Dates from two or more calendar years ago get January 1 of the current year. In year
            // N, a date in N-2 gives January 1 of N, while a date in September of N-1 gives
            // January 1 of N+2.
            if (dateTime.Year <= (DateTime.Now.Year - 2))
            {
                defaultDateTime = new DateTime(DateTime.Now.Year, 1, 1);
            }
            else if (dateTime.Month >= 9)
            {
                defaultDateTime = new DateTime(dateTime.Year + 3, 1, 1);
            }
            else
            {
                defaultDateTime = new DateTime(dateTime.Year + 2, 1, 1);
            }

            // Uses the same fallback as the field service report expiry.
            if (!HasValidExpiryDate(defaultDateTime))
            {
                defaultDateTime = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }

            return defaultDateTime;
        }

        /// <summary>
        /// Forwards to CreatePublicSpeakerCongregation, so each call builds a new object.
        /// </summary>
        internal static PublicSpeakerCongregation GetMyPublicSpeakerCongregation(CongregationDataViewModel nwsDataObject) => CreatePublicSpeakerCongregation(nwsDataObject);

        internal static PublicSpeakerCongregation CreatePublicSpeakerCongregation(CongregationDataViewModel nwsDataObject)
        {
            // Without a valid congregation ID, an empty record is returned and no persons, circuit
            // or events are read.
            if (!IsValidCongregationId(nwsDataObject.Congregation.ID))
            {
                return new PublicSpeakerCongregation();
            }

            // The coordinator of the body of elders and the public talk coordinator are the persons
            // the congregation names. If no match is found, the contact fields become empty strings.
            var coordinator = nwsDataObject.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(nwsDataObject.Congregation.COBEPersonID));
            var arranger = nwsDataObject.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(nwsDataObject.Congregation.PublicTalkCoordinatorPersonID));
            // If no circuit has the schedule's circuit ID, CircuitName below becomes an empty
            // string.
            var circuit = nwsDataObject.CircuitsList.FirstOrDefault(x => x.ID == nwsDataObject.CongregationSchedule.CircuitID);

            // A blank circuit ID is stored as "ZERO" and a blank name as "Unknown". Events keeps
            // only events starting today or later, in a new list. Events with no StartDate are
            // dropped because the lifted comparison with null is false.
            var localCongregation = new PublicSpeakerCongregation
            {
                ID = nwsDataObject.Congregation.ID,
                CircuitID = !string.IsNullOrWhiteSpace(nwsDataObject.CongregationSchedule.CircuitID)
                    ? nwsDataObject.CongregationSchedule.CircuitID
                    : "ZERO",
                CircuitName = circuit?.Name ?? string.Empty,
                Name = !string.IsNullOrWhiteSpace(nwsDataObject.Congregation.Name)
                    ? nwsDataObject.Congregation.Name
                    : "Unknown",
                WeekendMeetingDay = nwsDataObject.Congregation.WeekendMeetingDay,
                WeekendMeetingTime = nwsDataObject.Congregation.WeekendMeetingTime,
                WeekendMeetingDayNextYear = nwsDataObject.Congregation.WeekendMeetingDayNextYear,
                WeekendMeetingTimeNextYear = nwsDataObject.Congregation.WeekendMeetingTimeNextYear,
                KingdomHallAddress = nwsDataObject.Congregation.KingdomHallAddress,
                COBEFirstName = coordinator?.FirstName ?? string.Empty,
                COBELastName = coordinator?.LastName ?? string.Empty,
                COBEEmail = coordinator?.Email ?? string.Empty,
                COBEEmail2 = coordinator?.Email2 ?? string.Empty,
                COBEPhone = coordinator?.PhoneMobile ?? string.Empty,
                PTCFirstName = arranger?.FirstName ?? string.Empty,
                PTCLastName = arranger?.LastName ?? string.Empty,
                PTCEmail = arranger?.Email ?? string.Empty,
                PTCEmail2 = arranger?.Email2 ?? string.Empty,
                PTCPhone = arranger?.PhoneMobile ?? string.Empty,
                Notes = nwsDataObject.CongregationSchedule.PublicTalkNotes,
                Shared = nwsDataObject.CongregationSchedule.PublicSpeakerSharingEnabled,
                Events = nwsDataObject.CongregationEventsList.Where(x => x.StartDate?.Date >= DateTime.Today).ToList(),
                MaximumAwaySpeakersPerWeek = nwsDataObject.Settings.MaximumAwaySpeakersPerWeek
            };

            // When the congregation-wide public talks address is enabled and not blank, it
            // replaces the coordinator's email in PTCEmail. PTCEmail2 still comes from the
            // coordinator's record.
            if (nwsDataObject.CongregationSchedule.UseCongregationPublicTalksEmail
                && !string.IsNullOrWhiteSpace(nwsDataObject.CongregationSchedule.CongregationPublicTalksEmail))
            {
                localCongregation.PTCEmail = nwsDataObject.CongregationSchedule.CongregationPublicTalksEmail;
            }

            return localCongregation;
        }

        /// <summary>
        /// Splits a dash-separated code and returns its type, sibling code, default number and name.
        /// The first part is the type; the first numeric part after it is the default number,
        /// the parts before that number form the sibling code and the parts after it form the name.
        /// Without a numeric part, all parts after the type form the sibling code.
        /// </summary>
        internal static (string TalkType, string SiblingCode, int? DefaultTalkNumber, string TalkName) SplitCodeIntoParts(string rawCode)
        {
            // Blank input returns empty strings and no number.
            if (string.IsNullOrWhiteSpace(rawCode))
            {
                return (string.Empty, string.Empty, null, string.Empty);
            }

            // Pieces are trimmed and empty ones dropped, so " s - -34 " becomes just "s" and "34".
            var parts = rawCode
                .Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Trim())
                .Where(part => !string.IsNullOrWhiteSpace(part))
                .ToArray();

            // This is reached when the input holds only dashes and spaces.
            if (parts.Length == 0)
            {
                return (string.Empty, string.Empty, null, string.Empty);
            }

            // The type is upper-cased with the invariant culture, as is every text part returned.
            var talkType = parts[0].ToUpperInvariant();
            var remainingParts = parts.Skip(1).ToArray();

            if (remainingParts.Length == 0)
            {
                return (talkType, string.Empty, null, string.Empty);
            }

            // The number is the first remaining part that int.TryParse accepts. Since dashes are
            // separators, no part can be negative, and a number too large for int is treated as
            // text.
            var defaultTalkNumberIndex = -1;
            for (var i = 0; i < remainingParts.Length; i++)
            {
                if (int.TryParse(remainingParts[i], out _))
                {
                    defaultTalkNumberIndex = i;
                    break;
                }
            }

            // Without a numeric part, "co-abc-def" gives ("CO", "ABC-DEF", null, "").
            if (defaultTalkNumberIndex < 0)
            {
                return (
                    talkType,
                    string.Join("-", remainingParts).ToUpperInvariant(),
                    null,
                    string.Empty);
            }

            int.TryParse(remainingParts[defaultTalkNumberIndex], out var defaultTalkNumber);

            // Example: "s-abc-34-hope-x" gives type "S", sibling code "ABC", number 34 and name
            // "HOPE-X". For "s-34", both the sibling code and the name are empty.
            var siblingCode = string.Join("-", remainingParts.Take(defaultTalkNumberIndex)).ToUpperInvariant();
            var talkName = string.Join("-", remainingParts.Skip(defaultTalkNumberIndex + 1)).ToUpperInvariant();

            return (talkType, siblingCode, defaultTalkNumber, talkName);
        }

        /// <summary>
        /// Forwards to FormatRequestLogEntry. additionalMessage defaults to an empty string.
        /// </summary>
        internal static string CreatePublicSpeakerRequestLog(CongregationDataViewModel nwsDataObject, PublicSpeakerRequest publicSpeakerRequest, string additionalMessage = "") => FormatRequestLogEntry(nwsDataObject, publicSpeakerRequest, additionalMessage);

        /// <summary>
        /// Builds a timestamped outgoing public-speaker status line for the current congregation.
        /// </summary>
        /// <param name="nwsDataObject">The current local congregation data object.</param>
        /// <param name="publicSpeakerRequest">The public speaker request whose status is being formatted.</param>
        /// <param name="additionalMessage">Additional message text appended after the current status.</param>
        internal static string FormatRequestLogEntry(CongregationDataViewModel nwsDataObject, PublicSpeakerRequest publicSpeakerRequest, string additionalMessage)
        {
            // The timestamp uses the congregation's own date and time formats. RequestStatus is
            // used as a position in PublicSpeakerRequestStatuses, and a position outside that list
            // falls back to the NotRequested text, then to an empty string. The status is
            // upper-cased with the current culture, and additionalMessage follows it unchanged
            // before the line break.
            return $"{DateTime.Now.ToString(nwsDataObject.Settings.ShortDateFormat)} {DateTime.Now.ToString(nwsDataObject.Settings.TimeFormat)} {nwsDataObject.Congregation.Name}: {(nwsDataObject.CongregationLanguageUI.PublicSpeakerRequestStatuses.ElementAtOrDefault((int)publicSpeakerRequest.RequestStatus) ?? nwsDataObject.CongregationLanguageUI.NotRequested ?? string.Empty).ToUpper()}{additionalMessage}{Environment.NewLine}";
        }
    }
}
