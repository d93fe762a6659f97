// Stand-in for Google.Cloud.Firestore (not served here): write-time values, field paths, set options and the data attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Google.Cloud.Firestore
{
    /// <summary>A value worked out by the store when the write is applied.</summary>
    public sealed class FieldValue
    {
        internal enum Kind { Delete, ArrayUnion }

        internal Kind Op { get; }
        internal object[] Items { get; }

        private FieldValue(Kind op, object[] items)
        {
            Op = op;
            Items = items;
        }

        public static readonly object Delete = new FieldValue(Kind.Delete, null);
        public static object ArrayUnion(params object[] values) => new FieldValue(Kind.ArrayUnion, values);
    }

    /// <summary>A path to a field, one name for each level of nested maps.</summary>
    public sealed class FieldPath : IEquatable<FieldPath>
    {
        internal string[] Segments { get; }

        public FieldPath(params string[] segments)
        {
            if (segments == null || segments.Length == 0 || segments.Any(string.IsNullOrEmpty))
                throw new ArgumentException("A field path needs at least one segment and no empty segment.", nameof(segments));
            Segments = segments;
        }

        internal static FieldPath FromDotted(string path) => new FieldPath(path.Split('.'));

        public bool Equals(FieldPath other) => other != null && Segments.SequenceEqual(other.Segments);
        public override bool Equals(object obj) => Equals(obj as FieldPath);
        public override int GetHashCode() => string.Join("\u0001", Segments).GetHashCode();
        public override string ToString() => string.Join(".", Segments);
    }

    public sealed class SetOptions
    {
        internal bool Merge { get; }

        private SetOptions(bool merge) => Merge = merge;

        public static SetOptions MergeAll { get; } = new SetOptions(true);
    }

    /// <summary>Marks a class whose [FirestoreProperty] properties are written and read as a map.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class FirestoreDataAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class FirestorePropertyAttribute : Attribute
    {
        public string Name { get; }

        public FirestorePropertyAttribute()
        {
        }

        public FirestorePropertyAttribute(string name) => Name = name;
    }
}
