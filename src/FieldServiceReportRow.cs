/// <summary>
/// One row of the field service reports CSV export; the headers match PublisherRecordCSV,
/// which the report import reads.
/// </summary>
internal sealed class FieldServiceReport<T0, T1, T2, T3, T4, T5, T6, T7, T8>(T0 date, T1 firstName, T2 lastName, T3 sharedInMinistry, T4 bibleStudies, T5 ap, T6 hours, T7 credit, T8 remarks)
{
    public T0 Date => date;
    public T1 FirstName => firstName;
    public T2 LastName => lastName;
    public T3 SharedInMinistry => sharedInMinistry;
    public T4 BibleStudies => bibleStudies;
    public T5 AP => ap;
    public T6 Hours => hours;
    public T7 Credit => credit;
    public T8 Remarks => remarks;
}
