// Stand-in for Google.Cloud.Firestore (not served here): a point in time kept to the nanosecond, as the store records it.
using System;
using System.Globalization;

namespace Google.Cloud.Firestore
{
    public readonly struct Timestamp : IEquatable<Timestamp>, IComparable<Timestamp>
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static long lastTicks;

        public long Seconds { get; }
        public int Nanoseconds { get; }

        private Timestamp(long seconds, int nanoseconds)
        {
            Seconds = seconds;
            Nanoseconds = nanoseconds;
        }

        internal long Ticks => Seconds * TimeSpan.TicksPerSecond + Nanoseconds / 100;

        internal static Timestamp FromTicks(long ticks)
        {
            long seconds = Math.DivRem(ticks, TimeSpan.TicksPerSecond, out long rest);
            if (rest < 0) { seconds--; rest += TimeSpan.TicksPerSecond; }
            return new Timestamp(seconds, (int)rest * 100);
        }

        internal static Timestamp FromDateTime(DateTime dateTime) =>
            FromTicks((dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime).Ticks - Epoch.Ticks);

        public static Timestamp FromProto(Google.Protobuf.WellKnownTypes.Timestamp proto) => new Timestamp(proto.Seconds, proto.Nanos);

        /// <summary>The current time; each call in this process gives a later value than the one before.</summary>
        internal static Timestamp GetCurrentTimestamp()
        {
            long now = DateTime.UtcNow.Ticks - Epoch.Ticks, last;
            do
            {
                last = System.Threading.Interlocked.Read(ref lastTicks);
                if (now <= last) now = last + 1;
            }
            while (System.Threading.Interlocked.CompareExchange(ref lastTicks, now, last) != last);
            return FromTicks(now);
        }

        public DateTime ToDateTime() => Epoch.AddTicks(Ticks);

        public Google.Protobuf.WellKnownTypes.Timestamp ToProto() => new Google.Protobuf.WellKnownTypes.Timestamp { Seconds = Seconds, Nanos = Nanoseconds };

        public int CompareTo(Timestamp other) => Seconds != other.Seconds ? Seconds.CompareTo(other.Seconds) : Nanoseconds.CompareTo(other.Nanoseconds);
        public bool Equals(Timestamp other) => Seconds == other.Seconds && Nanoseconds == other.Nanoseconds;
        public override bool Equals(object obj) => obj is Timestamp other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Seconds, Nanoseconds);
        public static bool operator ==(Timestamp left, Timestamp right) => left.Equals(right);
        public static bool operator !=(Timestamp left, Timestamp right) => !left.Equals(right);
        public override string ToString() => ToDateTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'", CultureInfo.InvariantCulture);
    }
}
