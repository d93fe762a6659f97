/*
 * Defines an attribute that stores one byte, placeable once on a class, struct, method, interface
 * or delegate and not inherited by subclasses.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
[Marker]
internal sealed class ByteValueAttribute : Attribute
{
	public readonly byte Value;

	public ByteValueAttribute(byte value)
	{
		Value = value;
	}
}
