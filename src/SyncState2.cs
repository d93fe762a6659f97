/*
 * Immutable record of a sync type and three timestamps, exposed through lowercase properties whose
 * names differ from the fields: type reads syncType, serverDataTimestamp reads dataTimestamp,
 * serverPushTimestamp reads pushTimestamp and referenceTimestamp reads refTimestamp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class SyncState2<T0, T1, T2, T3>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T0 syncType;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T1 dataTimestamp;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T2 pushTimestamp;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T3 refTimestamp;

  [DebuggerHidden]
  public SyncState2(T0 syncType, T1 dataTimestamp, T2 pushTimestamp, T3 refTimestamp)
  {
    this.syncType = syncType;
    this.dataTimestamp = dataTimestamp;
    this.pushTimestamp = pushTimestamp;
    this.refTimestamp = refTimestamp;
  }

  public T0 type => this.syncType;

  public T1 serverDataTimestamp => this.dataTimestamp;

  public T2 serverPushTimestamp => this.pushTimestamp;

  public T3 referenceTimestamp => this.refTimestamp;

  /// <summary>
  /// Two states are equal only when all four fields match under their types' default comparers, so
  /// a differing timestamp alone makes them unequal.
  /// </summary>
  [DebuggerHidden]
  public override bool Equals(object obj) => this == obj || obj is SyncState2<T0, T1, T2, T3> other && EqualityComparer<T0>.Default.Equals(this.syncType, other.syncType) && EqualityComparer<T1>.Default.Equals(this.dataTimestamp, other.dataTimestamp) && EqualityComparer<T2>.Default.Equals(this.pushTimestamp, other.pushTimestamp) && EqualityComparer<T3>.Default.Equals(this.refTimestamp, other.refTimestamp);

  /// <summary>
  /// The four field hashes are folded in with the multiply-then-add step, wrapping on overflow; a
  /// null field adds 0 after its multiplication.
  /// </summary>
  [DebuggerHidden]
  public override int GetHashCode() => (((-475447437 + EqualityComparer<T0>.Default.GetHashCode(this.syncType)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.dataTimestamp)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(this.pushTimestamp)) * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(this.refTimestamp);

  /// <summary>
  /// The four values are passed to the resolved format string in field order; a null one formats as
  /// empty text.
  /// </summary>
  [DebuggerHidden]
  public override string ToString() => string.Format((IFormatProvider) null, StringResolver.GetString(-280894328), new object[4]
  {
    this.syncType?.ToString(),
    this.dataTimestamp?.ToString(),
    this.pushTimestamp?.ToString(),
    this.refTimestamp?.ToString()
  });
}
