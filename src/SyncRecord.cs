/*
 * Holds five values of independent generic types as an immutable record with value equality,
 * following the same pattern as PersonRecord2. Equals and GetHashCode read the fields in
 * constructor order, and ToString formats them with a string from StringResolver. The properties
 * use lower-case names, while the backing fields other than recordType carry a Value suffix.
 */
using System;
using System.Collections.Generic;

internal sealed class SyncRecord<T0, T1, T2, T3, T4>
{
	public SyncRecord(T0 recordType, T1 remotePublishedUtc, T2 remotePersonID, T3 remotePersonAndVersion, T4 source)
	{
		this.recordType = recordType;
		this.remotePublishedUtcValue = remotePublishedUtc;
		this.remotePersonIDValue = remotePersonID;
		this.remotePersonAndVersionValue = remotePersonAndVersion;
		this.sourceValue = source;
	}

	public T0 RecordType
	{
		get
		{
			return this.recordType;
		}
	}

	public T1 remotePublishedUtc
	{
		get
		{
			return this.remotePublishedUtcValue;
		}
	}

	public T2 remotePersonID
	{
		get
		{
			return this.remotePersonIDValue;
		}
	}

	public T3 remotePersonAndVersion
	{
		get
		{
			return this.remotePersonAndVersionValue;
		}
	}

	public T4 source
	{
		get
		{
			return this.sourceValue;
		}
	}

	public override bool Equals(object obj)
	{
		// The cast yields null for other types or other type arguments, so Equals returns false
		// for them.
		SyncRecord<T0, T1, T2, T3, T4> other = obj as SyncRecord<T0, T1, T2, T3, T4>;
		return (object)this == (object)other || (other != null && EqualityComparer<T0>.Default.Equals(this.recordType, other.recordType) && EqualityComparer<T1>.Default.Equals(this.remotePublishedUtcValue, other.remotePublishedUtcValue) && EqualityComparer<T2>.Default.Equals(this.remotePersonIDValue, other.remotePersonIDValue) && EqualityComparer<T3>.Default.Equals(this.remotePersonAndVersionValue, other.remotePersonAndVersionValue) && EqualityComparer<T4>.Default.Equals(this.sourceValue, other.sourceValue));
	}

	public override int GetHashCode()
	{
		// Uses the seed -2096757121, then the same multiply-by-(-1521134295)-and-add step for each
		// field. A null field adds 0, so a record whose fields are all null hashes to the seed
		// multiplied four times.
		return ((((-2096757121 + EqualityComparer<T0>.Default.GetHashCode(this.recordType)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.remotePublishedUtcValue)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(this.remotePersonIDValue)) * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(this.remotePersonAndVersionValue)) * -1521134295 + EqualityComparer<T4>.Default.GetHashCode(this.sourceValue);
	}

	public override string ToString()
	{
		// Placeholders 0 through 4 receive recordType, remotePublishedUtc, remotePersonID,
		// remotePersonAndVersion and source, each as text, or as null when the field is null.
		string format = StringResolver.GetString(-280887538);
		T0 recordTypeItem = this.recordType;
		object recordTypeText = (recordTypeItem != null) ? recordTypeItem.ToString() : null;
		T1 publishedItem = this.remotePublishedUtcValue;
		object publishedText = (publishedItem != null) ? publishedItem.ToString() : null;
		T2 personIdItem = this.remotePersonIDValue;
		object personIdText = (personIdItem != null) ? personIdItem.ToString() : null;
		T3 personAndVersionItem = this.remotePersonAndVersionValue;
		object personAndVersionText = (personAndVersionItem != null) ? personAndVersionItem.ToString() : null;
		T4 sourceItem = this.sourceValue;
		return string.Format(null, format, new object[]
		{
			recordTypeText,
			publishedText,
			personIdText,
			personAndVersionText,
			(sourceItem != null) ? sourceItem.ToString() : null
		});
	}

	/// <summary>
	/// The fields are readonly and set only by the constructor, which keeps Equals and GetHashCode
	/// stable after construction.
	/// </summary>
	private readonly T0 recordType;

	private readonly T1 remotePublishedUtcValue;

	private readonly T2 remotePersonIDValue;

	private readonly T3 remotePersonAndVersionValue;

	private readonly T4 sourceValue;
}
