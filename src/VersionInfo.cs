using System.Collections.Generic;

/// <summary>
/// Immutable three-member value holder with member-wise equality, usable as a dictionary key.
/// </summary>
internal sealed class VersionInfo<T0, T1, T2>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 ikr;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 iks;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T2 ikt;

    [System.Diagnostics.DebuggerHidden]
    public VersionInfo(T0 version, T1 build, T2 diagnosticSchema)
    {
        ikr = version;
        iks = build;
        ikt = diagnosticSchema;
    }

    public T0 version
    {
        get
        {
            return ikr;
        }
    }

    public T1 build
    {
        get
        {
            return iks;
        }
    }

    public T2 diagnosticSchema
    {
        get
        {
            return ikt;
        }
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Equality uses each type's default comparer, so strings compare case-sensitively and
        // ordinally.
        return (object)this == obj || obj is VersionInfo<T0, T1, T2> other && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(ikr, other.ikr) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(iks, other.iks) && global::System.Collections.Generic.EqualityComparer<T2>.Default.Equals(ikt, other.ikt);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Hash follows the same member order as Equals; overflow during the multiply wraps instead
        // of throwing.
        return ((1868992604 + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(ikr)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(iks)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(ikt);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        string format = "version = {0}, build = {1}, diagnosticSchema = {2}";
        object[] obj = new object[3]
        {
                        ikr?.ToString(),
                        iks?.ToString(),
                        ikt?.ToString()
        };
        // Nulls print as empty, for example "version = , build = 7, diagnosticSchema = 2".
        return string.Format(null, format, obj);
    }
}
