/// <summary>
/// Holds thirty-six independent string slots, each read and written only through its own
/// GetValueNN/SetValueNN pair; no method touches more than one slot, and nothing checks, transforms
/// or reports what is stored.
/// </summary>
public sealed class StringStore
{
    /// <summary>
    /// Each field pairs one-to-one with the getter and setter carrying the same two-digit number,
    /// so value01 is reached only through GetValue01 and SetValue01.
    /// </summary>
    private string value01;

    private string value02;

    private string value03;

    private string value04;

    private string value05;

    private string value06;

    private string value07;

    private string value08;

    private string value09;

    private string value10;

    private string value11;

    private string value12;

    private string value13;

    private string value14;

    private string value15;

    private string value16;

    private string value17;

    private string value18;

    private string value19;

    private string value20;

    private string value21;

    private string value22;

    private string value23;

    private string value24;

    private string value25;

    private string value26;

    private string value27;

    private string value28;

    private string value29;

    private string value30;

    private string value31;

    private string value32;

    private string value33;

    private string value34;

    private string value35;

    private string value36;

    /// <summary>
    /// The constructor assigns nothing, so all thirty-six fields keep their default of null until a
    /// setter runs.
    /// </summary>
    public StringStore()
    {
    }

    public string GetValue01()
    {
        // Returns the stored reference as is; a call made before SetValue01, or after
        // SetValue01(null), yields null.
        return value01;
    }

    public void SetValue01(string value)
    {
        // Overwrites unconditionally: null, an empty string or the value already held are all
        // stored the same way, and no event or callback lets other code know the slot changed.
        value01 = value;
    }

    public string GetValue02()
    {
        return value02;
    }

    public void SetValue02(string value)
    {
        value02 = value;
    }

    public string GetValue03()
    {
        return value03;
    }

    public void SetValue03(string value)
    {
        value03 = value;
    }

    public string GetValue04()
    {
        return value04;
    }

    public void SetValue04(string value)
    {
        value04 = value;
    }

    public string GetValue05()
    {
        return value05;
    }

    public void SetValue05(string value)
    {
        value05 = value;
    }

    public string GetValue06()
    {
        return value06;
    }

    public void SetValue06(string value)
    {
        value06 = value;
    }

    public string GetValue07()
    {
        return value07;
    }

    public void SetValue07(string value)
    {
        value07 = value;
    }

    public string GetValue08()
    {
        return value08;
    }

    public void SetValue08(string value)
    {
        value08 = value;
    }

    public string GetValue09()
    {
        return value09;
    }

    public void SetValue09(string value)
    {
        value09 = value;
    }

    public string GetValue10()
    {
        return value10;
    }

    public void SetValue10(string value)
    {
        value10 = value;
    }

    public string GetValue11()
    {
        return value11;
    }

    public void SetValue11(string value)
    {
        value11 = value;
    }

    public string GetValue12()
    {
        return value12;
    }

    public void SetValue12(string value)
    {
        value12 = value;
    }

    public string GetValue13()
    {
        return value13;
    }

    public void SetValue13(string value)
    {
        value13 = value;
    }

    public string GetValue14()
    {
        return value14;
    }

    public void SetValue14(string value)
    {
        value14 = value;
    }

    public string GetValue15()
    {
        return value15;
    }

    public void SetValue15(string value)
    {
        value15 = value;
    }

    public string GetValue16()
    {
        return value16;
    }

    public void SetValue16(string value)
    {
        value16 = value;
    }

    public string GetValue17()
    {
        return value17;
    }

    public void SetValue17(string value)
    {
        value17 = value;
    }

    public string GetValue18()
    {
        return value18;
    }

    public void SetValue18(string value)
    {
        value18 = value;
    }

    public string GetValue19()
    {
        return value19;
    }

    public void SetValue19(string value)
    {
        value19 = value;
    }

    public string GetValue20()
    {
        return value20;
    }

    public void SetValue20(string value)
    {
        value20 = value;
    }

    public string GetValue21()
    {
        return value21;
    }

    public void SetValue21(string value)
    {
        value21 = value;
    }

    public string GetValue22()
    {
        return value22;
    }

    public void SetValue22(string value)
    {
        value22 = value;
    }

    public string GetValue23()
    {
        return value23;
    }

    public void SetValue23(string value)
    {
        value23 = value;
    }

    public string GetValue24()
    {
        return value24;
    }

    public void SetValue24(string value)
    {
        value24 = value;
    }

    public string GetValue25()
    {
        return value25;
    }

    public void SetValue25(string value)
    {
        value25 = value;
    }

    public string GetValue26()
    {
        return value26;
    }

    public void SetValue26(string value)
    {
        value26 = value;
    }

    public string GetValue27()
    {
        return value27;
    }

    public void SetValue27(string value)
    {
        value27 = value;
    }

    public string GetValue28()
    {
        return value28;
    }

    public void SetValue28(string value)
    {
        value28 = value;
    }

    public string GetValue29()
    {
        return value29;
    }

    public void SetValue29(string value)
    {
        value29 = value;
    }

    public string GetValue30()
    {
        return value30;
    }

    public void SetValue30(string value)
    {
        value30 = value;
    }

    public string GetValue31()
    {
        return value31;
    }

    public void SetValue31(string value)
    {
        value31 = value;
    }

    public string GetValue32()
    {
        return value32;
    }

    public void SetValue32(string value)
    {
        value32 = value;
    }

    public string GetValue33()
    {
        return value33;
    }

    public void SetValue33(string value)
    {
        value33 = value;
    }

    public string GetValue34()
    {
        return value34;
    }

    public void SetValue34(string value)
    {
        value34 = value;
    }

    public string GetValue35()
    {
        return value35;
    }

    public void SetValue35(string value)
    {
        value35 = value;
    }

    public string GetValue36()
    {
        // As with every getter above, this returns null until SetValue36 has stored something
        // else.
        return value36;
    }

    public void SetValue36(string value)
    {
        // Like the other setters, this does no validation and no locking, so concurrent callers
        // see whichever assignment ran last.
        value36 = value;
    }
}
