/// <summary>
/// One row of the neighbour congregations CSV export; the headers are the columns the
/// congregations import reads.
/// </summary>
internal sealed class CongregationInfo<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(T0 name, T1 circuit, T2 kingdomHallAddress, T3 weekendMeetingDay, T4 weekendMeetingTime, T5 cobeFirstName, T6 cobeLastName, T7 cobePhone, T8 cobeEmail, T9 ptcFirstName, T10 ptcLastName, T11 ptcPhone, T12 ptcEmail, T13 notes)
{
    public T0 Name => name;
    public T1 Circuit => circuit;
    public T2 KingdomHallAddress => kingdomHallAddress;
    public T3 WeekendMeetingDay => weekendMeetingDay;
    public T4 WeekendMeetingTime => weekendMeetingTime;
    public T5 COBEFirstName => cobeFirstName;
    public T6 COBELastName => cobeLastName;
    public T7 COBEPhone => cobePhone;
    public T8 COBEEmail => cobeEmail;
    public T9 PTCFirstName => ptcFirstName;
    public T10 PTCLastName => ptcLastName;
    public T11 PTCPhone => ptcPhone;
    public T12 PTCEmail => ptcEmail;
    public T13 Notes => notes;
}
