/*
 * Immutable pair of an Id and a stored value with value equality; the stored value is exposed
 * through the lowercase property value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class IdValuePair<T0, T1>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T0 id;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T1 storedValue;

  [DebuggerHidden]
  public IdValuePair(T0 id, T1 storedValue)
  {
    this.id = id;
    this.storedValue = storedValue;
  }

  public T0 Id => this.id;

  public T1 value => this.storedValue;

  /// <summary>
  /// Equal only when the other object is the same closed generic type and both fields match; an
  /// instance with a different T0 or T1 never matches, even with equal contents.
  /// </summary>
  [DebuggerHidden]
  public override bool Equals(object obj) => this == obj || obj is IdValuePair<T0, T1> other && EqualityComparer<T0>.Default.Equals(this.id, other.id) && EqualityComparer<T1>.Default.Equals(this.storedValue, other.storedValue);

  [DebuggerHidden]
  public override int GetHashCode() => (2040141140 + EqualityComparer<T0>.Default.GetHashCode(this.id)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.storedValue);

  [DebuggerHidden]
  public override string ToString() => string.Format((IFormatProvider) null, StringResolver.GetString(-280887953), new object[2]
  {
    this.id?.ToString(),
    this.storedValue?.ToString()
  });
}
