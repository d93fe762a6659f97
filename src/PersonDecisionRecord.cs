/*
 * Immutable record of six values with value semantics. Each value is set once in the constructor
 * and read through a same-named property. Equality, hashing and text output all walk the fields in
 * the same order, from id to decision. Each field is compared with its type's default equality
 * comparer.
 */
using System.Collections.Generic;

internal sealed class PersonDecisionRecord<T0, T1, T2, T3, T4, T5>
{
    /// <summary>
    /// Backing fields are hidden from the debugger's variable view; the properties below expose the
    /// same values.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 _id;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 _personID;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T2 _date;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T3 _retained;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T4 _completed;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T5 _decision;

    /// <summary>
    /// DebuggerHidden stops the debugger from stepping into this constructor.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public PersonDecisionRecord(T0 id, T1 personID, T2 date, T3 retained, T4 completed, T5 decision)
    {
        _id = id;
        _personID = personID;
        _date = date;
        _retained = retained;
        _completed = completed;
        _decision = decision;
    }

    public T0 id
    {
        get
        {
            return _id;
        }
    }

    public T1 personID
    {
        get
        {
            return _personID;
        }
    }

    public T2 date
    {
        get
        {
            return _date;
        }
    }

    public T3 retained
    {
        get
        {
            return _retained;
        }
    }

    public T4 completed
    {
        get
        {
            return _completed;
        }
    }

    public T5 decision
    {
        get
        {
            return _decision;
        }
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Same reference returns true at once. Otherwise obj must be this exact generic type, and
        // all six fields must match in order, stopping at the first mismatch. A null obj fails the
        // type test and gives false.
        return (object)this == obj || obj is PersonDecisionRecord<T0, T1, T2, T3, T4, T5> other && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_id, other._id) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_personID, other._personID) && global::System.Collections.Generic.EqualityComparer<T2>.Default.Equals(_date, other._date) && global::System.Collections.Generic.EqualityComparer<T3>.Default.Equals(_retained, other._retained) && global::System.Collections.Generic.EqualityComparer<T4>.Default.Equals(_completed, other._completed) && global::System.Collections.Generic.EqualityComparer<T5>.Default.Equals(_decision, other._decision);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Starts from a seed, then for each field multiplies the running value by the constant and
        // adds that field's hash. A null field adds 0 through the default comparer. Because Equals
        // uses the same comparers, equal records always hash alike.
        return (((((-802285994 + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_id)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_personID)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(_date)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T3>.Default.GetHashCode(_retained)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T4>.Default.GetHashCode(_completed)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T5>.Default.GetHashCode(_decision);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        string format = "id = {0}, personID = {1}, date = {2}, retained = {3}, completed = {4}, decision = {5}";
        // ?.ToString() turns a null field into a null entry, which string.Format prints as empty
        // text. For example, a null date gives "date = ," in the output.
        object[] obj = new object[6]
        {
                        _id?.ToString(),
                        _personID?.ToString(),
                        _date?.ToString(),
                        _retained?.ToString(),
                        _completed?.ToString(),
                        _decision?.ToString()
        };
        // Every argument is already a string, so the null format provider does not change any
        // value shown.
        return string.Format(null, format, obj);
    }
}
