using System.Collections.Generic;

/// <summary>
/// Immutable value holder: two records are equal when all six members are equal by their default
/// comparers.
/// </summary>
internal sealed class PersonDecisionRecord<T0, T1, T2, T3, T4, T5>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 ikl;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 ikm;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T2 ikn;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T3 iko;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T4 ikp;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T5 ikq;

    [System.Diagnostics.DebuggerHidden]
    public PersonDecisionRecord(T0 id, T1 personID, T2 date, T3 retained, T4 completed, T5 decision)
    {
        ikl = id;
        ikm = personID;
        ikn = date;
        iko = retained;
        ikp = completed;
        ikq = decision;
    }

    public T0 id
    {
        get
        {
            return ikl;
        }
    }

    public T1 personID
    {
        get
        {
            return ikm;
        }
    }

    public T2 date
    {
        get
        {
            return ikn;
        }
    }

    public T3 retained
    {
        get
        {
            return iko;
        }
    }

    public T4 completed
    {
        get
        {
            return ikp;
        }
    }

    public T5 decision
    {
        get
        {
            return ikq;
        }
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Same reference short-circuits; an object of another generic instantiation is never
        // equal, even with equal values.
        return (object)this == obj || obj is PersonDecisionRecord<T0, T1, T2, T3, T4, T5> other && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(ikl, other.ikl) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(ikm, other.ikm) && global::System.Collections.Generic.EqualityComparer<T2>.Default.Equals(ikn, other.ikn) && global::System.Collections.Generic.EqualityComparer<T3>.Default.Equals(iko, other.iko) && global::System.Collections.Generic.EqualityComparer<T4>.Default.Equals(ikp, other.ikp) && global::System.Collections.Generic.EqualityComparer<T5>.Default.Equals(ikq, other.ikq);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Combines the six member hashes in declaration order, so it stays consistent with Equals;
        // unchecked overflow is expected and wraps.
        return (((((-802285994 + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(ikl)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(ikm)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(ikn)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T3>.Default.GetHashCode(iko)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T4>.Default.GetHashCode(ikp)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T5>.Default.GetHashCode(ikq);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        string format = "id = {0}, personID = {1}, date = {2}, retained = {3}, completed = {4}, decision = {5}";
        // A null member yields null here, which string.Format renders as empty text rather than
        // throwing.
        object[] obj = new object[6]
        {
                        ikl?.ToString(),
                        ikm?.ToString(),
                        ikn?.ToString(),
                        iko?.ToString(),
                        ikp?.ToString(),
                        ikq?.ToString()
        };
        // A null provider formats the members with the current culture, so dates and numbers
        // follow the machine settings.
        return string.Format(null, format, obj);
    }
}
