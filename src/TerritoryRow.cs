/*
 * Immutable five-field row holding a category, name, description, link and a text of completion
 * dates, with value equality, a combined hash and a formatted text form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class TerritoryRow<T0, T1, T2, T3, T4>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T0 category;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T1 name;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T2 description;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T3 link;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T4 datesCompletedString;

  [DebuggerHidden]
  public TerritoryRow(T0 category, T1 name, T2 description, T3 link, T4 datesCompletedString)
  {
    // Values are stored as given; no field is checked or copied here, so a mutable argument stays
    // shared with the caller.
    this.category = category;
    this.name = name;
    this.description = description;
    this.link = link;
    this.datesCompletedString = datesCompletedString;
  }

  public T0 Category => this.category;

  public T1 Name => this.name;

  public T2 Description => this.description;

  public T3 Link => this.link;

  public T4 DatesCompletedString => this.datesCompletedString;

  /// <summary>
  /// Equality requires all five fields to match in order; the &amp;&amp; chain stops at the first
  /// difference, and the same instance returns true at once.
  /// </summary>
  [DebuggerHidden]
  public override bool Equals(object obj) => this == obj || obj is TerritoryRow<T0, T1, T2, T3, T4> other && EqualityComparer<T0>.Default.Equals(this.category, other.category) && EqualityComparer<T1>.Default.Equals(this.name, other.name) && EqualityComparer<T2>.Default.Equals(this.description, other.description) && EqualityComparer<T3>.Default.Equals(this.link, other.link) && EqualityComparer<T4>.Default.Equals(this.datesCompletedString, other.datesCompletedString);

  /// <summary>
  /// Starting from the seed, each of the five field hashes is added after the running value is
  /// multiplied by -1521134295, with overflow wrapping, so reordering field values usually changes
  /// the hash.
  /// </summary>
  [DebuggerHidden]
  public override int GetHashCode() => ((((260962706 + EqualityComparer<T0>.Default.GetHashCode(this.category)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.name)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(this.description)) * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(this.link)) * -1521134295 + EqualityComparer<T4>.Default.GetHashCode(this.datesCompletedString);

  [DebuggerHidden]
  public override string ToString() => string.Format((IFormatProvider) null, StringResolver.GetString(-280899878), new object[5]
  {
    this.category?.ToString(),
    this.name?.ToString(),
    this.description?.ToString(),
    this.link?.ToString(),
    this.datesCompletedString?.ToString()
  });
}
