/*
 * Immutable pair of an Enabled value and a Type value with value equality: two instances are equal
 * when both fields match under their types' default comparers, and the hash combines both fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class EnabledType<T0, T1>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T0 enabled;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T1 type;

  [DebuggerHidden]
  public EnabledType(T0 enabled, T1 type)
  {
    this.enabled = enabled;
    this.type = type;
  }

  public T0 Enabled => this.enabled;

  public T1 Type => this.type;

  [DebuggerHidden]
  public override bool Equals(object obj) => this == obj || obj is EnabledType<T0, T1> other && EqualityComparer<T0>.Default.Equals(this.enabled, other.enabled) && EqualityComparer<T1>.Default.Equals(this.type, other.type);

  /// <summary>
  /// Each field hash is added after the running value is multiplied by -1521134295, wrapping on
  /// overflow, so (a, b) and (b, a) usually hash differently; a null field contributes 0.
  /// </summary>
  [DebuggerHidden]
  public override int GetHashCode() => (435541637 + EqualityComparer<T0>.Default.GetHashCode(this.enabled)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.type);

  [DebuggerHidden]
  public override string ToString() => string.Format((IFormatProvider) null, StringResolver.GetString(-280900914), new object[2]
  {
    this.enabled?.ToString(),
    this.type?.ToString()
  });
}
