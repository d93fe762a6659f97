/*
 * Holds eleven values of independent generic types as an immutable record with value equality. The
 * constructor stores each value once, and Equals and GetHashCode read every field in constructor
 * order. Two records with equal fields therefore compare equal and hash alike, so they can serve
 * as dictionary keys or hash-set entries. ToString passes the same fields, in the same order, to a
 * format string obtained from StringResolver.
 */
using System;
using System.Collections.Generic;

internal sealed class PersonRecord2<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>
{
	/// <summary>
	/// Arguments are stored as given; nulls are accepted, and every member below handles null
	/// fields.
	/// </summary>
	public PersonRecord2(T0 congregation, T1 firstName, T2 lastName, T3 privilege, T4 phoneHome, T5 phoneMobile, T6 email, T7 publicTalksCanGive, T8 publicNotes, T9 awayFrequencyPeriod, T10 awayFrequencyType)
	{
		this.congregation = congregation;
		this.firstName = firstName;
		this.lastName = lastName;
		this.privilege = privilege;
		this.phoneHome = phoneHome;
		this.phoneMobile = phoneMobile;
		this.email = email;
		this.publicTalksCanGive = publicTalksCanGive;
		this.publicNotes = publicNotes;
		this.awayFrequencyPeriod = awayFrequencyPeriod;
		this.awayFrequencyType = awayFrequencyType;
	}

	public T0 Congregation
	{
		get
		{
			return this.congregation;
		}
	}

	public T1 FirstName
	{
		get
		{
			return this.firstName;
		}
	}

	public T2 LastName
	{
		get
		{
			return this.lastName;
		}
	}

	public T3 Privilege
	{
		get
		{
			return this.privilege;
		}
	}

	public T4 PhoneHome
	{
		get
		{
			return this.phoneHome;
		}
	}

	public T5 PhoneMobile
	{
		get
		{
			return this.phoneMobile;
		}
	}

	public T6 Email
	{
		get
		{
			return this.email;
		}
	}

	public T7 PublicTalksCanGive
	{
		get
		{
			return this.publicTalksCanGive;
		}
	}

	public T8 PublicNotes
	{
		get
		{
			return this.publicNotes;
		}
	}

	public T9 AwayFrequencyPeriod
	{
		get
		{
			return this.awayFrequencyPeriod;
		}
	}

	public T10 AwayFrequencyType
	{
		get
		{
			return this.awayFrequencyType;
		}
	}

	public override bool Equals(object obj)
	{
		// The as cast yields null for any other type, including a PersonRecord2 with different
		// type arguments, so such objects compare unequal.
		PersonRecord2<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> other = obj as PersonRecord2<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>;
		// The same reference returns true at once. Otherwise the fields are compared with each
		// type's default comparer in constructor order, stopping at the first mismatch, and two
		// null fields count as equal.
		return (object)this == (object)other || (other != null && EqualityComparer<T0>.Default.Equals(this.congregation, other.congregation) && EqualityComparer<T1>.Default.Equals(this.firstName, other.firstName) && EqualityComparer<T2>.Default.Equals(this.lastName, other.lastName) && EqualityComparer<T3>.Default.Equals(this.privilege, other.privilege) && EqualityComparer<T4>.Default.Equals(this.phoneHome, other.phoneHome) && EqualityComparer<T5>.Default.Equals(this.phoneMobile, other.phoneMobile) && EqualityComparer<T6>.Default.Equals(this.email, other.email) && EqualityComparer<T7>.Default.Equals(this.publicTalksCanGive, other.publicTalksCanGive) && EqualityComparer<T8>.Default.Equals(this.publicNotes, other.publicNotes) && EqualityComparer<T9>.Default.Equals(this.awayFrequencyPeriod, other.awayFrequencyPeriod) && EqualityComparer<T10>.Default.Equals(this.awayFrequencyType, other.awayFrequencyType));
	}

