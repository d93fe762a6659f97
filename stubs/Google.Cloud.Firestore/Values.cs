// Stand-in for Google.Cloud.Firestore (not served here): turns callers' values into the stored form and back, compares stored values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Google.Cloud.Firestore
{
    using Type = System.Type;

    /// <summary>
    /// Stored values are null, bool, long, double, string, byte[], Timestamp,
    /// List&lt;object&gt; and Dictionary&lt;string, object&gt;. Stored maps and lists are never changed
    /// after a write; readers get copies.
    /// </summary>
    internal static class Values
    {
        public static object Serialize(object value)
        {
            switch (value)
            {
                case null: return null;
                case string _: case bool _: case FieldValue _: case Timestamp _: return value;
                case DateTime d: return Timestamp.FromDateTime(d);
                case Google.Protobuf.WellKnownTypes.Timestamp p: return Timestamp.FromProto(p);
                case byte[] bytes: return bytes.ToArray();
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case float _: case double _: case decimal _: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _: case ulong _:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case IEnumerable<KeyValuePair<string, object>> pairs:
                    return pairs.ToDictionary(pair => pair.Key, pair => Serialize(pair.Value));
                case IDictionary dictionary:
                    var map = new Dictionary<string, object>();
                    foreach (DictionaryEntry entry in dictionary) map[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Serialize(entry.Value);
                    return map;
                case IEnumerable sequence:
                    return sequence.Cast<object>().Select(Serialize).ToList();
            }
            var result = new Dictionary<string, object>();
            foreach (var (property, name) in MappedProperties(value.GetType()))
                if (property.CanRead && property.GetIndexParameters().Length == 0) result[name] = Serialize(property.GetValue(value));
            return result;
        }

        /// <summary>[FirestoreData] classes map their [FirestoreProperty] properties; other classes (anonymous types) all public ones.</summary>
        private static IEnumerable<(PropertyInfo, string)> MappedProperties(Type type)
        {
            bool attributed = type.IsDefined(typeof(FirestoreDataAttribute), false);
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | (attributed ? BindingFlags.NonPublic : 0)))
            {
                var attribute = property.GetCustomAttribute<FirestorePropertyAttribute>();
                if (attributed && attribute == null) continue;
                yield return (property, attribute?.Name ?? property.Name);
            }
        }

        public static T Deserialize<T>(object value) => (T)Deserialize(value, typeof(T));

        public static object Deserialize(object value, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            type = underlying ?? type;
            if (type == typeof(object))
            {
                if (value is List<object> || value is Dictionary<string, object>) type = value.GetType();
                else return value is byte[] b ? b.ToArray() : value;
            }
            if (!(value is List<object>) && !(value is Dictionary<string, object>) && !(value is byte[]) && type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is Timestamp timestamp)
            {
                if (type == typeof(DateTime)) return timestamp.ToDateTime();
                if (type == typeof(Google.Protobuf.WellKnownTypes.Timestamp)) return timestamp.ToProto();
            }
            if (value is byte[] bytes && type.IsAssignableFrom(typeof(byte[]))) return bytes.ToArray();
            if ((value is long || value is double || value is bool) && (type.IsPrimitive || type == typeof(decimal)))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (value is List<object> list)
            {
                Type element = type.IsArray ? type.GetElementType() : ElementType(type, typeof(IEnumerable<>))?[0] ?? typeof(object);
                var items = list.Select(item => Deserialize(item, element)).ToList();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                object collection = Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(element) : type);
                MethodInfo add = collection.GetType().GetMethod("Add", new[] { element });
                foreach (object item in items) add.Invoke(collection, new[] { item });
                return collection;
            }
            if (value is Dictionary<string, object> map)
            {
                Type[] keyValue = ElementType(type, typeof(IDictionary<,>));
                if (keyValue != null)
                {
                    var dictionary = (IDictionary)Activator.CreateInstance(type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(keyValue) : type);
                    foreach (var entry in map)
                        dictionary[keyValue[0] == typeof(string) ? entry.Key : Deserialize(long.TryParse(entry.Key, out long n) ? n : entry.Key, keyValue[0])] = Deserialize(entry.Value, keyValue[1]);
                    return dictionary;
                }
                object instance = Activator.CreateInstance(type, true);
                foreach (var (property, name) in MappedProperties(type))
                    if (property.CanWrite && map.TryGetValue(name, out object field)) property.SetValue(instance, Deserialize(field, property.PropertyType));
                return instance;
            }
            if (type == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            throw new ArgumentException($"Unable to convert a stored value of type {value.GetType().Name} to {type.FullName}.");
        }

        private static Type[] ElementType(Type type, Type generic)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == generic) return type.GetGenericArguments();
            return type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == generic)?.GetGenericArguments();
        }

        /// <summary>Rank of a value's kind in the store's order across kinds.</summary>
        private static int Rank(object value) => value switch
        {
            null => 0,
            bool _ => 1,
            long _ or double _ => 2,
            Timestamp _ => 3,
            string _ => 4,
            byte[] _ => 5,
            List<object> _ => 8,
            _ => 9,
        };

        public static bool SameKind(object a, object b) => Rank(a) == Rank(b);

        public static int Compare(object a, object b)
        {
            int rank = Rank(a).CompareTo(Rank(b));
            if (rank != 0) return rank;
            switch (a)
            {
                case null: return 0;
                case bool x: return x.CompareTo((bool)b);
                case long x when b is long y: return x.CompareTo(y);
                case long _: case double _: return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
                case Timestamp x: return x.CompareTo((Timestamp)b);
                case string x: return string.CompareOrdinal(x, (string)b);
                case byte[] x: return CompareLists(x.Select(v => (object)(long)v).ToList(), ((byte[])b).Select(v => (object)(long)v).ToList());
                case List<object> x: return CompareLists(x, (List<object>)b);
            }
            var left = (Dictionary<string, object>)a;
            var right = (Dictionary<string, object>)b;
            var leftKeys = left.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList();
            var rightKeys = right.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList();
            for (int i = 0; i < Math.Min(leftKeys.Count, rightKeys.Count); i++)
            {
                int c = string.CompareOrdinal(leftKeys[i], rightKeys[i]);
                if (c == 0) c = Compare(left[leftKeys[i]], right[rightKeys[i]]);
                if (c != 0) return c;
            }
            return leftKeys.Count.CompareTo(rightKeys.Count);
        }

        private static int CompareLists(List<object> a, List<object> b)
        {
            for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
            {
                int c = Compare(a[i], b[i]);
                if (c != 0) return c;
            }
            return a.Count.CompareTo(b.Count);
        }

        public static bool ValueEquals(object a, object b) => Rank(a) == Rank(b) && Compare(a, b) == 0;

        /// <summary>Looks a dotted or segmented path up in a map of fields.</summary>
        public static bool TryGetPath(Dictionary<string, object> fields, string[] segments, out object value)
        {
            value = fields;
            foreach (string segment in segments)
            {
                if (!(value is Dictionary<string, object> map) || !map.TryGetValue(segment, out value))
                {
                    value = null;
                    return false;
                }
            }
            return true;
        }

        /// <summary>Applies a serialized value (which may hold FieldValue sentinels) over the field's old value; false means the field goes.</summary>
        public static bool Apply(object old, object value, bool merge, out object result)
        {
            result = value;
            switch (value)
            {
                case FieldValue { Op: FieldValue.Kind.Delete }:
                    return false;
                case FieldValue sentinel:
                    var items = (old as List<object>)?.ToList() ?? new List<object>();
                    foreach (object item in sentinel.Items.Select(Serialize))
                        if (!items.Any(existing => ValueEquals(existing, item))) items.Add(item);
                    result = items;
                    return true;
                case Dictionary<string, object> map:
                    result = Merge(merge ? old as Dictionary<string, object> : null, map, merge);
                    return true;
            }
            return true;
        }

        /// <summary>A new map: the old map's fields (when merging) with the new fields laid over them.</summary>
        public static Dictionary<string, object> Merge(Dictionary<string, object> old, Dictionary<string, object> changes, bool merge)
        {
            var result = old == null ? new Dictionary<string, object>() : new Dictionary<string, object>(old);
            foreach (var change in changes)
            {
                result.TryGetValue(change.Key, out object previous);
                if (Apply(previous, change.Value, merge, out object value)) result[change.Key] = value;
                else result.Remove(change.Key);
            }
            return result;
        }

        /// <summary>A new map with the value at the path set (or removed), the maps on the way copied.</summary>
        public static Dictionary<string, object> SetPath(Dictionary<string, object> fields, string[] segments, object value)
        {
            var result = new Dictionary<string, object>(fields);
            result.TryGetValue(segments[0], out object previous);
            if (segments.Length > 1)
                result[segments[0]] = SetPath(previous as Dictionary<string, object> ?? new Dictionary<string, object>(), segments.Skip(1).ToArray(), value);
            else if (Apply(previous, value, false, out object applied))
                result[segments[0]] = applied;
            else
                result.Remove(segments[0]);
            return result;
        }
    }
}
