/*
 * Immutable pair of a CId and a Uids value that compares by value, so it can serve as a dictionary
 * key or be deduplicated by both fields together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class IdUidsPair<T0, T1>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T0 cId;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T1 uids;

  [DebuggerHidden]
  public IdUidsPair(T0 cId, T1 uids)
  {
    this.cId = cId;
    this.uids = uids;
  }

  public T0 CId => this.cId;

  public T1 Uids => this.uids;

  [DebuggerHidden]
  public override bool Equals(object obj) => this == obj || obj is IdUidsPair<T0, T1> other && EqualityComparer<T0>.Default.Equals(this.cId, other.cId) && EqualityComparer<T1>.Default.Equals(this.uids, other.uids);

  [DebuggerHidden]
  public override int GetHashCode() => (-1607861737 + EqualityComparer<T0>.Default.GetHashCode(this.cId)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.uids);

  /// <summary>
  /// Both values go through string.Format with a resolved format string; a null field is passed as
  /// null and rendered as empty text.
  /// </summary>
  [DebuggerHidden]
  public override string ToString() => string.Format((IFormatProvider) null, StringResolver.GetString(-280898914), new object[2]
  {
    this.cId?.ToString(),
    this.uids?.ToString()
  });
}
