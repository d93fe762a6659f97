/*
 * Holds 22 values of independent generic types, set once by the constructor and exposed through
 * read-only properties. Two instances are equal when they share type arguments and every field
 * matches under the default comparer. GetHashCode mixes the same fields in the same order, so
 * equal instances hash alike. ToString fills a format string fetched from StringResolver with each
 * field's text. Debugger attributes hide the backing fields and keep the debugger from stepping
 * into the constructor and overrides.
 */
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Type parameter Tn belongs to the nth constructor argument, field and property. Callers must pass
/// values in that exact position, since the compiler checks only types and two same-typed arguments
/// can be swapped unnoticed.
/// </summary>
internal sealed class TerritoryRecord2<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21> {
    /// <summary>
    /// Never keeps each backing field out of debugger variable views, leaving only the matching
    /// property visible.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 territoryID;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 categoryCode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T2 category;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T3 territoryAddressID;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T4 apartmentNumber;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T5 number;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T6 street;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T7 suburb;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T8 postalCode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T9 state;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T10 name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T11 phone;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T12 type;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T13 status;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T14 statusDate;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T15 latitude;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T16 longitude;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T17 language;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T18 notes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T19 notesFromPublisher;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T20 personID;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T21 publisher;
    /// <summary>
    /// Every argument is stored unchanged in the field at the same position; nothing is validated,
    /// and a reference-type argument is kept as the same reference, null included.
    /// </summary>
    [DebuggerHidden]
    public TerritoryRecord2(T0 TerritoryID, T1 CategoryCode, T2 Category, T3 TerritoryAddressID, T4 ApartmentNumber, T5 Number, T6 Street, T7 Suburb, T8 PostalCode, T9 State, T10 Name, T11 Phone, T12 Type, T13 Status, T14 StatusDate, T15 Latitude, T16 Longitude, T17 Language, T18 Notes, T19 NotesFromPublisher, T20 PersonID, T21 Publisher) {
        territoryID = TerritoryID;
        categoryCode = CategoryCode;
        category = Category;
        territoryAddressID = TerritoryAddressID;
        apartmentNumber = ApartmentNumber;
        number = Number;
        street = Street;
        suburb = Suburb;
        postalCode = PostalCode;
        state = State;
        name = Name;
        phone = Phone;
        type = Type;
        status = Status;
        statusDate = StatusDate;
        latitude = Latitude;
        longitude = Longitude;
        language = Language;
        notes = Notes;
        notesFromPublisher = NotesFromPublisher;
        personID = PersonID;
        publisher = Publisher;
    }
    /// <summary>
    /// Properties have getters only and the fields are readonly, so the record cannot change after
    /// construction, though an object a field refers to still can.
    /// </summary>
    public T0 TerritoryID => territoryID;
    public T1 CategoryCode => categoryCode;
    public T2 Category => category;
    public T3 TerritoryAddressID => territoryAddressID;
    public T4 ApartmentNumber => apartmentNumber;
    public T5 Number => number;
    public T6 Street => street;
    public T7 Suburb => suburb;
    public T8 PostalCode => postalCode;
    public T9 State => state;
    public T10 Name => name;
    public T11 Phone => phone;
    public T12 Type => type;
    public T13 Status => status;
    public T14 StatusDate => statusDate;
    public T15 Latitude => latitude;
    public T16 Longitude => longitude;
    public T17 Language => language;
    public T18 Notes => notes;
    public T19 NotesFromPublisher => notesFromPublisher;
    public T20 PersonID => personID;
    public T21 Publisher => publisher;
    /// <summary>
    /// obj must be this exact closed generic type: null, another type or a record with different
    /// type arguments gives false. Fields are then compared in declaration order, stopping at the
    /// first mismatch; the default comparer treats two nulls as equal and uses IEquatable&lt;T&gt;
    /// when the type implements it.
    /// </summary>
    [DebuggerHidden]
    public override bool Equals(object obj) {
        return obj is TerritoryRecord2<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21> other
            && EqualityComparer<T0>.Default.Equals(this.territoryID, other.territoryID)
            && EqualityComparer<T1>.Default.Equals(this.categoryCode, other.categoryCode)
            && EqualityComparer<T2>.Default.Equals(this.category, other.category)
            && EqualityComparer<T3>.Default.Equals(this.territoryAddressID, other.territoryAddressID)
            && EqualityComparer<T4>.Default.Equals(this.apartmentNumber, other.apartmentNumber)
            && EqualityComparer<T5>.Default.Equals(this.number, other.number)
            && EqualityComparer<T6>.Default.Equals(this.street, other.street)
            && EqualityComparer<T7>.Default.Equals(this.suburb, other.suburb)
            && EqualityComparer<T8>.Default.Equals(this.postalCode, other.postalCode)
            && EqualityComparer<T9>.Default.Equals(this.state, other.state)
            && EqualityComparer<T10>.Default.Equals(this.name, other.name)
            && EqualityComparer<T11>.Default.Equals(this.phone, other.phone)
            && EqualityComparer<T12>.Default.Equals(this.type, other.type)
            && EqualityComparer<T13>.Default.Equals(this.status, other.status)
            && EqualityComparer<T14>.Default.Equals(this.statusDate, other.statusDate)
            && EqualityComparer<T15>.Default.Equals(this.latitude, other.latitude)
            && EqualityComparer<T16>.Default.Equals(this.longitude, other.longitude)
            && EqualityComparer<T17>.Default.Equals(this.language, other.language)
            && EqualityComparer<T18>.Default.Equals(this.notes, other.notes)
            && EqualityComparer<T19>.Default.Equals(this.notesFromPublisher, other.notesFromPublisher)
            && EqualityComparer<T20>.Default.Equals(this.personID, other.personID)
            && EqualityComparer<T21>.Default.Equals(this.publisher, other.publisher);
    }
    /// <summary>
    /// Starts from a fixed seed plus the first field's hash, then for each later field multiplies
    /// the running value by -1521134295 and adds that field's hash. In the default unchecked
    /// context the arithmetic wraps on overflow, and the default comparer gives 0 for a null field.
    /// Every field used by Equals takes part, so equal records hash alike. Order matters, so
    /// swapping two same-typed values usually changes the result.
    /// </summary>
    [DebuggerHidden]
    public override int GetHashCode() {
        int hash = 1005130226 + EqualityComparer<T0>.Default.GetHashCode(this.territoryID);
        hash = hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.categoryCode);
        hash = hash * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(this.category);
        hash = hash * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(this.territoryAddressID);
        hash = hash * -1521134295 + EqualityComparer<T4>.Default.GetHashCode(this.apartmentNumber);
        hash = hash * -1521134295 + EqualityComparer<T5>.Default.GetHashCode(this.number);
        hash = hash * -1521134295 + EqualityComparer<T6>.Default.GetHashCode(this.street);
        hash = hash * -1521134295 + EqualityComparer<T7>.Default.GetHashCode(this.suburb);
        hash = hash * -1521134295 + EqualityComparer<T8>.Default.GetHashCode(this.postalCode);
        hash = hash * -1521134295 + EqualityComparer<T9>.Default.GetHashCode(this.state);
        hash = hash * -1521134295 + EqualityComparer<T10>.Default.GetHashCode(this.name);
        hash = hash * -1521134295 + EqualityComparer<T11>.Default.GetHashCode(this.phone);
        hash = hash * -1521134295 + EqualityComparer<T12>.Default.GetHashCode(this.type);
        hash = hash * -1521134295 + EqualityComparer<T13>.Default.GetHashCode(this.status);
        hash = hash * -1521134295 + EqualityComparer<T14>.Default.GetHashCode(this.statusDate);
        hash = hash * -1521134295 + EqualityComparer<T15>.Default.GetHashCode(this.latitude);
        hash = hash * -1521134295 + EqualityComparer<T16>.Default.GetHashCode(this.longitude);
        hash = hash * -1521134295 + EqualityComparer<T17>.Default.GetHashCode(this.language);
        hash = hash * -1521134295 + EqualityComparer<T18>.Default.GetHashCode(this.notes);
        hash = hash * -1521134295 + EqualityComparer<T19>.Default.GetHashCode(this.notesFromPublisher);
        hash = hash * -1521134295 + EqualityComparer<T20>.Default.GetHashCode(this.personID);
        hash = hash * -1521134295 + EqualityComparer<T21>.Default.GetHashCode(this.publisher);
        // For example, if every field hashes to 0, each step only multiplies, so the result
        // depends only on the seed and the number of fields.
        return hash;
    }
    /// <summary>
    /// Array element k is the kth field in declaration order, so the resolved format's placeholders
    /// must follow that order. The ?. operator passes null for a null field, and string.Format
    /// renders a null argument as empty text. A placeholder index above 21 makes string.Format
    /// throw FormatException.
    /// </summary>
    [DebuggerHidden]
    public override string ToString() {
        return string.Format(StringResolver.GetString(-280890144), new object[22] {
            this.territoryID?.ToString(),
            this.categoryCode?.ToString(),
            this.category?.ToString(),
            this.territoryAddressID?.ToString(),
            this.apartmentNumber?.ToString(),
            this.number?.ToString(),
            this.street?.ToString(),
            this.suburb?.ToString(),
            this.postalCode?.ToString(),
            this.state?.ToString(),
            this.name?.ToString(),
            this.phone?.ToString(),
            this.type?.ToString(),
            this.status?.ToString(),
            this.statusDate?.ToString(),
            this.latitude?.ToString(),
            this.longitude?.ToString(),
            this.language?.ToString(),
            this.notes?.ToString(),
            this.notesFromPublisher?.ToString(),
            this.personID?.ToString(),
            this.publisher?.ToString()
        });
    }
}
