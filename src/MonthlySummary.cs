/*
 * An immutable four-value record whose element types the caller chooses; every value is set once
 * in the constructor and exposed through a read-only property. Equality, hashing and text form all
 * cover the four values in the same order: reason, record count, invalid-date count, months.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NWS_Desktop.UI_Objects;
using Ionic.Zip;

internal sealed class MonthlySummary<T0, T1, T2, T3>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 reasonValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T1 recordCountValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T2 invalidDateCountValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T3 monthsValue;

	public T0 reason => reasonValue;

	public T1 recordCount => recordCountValue;

	public T2 invalidDateCount => invalidDateCountValue;

	public T3 months => monthsValue;

	[DebuggerHidden]
	public MonthlySummary(T0 reason, T1 recordCount, T2 invalidDateCount, T3 months)
	{
		reasonValue = reason;
		recordCountValue = recordCount;
		invalidDateCountValue = invalidDateCount;
		monthsValue = months;
	}

	[DebuggerHidden]
	public override bool Equals(object obj)
	{
		MonthlySummary<T0, T1, T2, T3> obj2 = obj as MonthlySummary<T0, T1, T2, T3>;
		// The `as` cast means only an object of exactly these type arguments can be equal. Each
		// value is compared with its type's default comparer, so reference-type values compare as
		// their own Equals defines.
		return (object)this == obj2 || (obj2 != null && EqualityComparer<T0>.Default.Equals(reason, obj2.reason) && EqualityComparer<T1>.Default.Equals(recordCount, obj2.recordCount) && EqualityComparer<T2>.Default.Equals(invalidDateCount, obj2.invalidDateCount) && EqualityComparer<T3>.Default.Equals(months, obj2.months));
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		// Starts from a fixed seed and multiplies by the same constant before adding each value's
		// hash, so swapping two values usually changes the result. Overflow wraps silently under
		// the default unchecked arithmetic.
		return (((993714437 + EqualityComparer<T0>.Default.GetHashCode(reason)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(recordCount)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(invalidDateCount)) * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(months);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		// A null provider makes string.Format use the current culture; a null value reaches the
		// format as a null argument and prints as empty text.
		return string.Format(null, StringResolver.GetString(-280887621), reason?.ToString(), recordCount?.ToString(), invalidDateCount?.ToString(), months?.ToString());
	}
}
