/*
 * Immutable four-field record of date, person, type and type name with value equality, a combined
 * hash and a formatted text form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ServiceRecord<T0, T1, T2, T3>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T0 date;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T1 person;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T2 type;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T3 typeName;

  [DebuggerHidden]
  public ServiceRecord(T0 date, T1 person, T2 type, T3 typeName)
  {
    this.date = date;
    this.person = person;
    this.type = type;
    this.typeName = typeName;
  }

  public T0 Date => this.date;

  public T1 Person => this.person;

  public T2 Type => this.type;

  public T3 TypeName => this.typeName;

  /// <summary>
  /// Fields are compared in declaration order and the &amp;&amp; chain stops at the first mismatch;
  /// reference-equal instances return true without comparing fields.
  /// </summary>
  [DebuggerHidden]
  public override bool Equals(object obj) => this == obj || obj is ServiceRecord<T0, T1, T2, T3> other && EqualityComparer<T0>.Default.Equals(this.date, other.date) && EqualityComparer<T1>.Default.Equals(this.person, other.person) && EqualityComparer<T2>.Default.Equals(this.type, other.type) && EqualityComparer<T3>.Default.Equals(this.typeName, other.typeName);

  /// <summary>
  /// The running hash starts at a fixed seed and, for each field in turn, is multiplied by
  /// -1521134295 and the field hash added, wrapping on overflow; equal records thus always share a
  /// hash.
  /// </summary>
  [DebuggerHidden]
  public override int GetHashCode() => (((2089698832 + EqualityComparer<T0>.Default.GetHashCode(this.date)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.person)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(this.type)) * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(this.typeName);

  [DebuggerHidden]
  public override string ToString() => string.Format((IFormatProvider) null, StringResolver.GetString(-280903011), new object[4]
  {
    this.date?.ToString(),
    this.person?.ToString(),
    this.type?.ToString(),
    this.typeName?.ToString()
  });
}
