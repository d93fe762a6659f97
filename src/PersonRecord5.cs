/*
 * Holds one person's data as a flat, mutable record of sixty-seven fields: sixty-four strings and
 * three nullable integers. Some fields are exposed as properties and the rest as
 * GetDetailNN/SetDetailNN method pairs. Every accessor only reads or writes its own backing field,
 * with no validation, conversion or change notification. Every string starts as string.Empty and
 * every nullable integer starts holding 0, so a freshly built record returns no nulls until a
 * caller assigns one. No field depends on another, so values can be set in any order.
 */
using System;

public sealed class PersonRecord5
{
    /// <summary>
    /// The string fields start as string.Empty rather than null, so a new record can be
    /// concatenated or have string methods called on it without null checks; the setters do not
    /// keep this guarantee because they accept null.
    /// </summary>
    private string name = string.Empty;
    private string firstName = string.Empty;
    /// <summary>
    /// The numbered fields sit in sequence with the named ones, so each number matches the field's
    /// position in declaration order: detail03 is third after name and firstName, and email fills
    /// position 13 between detail12 and gender.
    /// </summary>
    private string detail03 = string.Empty;
    private string lastName = string.Empty;
    private string detail05 = string.Empty;
    private string detail06 = string.Empty;
    private string detail07 = string.Empty;
    private string detail08 = string.Empty;
    private string detail09 = string.Empty;
    private string detail10 = string.Empty;
    private string detail11 = string.Empty;
    private string detail12 = string.Empty;
    private string email = string.Empty;
    private string gender = string.Empty;
    private string detail15 = string.Empty;
    private string detail16 = string.Empty;
    /// <summary>
    /// The nullable integers start as a Nullable holding 0, not as null, so HasValue is true on a
    /// new record; code that treats null as "not set" will see 0 instead until null is assigned
    /// explicitly.
    /// </summary>
    private System.Nullable<int> detail17 = new System.Nullable<int>(0);
    private System.Nullable<int> detail18 = new System.Nullable<int>(0);
    private string detail19 = string.Empty;
    /// <summary>
    /// These are stored as free text like the rest; the record applies no format, length or
    /// allowed-value rule, so any meaning given to their contents belongs to the code that reads
    /// them.
    /// </summary>
    private string groupResponsibility = string.Empty;
    private string familyHead = string.Empty;
    private System.Nullable<int> detail22 = new System.Nullable<int>(0);
    private string detail23 = string.Empty;
    private string detail24 = string.Empty;
    private string detail25 = string.Empty;
    private string privilege = string.Empty;
    /// <summary>
    /// active is a string rather than a bool, so its empty default is neither true nor false and
    /// each reader has to decide how to interpret it.
    /// </summary>
    private string active = string.Empty;
    private string detail28 = string.Empty;
    private string detail29 = string.Empty;
    private string detail30 = string.Empty;
    private string detail31 = string.Empty;
    private string detail32 = string.Empty;
    private string detail33 = string.Empty;
    private string detail34 = string.Empty;
    private string ap = string.Empty;
    private string detail36 = string.Empty;
    private string detail37 = string.Empty;
    private string detail38 = string.Empty;
    private string detail39 = string.Empty;
    private string detail40 = string.Empty;
    private string detail41 = string.Empty;
    private string detail42 = string.Empty;
    private string detail43 = string.Empty;
    private string detail44 = string.Empty;
    private string detail45 = string.Empty;
    private string detail46 = string.Empty;
    private string detail47 = string.Empty;
    private string detail48 = string.Empty;
    private string detail49 = string.Empty;
    private string detail50 = string.Empty;
    private string detail51 = string.Empty;
    private string detail52 = string.Empty;
    private string detail53 = string.Empty;
    private string detail54 = string.Empty;
    private string detail55 = string.Empty;
    private string detail56 = string.Empty;
    /// <summary>
    /// removed, like active, is text; its empty default is simply the initial state and carries no
    /// built-in meaning within this record.
    /// </summary>
    private string removed = string.Empty;
    private string detail58 = string.Empty;
    private string detail59 = string.Empty;
    private string detail60 = string.Empty;
    private string notes = string.Empty;
    private string detail62 = string.Empty;
    private string detail63 = string.Empty;
    private string detail64 = string.Empty;
    private string detail65 = string.Empty;
    private string detail66 = string.Empty;
    private string detail67 = string.Empty;

