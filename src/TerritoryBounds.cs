/*
 * An immutable six-value record holding a territory, its coordinates and the minimum and maximum
 * latitude and longitude. Element types are chosen by the caller, and all values are set once
 * through the constructor. Equality, hashing and text form cover all six values in declaration
 * order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NWS_Desktop.Models;

internal sealed class TerritoryBounds<T0, T1, T2, T3, T4, T5>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 territory;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T1 coordinates;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T2 minimumLatitude;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T3 maximumLatitude;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T4 minimumLongitude;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T5 maximumLongitude;

	public T0 Territory => territory;

	public T1 Coordinates => coordinates;

	public T2 MinimumLatitude => minimumLatitude;

	public T3 MaximumLatitude => maximumLatitude;

	public T4 MinimumLongitude => minimumLongitude;

	public T5 MaximumLongitude => maximumLongitude;

	[DebuggerHidden]
	public TerritoryBounds(T0 territory, T1 coordinates, T2 minimumLatitude, T3 maximumLatitude, T4 minimumLongitude, T5 maximumLongitude)
	{
		this.territory = territory;
		this.coordinates = coordinates;
		this.minimumLatitude = minimumLatitude;
		this.maximumLatitude = maximumLatitude;
		this.minimumLongitude = minimumLongitude;
		this.maximumLongitude = maximumLongitude;
	}

	[DebuggerHidden]
	public override bool Equals(object obj)
	{
		TerritoryBounds<T0, T1, T2, T3, T4, T5> obj2 = obj as TerritoryBounds<T0, T1, T2, T3, T4, T5>;
		// Only the same closed generic type can be equal, and all six values must match under
		// their default comparers. Two bounds with equal numbers but different territory objects
		// differ unless the territory type's own equality treats them as one.
		return (object)this == obj2 || (obj2 != null && EqualityComparer<T0>.Default.Equals(Territory, obj2.Territory) && EqualityComparer<T1>.Default.Equals(Coordinates, obj2.Coordinates) && EqualityComparer<T2>.Default.Equals(MinimumLatitude, obj2.MinimumLatitude) && EqualityComparer<T3>.Default.Equals(MaximumLatitude, obj2.MaximumLatitude) && EqualityComparer<T4>.Default.Equals(MinimumLongitude, obj2.MinimumLongitude) && EqualityComparer<T5>.Default.Equals(MaximumLongitude, obj2.MaximumLongitude));
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		// Same fixed-multiplier scheme as other records of this kind, with its own seed; the order
		// of values matters, and overflow wraps under default unchecked arithmetic.
		return (((((1485863753 + EqualityComparer<T0>.Default.GetHashCode(Territory)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(Coordinates)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(MinimumLatitude)) * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(MaximumLatitude)) * -1521134295 + EqualityComparer<T4>.Default.GetHashCode(MinimumLongitude)) * -1521134295 + EqualityComparer<T5>.Default.GetHashCode(MaximumLongitude);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		// Uses the current culture because the provider is null; any null value prints as empty
		// text in its slot.
		return string.Format(null, StringResolver.GetString(-280897537), Territory?.ToString(), Coordinates?.ToString(), MinimumLatitude?.ToString(), MaximumLatitude?.ToString(), MinimumLongitude?.ToString(), MaximumLongitude?.ToString());
	}
}
