/// <summary>
/// One row of the emergency contacts CSV export; the headers are the columns the emergency
/// contacts import reads.
/// </summary>
internal sealed class PublisherRecord2<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(T0 publisherID, T1 publisherFirstName, T2 publisherLastName, T3 id, T4 congregationPersonID, T5 order, T6 name, T7 email, T8 mobile, T9 phone, T10 relationship, T11 notes)
{
    public T0 PublisherID => publisherID;
    public T1 PublisherFirstName => publisherFirstName;
    public T2 PublisherLastName => publisherLastName;
    public T3 ID => id;
    public T4 CongregationPersonID => congregationPersonID;
    public T5 Order => order;
    public T6 Name => name;
    public T7 Email => email;
    public T8 Mobile => mobile;
    public T9 Phone => phone;
    public T10 Relationship => relationship;
    public T11 Notes => notes;
}