    /// <summary>
    /// Name is stored separately from FirstName and LastName and none is derived from another, so
    /// changing FirstName or LastName leaves Name exactly as it was.
    /// </summary>
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }
    public string FirstName
    {
        get
        {
            return firstName;
        }
        set
        {
            firstName = value;
        }
    }
    /// <summary>
    /// Fields without a property get a Get/Set method pair instead; these behave like property
    /// accessors, but serializers and data binding that look only at public properties will not see
    /// these values.
    /// </summary>
    public string GetDetail03()
    {
        return detail03;
    }
    /// <summary>
    /// The setter stores whatever is passed, including null, which replaces the string.Empty
    /// default; GetDetail03 then returns null until a string is set again.
    /// </summary>
    public void SetDetail03(string value)
    {
        detail03 = value;
    }
    public string LastName
    {
        get
        {
            return lastName;
        }
        set
        {
            lastName = value;
        }
    }
    public string GetDetail05()
    {
        return detail05;
    }
    public void SetDetail05(string value)
    {
        detail05 = value;
    }
    public string GetDetail06()
    {
        return detail06;
    }
    public void SetDetail06(string value)
    {
        detail06 = value;
    }
    public string GetDetail07()
    {
        return detail07;
    }
    public void SetDetail07(string value)
    {
        detail07 = value;
    }
    public string GetDetail08()
    {
        return detail08;
    }
    public void SetDetail08(string value)
    {
        detail08 = value;
    }
    public string GetDetail09()
    {
        return detail09;
    }
    public void SetDetail09(string value)
    {
        detail09 = value;
    }
    public string GetDetail10()
    {
        return detail10;
    }
    public void SetDetail10(string value)
    {
        detail10 = value;
    }
    public string GetDetail11()
    {
        return detail11;
    }
    public void SetDetail11(string value)
    {
        detail11 = value;
    }
    public string GetDetail12()
    {
        return detail12;
    }
    public void SetDetail12(string value)
    {
        detail12 = value;
    }
    /// <summary>
    /// No format check is made, so an invalid or empty address is kept exactly as given.
    /// </summary>
    public string Email
    {
        get
        {
            return email;
        }
        set
        {
            email = value;
        }
    }
    public string Gender
    {
        get
        {
            return gender;
        }
        set
        {
            gender = value;
        }
    }
    /// <summary>
    /// Like every Get method here, it returns the field as currently stored; repeated calls with no
    /// set in between return the same string instance.
    /// </summary>
    public string GetDetail15()
    {
        return detail15;
    }
    public void SetDetail15(string value)
    {
        detail15 = value;
    }
    public string GetDetail16()
    {
        return detail16;
    }
    public void SetDetail16(string value)
    {
        detail16 = value;
    }
    /// <summary>
    /// Nullable&lt;int&gt; is a value type, so the caller receives a copy; changing that copy never
    /// reaches the record, and SetDetail17 must be used to update it.
    /// </summary>
    public System.Nullable<int> GetDetail17()
    {
        return detail17;
    }
    /// <summary>
    /// Passing null clears HasValue, while passing 0 restores the initial state, so a stored 0
    /// cannot be told apart from a value that was never set.
    /// </summary>
    public void SetDetail17(System.Nullable<int> value)
    {
        detail17 = value;
    }
    public System.Nullable<int> GetDetail18()
    {
        return detail18;
    }
    public void SetDetail18(System.Nullable<int> value)
    {
        detail18 = value;
    }
    public string GetDetail19()
    {
        return detail19;
    }
    public void SetDetail19(string value)
    {
        detail19 = value;
    }
    public string GroupResponsibility
    {
        get
        {
            return groupResponsibility;
        }
        set
        {
            groupResponsibility = value;
        }
    }
    public string FamilyHead
    {
        get
        {
            return familyHead;
        }
        set
        {
            familyHead = value;
        }
    }
    /// <summary>
    /// Reading .Value on this result throws InvalidOperationException only after null has been set,
    /// because the initial value holds 0; for example, a new record returns 0 here.
    /// </summary>
    public System.Nullable<int> GetDetail22()
    {
        return detail22;
    }
    public void SetDetail22(System.Nullable<int> value)
    {
        detail22 = value;
    }
    public string GetDetail23()
    {
        return detail23;
    }
    public void SetDetail23(string value)
    {
        detail23 = value;
    }
    public string GetDetail24()
    {
        return detail24;
    }
    public void SetDetail24(string value)
    {
        detail24 = value;
    }
    public string GetDetail25()
    {
        return detail25;
    }
    public void SetDetail25(string value)
    {
        detail25 = value;
    }
    /// <summary>
    /// Privilege is plain text; the record enforces no allowed set of values, so any checking of it
    /// happens wherever it is read.
    /// </summary>
    public string Privilege
    {
        get
        {
            return privilege;
        }
        set
        {
            privilege = value;
        }
    }
    /// <summary>
    /// The getter returns exactly what was stored, with no trimming or case change, so values
    /// differing only in case or spaces stay distinct when compared.
    /// </summary>
    public string Active
    {
        get
        {
            return active;
        }
        set
        {
            active = value;
        }
    }
    public string GetDetail28()
    {
        return detail28;
    }
    public void SetDetail28(string value)
    {
        detail28 = value;
    }
    public string GetDetail29()
    {
        return detail29;
    }
    public void SetDetail29(string value)
    {
        detail29 = value;
    }
    public string GetDetail30()
    {
        return detail30;
    }
    public void SetDetail30(string value)
    {
        detail30 = value;
    }
    public string GetDetail31()
    {
        return detail31;
    }
    public void SetDetail31(string value)
    {
        detail31 = value;
    }
    public string GetDetail32()
    {
        return detail32;
    }
    public void SetDetail32(string value)
    {
        detail32 = value;
    }
    public string GetDetail33()
    {
        return detail33;
    }
    public void SetDetail33(string value)
    {
        detail33 = value;
    }
    public string GetDetail34()
    {
        return detail34;
    }
    public void SetDetail34(string value)
    {
        detail34 = value;
    }
    /// <summary>
    /// AP is a direct pass-through over ap, with the same empty default and no validation.
    /// </summary>
    public string AP
    {
        get
        {
            return ap;
        }
        set
        {
            ap = value;
        }
    }
    public string GetDetail36()
    {
        return detail36;
    }
    public void SetDetail36(string value)
    {
        detail36 = value;
    }
    public string GetDetail37()
    {
        return detail37;
    }
    public void SetDetail37(string value)
    {
        detail37 = value;
    }
    public string GetDetail38()
    {
        return detail38;
    }
    public void SetDetail38(string value)
    {
        detail38 = value;
    }
    public string GetDetail39()
    {
        return detail39;
    }
    public void SetDetail39(string value)
    {
        detail39 = value;
    }
    public string GetDetail40()
    {
        return detail40;
    }
    public void SetDetail40(string value)
    {
        detail40 = value;
    }
    public string GetDetail41()
    {
        return detail41;
    }
    public void SetDetail41(string value)
    {
        detail41 = value;
    }
    public string GetDetail42()
    {
        return detail42;
    }
    public void SetDetail42(string value)
    {
        detail42 = value;
    }
    public string GetDetail43()
    {
        return detail43;
    }
    public void SetDetail43(string value)
    {
        detail43 = value;
    }
    public string GetDetail44()
    {
        return detail44;
    }
    public void SetDetail44(string value)
    {
        detail44 = value;
    }
    public string GetDetail45()
    {
        return detail45;
    }
    public void SetDetail45(string value)
    {
        detail45 = value;
    }
    public string GetDetail46()
    {
        return detail46;
    }
    public void SetDetail46(string value)
    {
        detail46 = value;
    }
    public string GetDetail47()
    {
        return detail47;
    }
    public void SetDetail47(string value)
    {
        detail47 = value;
    }
    public string GetDetail48()
    {
        return detail48;
    }
    public void SetDetail48(string value)
    {
        detail48 = value;
    }
    public string GetDetail49()
    {
        return detail49;
    }
    public void SetDetail49(string value)
    {
        detail49 = value;
    }
    public string GetDetail50()
    {
        return detail50;
    }
    public void SetDetail50(string value)
    {
        detail50 = value;
    }
    public string GetDetail51()
    {
        return detail51;
    }
    public void SetDetail51(string value)
    {
        detail51 = value;
    }
    public string GetDetail52()
    {
        return detail52;
    }
    public void SetDetail52(string value)
    {
        detail52 = value;
    }
    public string GetDetail53()
    {
        return detail53;
    }
    public void SetDetail53(string value)
    {
        detail53 = value;
    }
    public string GetDetail54()
    {
        return detail54;
    }
    public void SetDetail54(string value)
    {
        detail54 = value;
    }
    public string GetDetail55()
    {
        return detail55;
    }
    public void SetDetail55(string value)
    {
        detail55 = value;
    }
    public string GetDetail56()
    {
        return detail56;
    }
    public void SetDetail56(string value)
    {
        detail56 = value;
    }
    /// <summary>
    /// Setting Removed changes only this one field; it does not clear, hide or alter any other
    /// value in the record.
    /// </summary>
    public string Removed
    {
        get
        {
            return removed;
        }
        set
        {
            removed = value;
        }
    }
    public string GetDetail58()
    {
        return detail58;
    }
    public void SetDetail58(string value)
    {
        detail58 = value;
    }
    public string GetDetail59()
    {
        return detail59;
    }
    public void SetDetail59(string value)
    {
        detail59 = value;
    }
    public string GetDetail60()
    {
        return detail60;
    }
    public void SetDetail60(string value)
    {
        detail60 = value;
    }
    /// <summary>
    /// Notes can hold text of any length; nothing here trims, limits or normalises it.
    /// </summary>
    public string Notes
    {
        get
        {
            return notes;
        }
        set
        {
            notes = value;
        }
    }
    public string GetDetail62()
    {
        return detail62;
    }
    public void SetDetail62(string value)
    {
        detail62 = value;
    }
    public string GetDetail63()
    {
        return detail63;
    }
    public void SetDetail63(string value)
    {
        detail63 = value;
    }
    public string GetDetail64()
    {
        return detail64;
    }
    public void SetDetail64(string value)
    {
        detail64 = value;
    }
    public string GetDetail65()
    {
        return detail65;
    }
    public void SetDetail65(string value)
    {
        detail65 = value;
    }
    public string GetDetail66()
    {
        return detail66;
    }
    public void SetDetail66(string value)
    {
        detail66 = value;
    }
    /// <summary>
    /// The class has no constructor or copy method that lists its fields, so adding a field needs
    /// only its declaration with a default and its own accessors.
    /// </summary>
    public string GetDetail67()
    {
        return detail67;
    }
    public void SetDetail67(string value)
    {
        detail67 = value;
    }
}
