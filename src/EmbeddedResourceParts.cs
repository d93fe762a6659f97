using System;
using System.IO;
using System.Security.Cryptography;

// The hidden resource loader's missing parts (see EmbeddedResources, PaddedBlockTransform and
// ArrayElementReference). They decode nothing: the resource comes back as an empty stream and
// reading it leaves the caller's results unset.

/// <summary>Context the loader's serializer is built on.</summary>
internal sealed class bq
{
}

/// <summary>Opens the hidden resource: decodes nothing and gives an empty stream.</summary>
internal static class hd
{
    public static Stream gta(Stream source, byte[] buffer, string key)
    {
        source?.Dispose();
        return new MemoryStream(Array.Empty<byte>(), false);
    }
}

/// <summary>Reads objects out of the hidden resource: decodes nothing and leaves results unset.</summary>
internal sealed class Serializer
{
    private readonly bq context;

    public Serializer(bq context)
    {
        this.context = context;
    }

    public void eyz(Stream stream, string name, object[] results)
    {
    }

    public void Deserialize(Stream stream, string name, object[] results)
    {
        eyz(stream, name, results);
    }
}

/// <summary>A block transform that turns input blocks into output bytes.</summary>
internal interface IRandomTransform
{
    int GetInputBlockSize();

    int GetMaximum();

    int FillRandom(byte[] inBytes, int inOff, int inLen, byte[] outBytes, int outOff, RandomNumberGenerator rng);
}

/// <summary>Block engine a PaddedBlockTransform wraps; no engine is supplied.</summary>
internal abstract class eb : IDisposable
{
    public abstract bool gdf();

    public abstract int __n9d07c39ca88356602e80bd4f();

    public abstract int __nd61e6cada161d4248bcf69a2();

    public abstract void __n2ca90a03c3ced66837021462(byte[] inBytes, int inOff, int inLen, byte[] outBytes, int outOff, RandomNumberGenerator rng);

    public abstract void Dispose();
}

/// <summary>A tagged value the loader copies and clones.</summary>
internal abstract class cb
{
    private readonly int tag;
    private object state;

    protected cb(int tag)
    {
        this.tag = tag;
    }

    public int fur()
    {
        return tag;
    }

    public object fus()
    {
        return state;
    }

    public void fut(object value)
    {
        state = value;
    }

    public abstract cb CopyFrom(cb value);

    public abstract cb Clone();
}

/// <summary>A tagged reference to a stored value.</summary>
internal abstract class br : cb
{
    private object owner;

    protected br(int tag) : base(tag)
    {
    }

    public object fth()
    {
        return owner;
    }

    public void fti(object value)
    {
        owner = value;
    }

    public abstract object GetElementValue();

    public abstract void SetElementValue(object obj);

    public abstract bool ValueEquals(br value);
}

[AttributeUsage(AttributeTargets.Class)]
internal sealed class MarkerAttribute : Attribute
{
}