	public override int GetHashCode()
	{
		// Starts from a fixed seed, and for each field in order multiplies the running value by
		// -1521134295 and adds that field's hash, with a null field adding 0. Because a multiply
		// falls between fields, swapping the values of firstName and lastName usually changes the
		// result. In an unchecked context, overflow simply wraps.
		return ((((((((((1234003068 + EqualityComparer<T0>.Default.GetHashCode(this.congregation)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.firstName)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(this.lastName)) * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(this.privilege)) * -1521134295 + EqualityComparer<T4>.Default.GetHashCode(this.phoneHome)) * -1521134295 + EqualityComparer<T5>.Default.GetHashCode(this.phoneMobile)) * -1521134295 + EqualityComparer<T6>.Default.GetHashCode(this.email)) * -1521134295 + EqualityComparer<T7>.Default.GetHashCode(this.publicTalksCanGive)) * -1521134295 + EqualityComparer<T8>.Default.GetHashCode(this.publicNotes)) * -1521134295 + EqualityComparer<T9>.Default.GetHashCode(this.awayFrequencyPeriod)) * -1521134295 + EqualityComparer<T10>.Default.GetHashCode(this.awayFrequencyType);
	}

	public override string ToString()
	{
		// The format's placeholders 0 through 10 receive the fields in constructor order, from
		// congregation first to awayFrequencyType last.
		string format = StringResolver.GetString(-280903479);
		T0 congregationValue = this.congregation;
		// A field becomes text only when it is non-null; a null field passes null, which
		// string.Format renders as an empty string.
		object congregationText = (congregationValue != null) ? congregationValue.ToString() : null;
		T1 firstNameValue = this.firstName;
		object firstNameText = (firstNameValue != null) ? firstNameValue.ToString() : null;
		T2 lastNameValue = this.lastName;
		object lastNameText = (lastNameValue != null) ? lastNameValue.ToString() : null;
		T3 privilegeValue = this.privilege;
		object privilegeText = (privilegeValue != null) ? privilegeValue.ToString() : null;
		T4 phoneHomeValue = this.phoneHome;
		object phoneHomeText = (phoneHomeValue != null) ? phoneHomeValue.ToString() : null;
		T5 phoneMobileValue = this.phoneMobile;
		object phoneMobileText = (phoneMobileValue != null) ? phoneMobileValue.ToString() : null;
		T6 emailValue = this.email;
		object emailText = (emailValue != null) ? emailValue.ToString() : null;
		T7 publicTalksCanGiveValue = this.publicTalksCanGive;
		object publicTalksCanGiveText = (publicTalksCanGiveValue != null) ? publicTalksCanGiveValue.ToString() : null;
		T8 publicNotesValue = this.publicNotes;
		object publicNotesText = (publicNotesValue != null) ? publicNotesValue.ToString() : null;
		T9 awayFrequencyPeriodValue = this.awayFrequencyPeriod;
		object awayFrequencyPeriodText = (awayFrequencyPeriodValue != null) ? awayFrequencyPeriodValue.ToString() : null;
		T10 awayFrequencyTypeValue = this.awayFrequencyType;
		// awayFrequencyType is converted inline inside the array rather than through its own text
		// variable, with the same null rule.
		return string.Format(null, format, new object[]
		{
			congregationText,
			firstNameText,
			lastNameText,
			privilegeText,
			phoneHomeText,
			phoneMobileText,
			emailText,
			publicTalksCanGiveText,
			publicNotesText,
			awayFrequencyPeriodText,
			(awayFrequencyTypeValue != null) ? awayFrequencyTypeValue.ToString() : null
		});
	}

	/// <summary>
	/// All fields are readonly and set only in the constructor, so the hash code stays stable for
	/// as long as the record sits in a hashed collection.
	/// </summary>
	private readonly T0 congregation;

	private readonly T1 firstName;

	private readonly T2 lastName;

	private readonly T3 privilege;

	private readonly T4 phoneHome;

	private readonly T5 phoneMobile;

	private readonly T6 email;

	private readonly T7 publicTalksCanGive;

	private readonly T8 publicNotes;

	private readonly T9 awayFrequencyPeriod;

	private readonly T10 awayFrequencyType;
}
