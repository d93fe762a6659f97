/// <summary>
/// One row of the neighbour congregations CSV export; the headers are the columns that the
/// congregations import (DynamicCallSites2.LoadPublicSpeakers) reads.
/// </summary>
internal sealed class CongregationInfo<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(T0 name, T1 circuit, T2 kingdomHallAddress, T3 weekendMeetingDay, T4 weekendMeetingTime, T5 cobeFirstName, T6 cobeLastName, T7 cobePhone, T8 cobeEmail, T9 ptcFirstName, T10 ptcLastName, T11 ptcPhone, T12 ptcEmail, T13 notes)
{
    public T0 Congregation_Name => name;
    public T1 Circuit_Name => circuit;
    public T2 Address => kingdomHallAddress;
    public T3 WeekendMeetingDay => weekendMeetingDay;
    public T4 WeekendMeetingTime => weekendMeetingTime;
    public T5 COBE_First_Name => cobeFirstName;
    public T6 COBE_Last_Name => cobeLastName;
    public T7 COBE_Phone => cobePhone;
    public T8 COBE_Email_Address => cobeEmail;
    public T9 PTC_First_Name => ptcFirstName;
    public T10 PTC_Last_Name => ptcLastName;
    public T11 PTC_Phone => ptcPhone;
    public T12 PTC_Email_Address => ptcEmail;
    public T13 Notes => notes;
}
