using System;

/// <summary>
/// Wraps a block engine and strips type-2 padding from each decoded block; the engine must not
/// report gdf() true, or construction fails.
/// </summary>
internal sealed class PaddedBlockTransform : IRandomTransform, IDisposable
{
    private eb engine;
    private byte[] blockBuffer;
    private readonly int inputBlockSize;
    private readonly int outputBlockSize;

    public PaddedBlockTransform(eb cipher)
    {
        if (cipher == null)
        {
            throw new ArgumentNullException();
        }

        if (cipher.gdf())
        {
            throw new NotSupportedException();
        }

        engine = cipher;
        // One shared scratch buffer sized to the engine block; every decode overwrites it, so
        // calls must not overlap.
        blockBuffer = new byte[cipher.__n9d07c39ca88356602e80bd4f()];
        inputBlockSize = ComputeInputBlockSize();
        outputBlockSize = ComputeOutputBlockSize();
    }

    private int ComputeInputBlockSize()
    {
        return engine.__nd61e6cada161d4248bcf69a2();
    }

    private int ComputeOutputBlockSize()
    {
        // Ten bytes of every block are reserved for the padding header and its filler, so at most
        // block size minus 10 bytes come out.
        return engine.__n9d07c39ca88356602e80bd4f() - 10;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetInputBlockSize()
    {
        return inputBlockSize;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetMaximum()
    {
        return outputBlockSize;
    }

    public int FillRandom(byte[] inBytes, int inOff, int inLen, byte[] outBytes, int outOff, System.Security.Cryptography.RandomNumberGenerator rng)
    {
        return DecodeBlock(inBytes, inOff, inLen, outBytes, outOff, rng);
    }

    private int DecodeBlock(byte[] inBytes, int inOff, int inLen, byte[] outBytes, int outOff, System.Security.Cryptography.RandomNumberGenerator rng)
    {
        int engineBlockSize = engine.__n9d07c39ca88356602e80bd4f();
        var keyBytes = blockBuffer;
        // The engine writes the whole block into the scratch buffer; the first byte is the padding
        // type.
        engine.__n2ca90a03c3ced66837021462(inBytes, inOff, inLen, keyBytes, 0, rng);
        var paddingType = keyBytes[0];
        var paddingInvalid = paddingType != 2;
        // The search starts after the type byte and returns the first zero separator, or -1 when
        // none exists.
        var blockValStart = GetBlockStart(paddingType, keyBytes, 0, engineBlockSize);
        // Moves past the separator; a missing separator yields 0 here, which the check below
        // rejects.
        blockValStart++;

        // Non-short-circuit OR evaluates both conditions every time. Fewer than 8 filler bytes
        // before the separator counts as bad padding.
        if (paddingInvalid | blockValStart < 10)
        {
            throw new InvalidOperationException(StringResolver.GetString(-280914311));
        }

        // Example: a 128-byte block with its separator at index 20 gives a start of 21 and 107
        // payload bytes.
        var blockLength = engineBlockSize - blockValStart;
        Buffer.BlockCopy(
            src: keyBytes,
            srcOffset: blockValStart,
            dst: outBytes,
            dstOffset: outOff,
            count: blockLength);
        return blockLength;
    }

    private static int GetBlockStart(byte type, byte[] block, int blockOffset, int inputLength)
    {
        // The loop stops at offset plus length, so it only scans the first inputLength bytes from
        // the offset.
        for (int i = blockOffset + 1; i != blockOffset + inputLength; i++)
        {
            if (block[i] == 0)
            {
                return i;
            }
        }

        return -1;
    }

    public void Dispose()
    {
        if (engine != null)
        {
            engine.Dispose();
            engine = null;
        }
    }
}
