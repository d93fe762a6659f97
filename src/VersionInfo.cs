/*
 * Immutable triple of version, build and diagnostic schema values with value equality. The
 * constructor fills the three read-only fields. Equals, GetHashCode and ToString each process the
 * fields in that same order.
 */
using System.Collections.Generic;

internal sealed class VersionInfo<T0, T1, T2>
{
    /// <summary>
    /// Hidden from the debugger's variable view; the matching property shows the value instead.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 _version;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 _build;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T2 _diagnosticSchema;

    /// <summary>
    /// DebuggerHidden keeps step-into from entering this constructor.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public VersionInfo(T0 version, T1 build, T2 diagnosticSchema)
    {
        _version = version;
        _build = build;
        _diagnosticSchema = diagnosticSchema;
    }

    public T0 version
    {
        get
        {
            return _version;
        }
    }

    public T1 build
    {
        get
        {
            return _build;
        }
    }

    public T2 diagnosticSchema
    {
        get
        {
            return _diagnosticSchema;
        }
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The same reference returns true at once. Any other object must be a VersionInfo with
        // identical type arguments. Its three fields are then compared pairwise with the default
        // comparers, and a null obj gives false.
        return (object)this == obj || obj is VersionInfo<T0, T1, T2> other && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_version, other._version) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_build, other._build) && global::System.Collections.Generic.EqualityComparer<T2>.Default.Equals(_diagnosticSchema, other._diagnosticSchema);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // The hash is (seed + h(version)) * k + h(build), then that result * k +
        // h(diagnosticSchema). Swapping two field values usually changes the result, and a null
        // field adds 0.
        return ((1868992604 + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_version)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_build)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(_diagnosticSchema);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        string format = "version = {0}, build = {1}, diagnosticSchema = {2}";
        // Null fields become null entries here and print as empty text after the equals sign.
        object[] obj = new object[3]
        {
                        _version?.ToString(),
                        _build?.ToString(),
                        _diagnosticSchema?.ToString()
        };
        return string.Format(null, format, obj);
    }
}
