using System;

/// <summary>
/// Reference to one slot of an array, identified by the array plus a long index; Tag 24 marks this
/// kind.
/// </summary>
internal sealed class ArrayElementReference : br
{
    private const int Tag = 24;

    private Array array;
    private long index;

    public ArrayElementReference() : base(Tag)
    {
    }

    public Array GetArray()
    {
        return array;
    }

    public void SetArray(Array a)
    {
        array = a;
    }

    public long GetIndex()
    {
        return index;
    }

    public void SetIndex(long a)
    {
        index = a;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetElementValue()
    {
        // Reads through to the live array, so later writes to that slot are seen here.
        return array.GetValue(index);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetElementValue(object obj)
    {
        array.SetValue(obj, index);
    }

    public override cb CopyFrom(cb value)
    {
        fut(value.fus());

        // Only another reference with the same tag can be copied; any other kind throws.
        if (value.fur() == Tag)
        {
            ArrayElementReference source = (ArrayElementReference)value;

            SetArray(source.GetArray());
            SetIndex(source.GetIndex());
            fti(source.fth());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    public override cb Clone()
    {
        ArrayElementReference copy = new ArrayElementReference();
        copy.SetArray(array);
        copy.SetIndex(index);
        copy.fti(fth());
        copy.fut(fus());

        return copy;
    }

    public override bool ValueEquals(br value)
    {
        ArrayElementReference other = (ArrayElementReference)value;
        // Arrays are compared by reference, so equal contents in separate arrays are not equal.
        // The cast throws if the other value is a different kind.
        return GetIndex() == other.GetIndex() && GetArray() == other.GetArray();
    }
}
