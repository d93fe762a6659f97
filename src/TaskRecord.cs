/// <summary>
/// One row of the maintenance assignments CSV export; the headers are the columns the
/// maintenance assignments import reads.
/// </summary>
internal sealed class TaskRecord<T0, T1, T2, T3, T4, T5, T6, T7>(T0 date, T1 assignTo, T2 congregation, T3 name, T4 type, T5 maintenanceTaskCategory, T6 maintenanceTaskName, T7 completed)
{
    public T0 Date => date;
    public T1 AssignTo => assignTo;
    public T2 Congregation => congregation;
    public T3 Name => name;
    public T4 Type => type;
    public T5 MaintenanceTaskCategory => maintenanceTaskCategory;
    public T6 MaintenanceTaskName => maintenanceTaskName;
    public T7 Completed => completed;
}
