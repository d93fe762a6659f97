/*
 * Keeps four sets of congregation records in observable collections: circuit overseer visit
 * activities, schedules, roles and territories. It also answers whether a maintenance task was
 * completed on a date. For each set, a load method reads records from the data folder through
 * DataService, drops expired ones and adds the rest on the UI dispatcher. Save, delete and change
 * handling share one bookkeeping sequence. They stamp the collection and record timestamps, call
 * ScheduleSync when sharing is on, set SendToApp when the app is on, set a dirty flag and call
 * ScheduleLogWrite. Deletes are soft, so every "List" property filters out records whose Deleted
 * is true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using Models = NWS_Desktop.Models;
using UI_Objects = NWS_Desktop.UI_Objects;

public sealed partial class CongregationDataViewModel: ObservableObject
{
/// <summary>
/// Returns false when no maintenance task has this ID. Otherwise it reports whether any entry in
/// the task's DatesCompleted matches the given date.
/// </summary>
public bool IsTaskCompletedOn(int task, DateTime date)
	{
	Models.MaintenanceTask? t = MaintenanceTasksList.FirstOrDefault(m=>m.ID == task);
	if(t == null)
	return false;
	// The comparison is exact DateTime equality, so a stored value with a time part does not match
	// the same day at midnight.
	return t.DatesCompleted.Any(a=>a == date);
	}
/// <summary>
/// The change notification is raised only when a different collection instance is assigned.
/// </summary>
public ObservableCollection<Models.COVisitActivity> COVisitActivities { get => coVisitActivities; set
{
	if(coVisitActivities != value)
	{
	coVisitActivities = value;
	RaisePropertyChanged(nameof(COVisitActivities));
	}
}
}
/// <summary>
/// Returns the non-deleted activities as a new list in collection order, without sorting, so
/// callers can change it without touching COVisitActivities.
/// </summary>
public List<Models.COVisitActivity> COVisitActivitiesList { get => COVisitActivities.Where(a=>a.Deleted == false).ToList();
}
/// <summary>
/// Returns (true, empty) on success. On any exception it logs the failure and returns false with
/// the exception text. Records added before the failure stay in the collection.
/// </summary>
public (bool Success, string ErrorMessage) LoadCOVisitActivities(bool mergeWithExisting)
	{
	try
	{
	// mergeWithExisting is passed straight to DataService, which decides how the loaded records
	// relate to those already stored.
	List<Models.COVisitActivity> jSONCOVisitActivities = DataService.LoadCoVisitActivities(ProgramConstants.MY_DATA_FOLDER, mergeWithExisting);
	foreach(Models.COVisitActivity item in jSONCOVisitActivities)
	{
	// A record whose expiry date AccessRules.IsValidPastDate accepts is neither added nor
	// subscribed. It is recorded as expired, FlagState35 is set and a log write is scheduled.
	if(AccessRules.IsValidPastDate(item.ExpiryDate))
	{
	DiagnosticLogger.RecordExpiredObject(this, item);
	FlagState35 = true;
	ScheduleLogWrite();
	}
else
{
	DiagnosticLogHelper.RememberRecord(item);
	// The handler is attached before the record enters the collection, so later property edits on
	// it go through the change bookkeeping.
	item.PropertyChanged += PropertyChangeHandler37;
	// Dispatcher.Invoke runs the add synchronously on the UI thread, because the bound collection
	// must be changed there even when loading runs elsewhere.
	Application.Current.Dispatcher.Invoke(()=>{COVisitActivities.Add(item);});
	}
	}

	// The notifications are raised once after the loop rather than for each record.
	RaisePropertyChanged(nameof(COVisitActivities));
	RaisePropertyChanged(nameof(COVisitActivitiesList));
	return (true, string.Empty);
	}
catch(Exception e)
	{
		DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "GP2.Tables.cs:306", ()=>new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(e)), true);
	return (false, $"GP2.Tables.cs:315 {e}");
	}
	}
/// <summary>
/// Adds a new activity and subscribes to its changes. When skipModify is false, it stamps the
/// collection and the record with the same current UTC timestamp, queues a sync if sharing is
/// enabled and sets SendToApp if the app is enabled.
/// </summary>
public void SaveVisitActivity(Models.COVisitActivity a, bool skipModify)
	{
						using (DiagnosticLogHelper.BeginOperation("GP2.Tables.cs:320"))
	{
	DiagnosticLogHelper.RememberRecord(a);
	a.PropertyChanged += PropertyChangeHandler37;
	Application.Current.Dispatcher.Invoke(()=>{COVisitActivities.Add(a);});
	// With skipModify true, the record keeps its own Timestamp and no sync or app flag is set. The
	// record is still flagged dirty, logged and announced below.
	if(skipModify == false)
	{
	DataTimestamps.COVisitActivitiesTimestamp = HelperMethods.GetTimestampUtcNow;
	a.Timestamp = DataTimestamps.COVisitActivitiesTimestamp;
	if(Congregation.CongregationSharingEnabled)
	{
	ScheduleSync();
	}
	if(CongregationApp.AppEnabled)
	{
	a.SendToApp = true;
	}
	}
	FlagState35 = true;
	ScheduleLogWrite();
	// Passes the record's own Deleted value together with skipModify to the change log.
	DiagnosticLogger.RecordObjectChange(this, a, a.Deleted, skipModify, false);
	RaisePropertyChanged(nameof(COVisitActivities));
	RaisePropertyChanged(nameof(COVisitActivitiesList));
}
	}
/// <summary>
/// Runs when a property of a subscribed activity changes. It expects sender to be that
/// COVisitActivity, because the cast and the null-forgiving access fail for any other sender.
/// </summary>
void OnVisitActivityChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
	DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
	Models.COVisitActivity? a = (Models.COVisitActivity?)sender;
	// The collection and the record receive the same timestamp value, because the record copies it
	// from DataTimestamps.
	DataTimestamps.COVisitActivitiesTimestamp = HelperMethods.GetTimestampUtcNow;
	a!.Timestamp = DataTimestamps.COVisitActivitiesTimestamp;
	if(Congregation.CongregationSharingEnabled)
	{
	ScheduleSync();
	}
	if(CongregationApp.AppEnabled)
	{
	a.SendToApp = true;
	}
	FlagState35 = true;
	ScheduleLogWrite();
	RaisePropertyChanged(nameof(COVisitActivities));
	RaisePropertyChanged(nameof(COVisitActivitiesList));
	DiagnosticsReport.COVisitActivity = true;
	}
/// <summary>
/// Soft-deletes the activity with this ID. Nothing happens when no record matches, including one
/// already deleted, because the lookup searches the full collection.
/// </summary>
public void DeleteVisitActivity(int a)
	{
						using (DiagnosticLogHelper.BeginOperation("GP2.Tables.cs:407"))
	{
	Models.COVisitActivity? d = COVisitActivities.FirstOrDefault(i=>i.ID == a);
	if(d != null)
	{
	// One timestamp is captured and used both for the collection stamp and for Delete(t), so the
	// two always agree.
	long t = HelperMethods.GetTimestampUtcNow;
	DataTimestamps.COVisitActivitiesTimestamp = t;
	if(Congregation.CongregationSharingEnabled)
	{
	ScheduleSync();
	}
	if(CongregationApp.AppEnabled)
	{
	d.SendToApp = true;
	}
	// The change is logged with deleted passed as true before Delete runs on the record.
	DiagnosticLogger.RecordObjectChange(this, d, true, false, false);
	d.Delete(t);
	DiagnosticLogHelper.RecordFieldChange(d, "Delete");
	FlagState35 = true;
	ScheduleLogWrite();
	RaisePropertyChanged(nameof(COVisitActivities));
	RaisePropertyChanged(nameof(COVisitActivitiesList));
	}
}
	}
/// <summary>
/// Stamps the collection and every record, deleted ones included, with one shared current
/// timestamp.
/// </summary>
public void UpdateVisitActivityTimestamps()
	{
	DataTimestamps.COVisitActivitiesTimestamp = HelperMethods.GetTimestampUtcNow;
	// ToList iterates over a snapshot, so handlers fired by the Timestamp changes cannot alter the
	// collection being enumerated.
	foreach(Models.COVisitActivity deleteItem in COVisitActivities.ToList())
	{
	deleteItem.Timestamp = DataTimestamps.COVisitActivitiesTimestamp;
	}
	}
/// <summary>
/// Removes every record, soft-deleted ones included. It then sets the collection timestamp to -1
/// when shouldPurge is true and to 0 otherwise.
/// </summary>
public void ClearVisitActivities(bool shouldPurge)
	{
						using (DiagnosticLogHelper.BeginOperation("GP2.Tables.cs:462"))
	{
	COVisitActivities.Clear();
	if(shouldPurge)
	{
	DataTimestamps.COVisitActivitiesTimestamp = -1;
	}
	else
	{
	DataTimestamps.COVisitActivitiesTimestamp = 0;
	}
	FlagState35 = true;
	ScheduleLogWrite();
}
	}
/// <summary>
/// Makes up to 10000 random draws in the range 100000000 to 1000000000. It returns the first ID not
/// used by any activity, deleted ones included, so IDs of soft-deleted records are never reused.
/// </summary>
public int GenerateUniqueVisitActivityId ()
	{
	for (int loopCount = 0; loopCount < 10000; loopCount++) 
	{
		int randomID = RandomSource.Next(100000000, 1000000000);
		if(COVisitActivities.Any(a => a.ID == randomID) == false)
		{
			return randomID;
		}
	}
			// Reached only after all 10000 draws collide with existing IDs.
			throw new InvalidOperationException("GP2.Tables.cs:502");
	}
/// <summary>
/// SchedulesList also gets a notification here because it is derived from Schedules.
/// </summary>
public ObservableCollection<Models.Schedule> Schedules { get => schedules; set
{
	if(schedules != value)
	{
	schedules = value;
	RaisePropertyChanged(nameof(Schedules));
	RaisePropertyChanged(nameof(SchedulesList));
	}
}
}
/// <summary>
/// Non-deleted schedules, ordered by Name.
/// </summary>
public List<Models.Schedule> SchedulesList { get => Schedules.Where(a=>a.Deleted == false).OrderBy(a=>a.Name).ToList();
}
/// <summary>
/// The subset of SchedulesList whose Type is User, so it keeps the Name order.
/// </summary>
public List<Models.Schedule> SchedulesListUser { get => SchedulesList.Where(a=>a.Type == UI_Objects.Enums.CustomScheduleTypes.User).ToList();
}
/// <summary>
/// Uses the same load pattern as the activities, with FlagState36 and the schedule handler.
/// </summary>
public (bool Success, string ErrorMessage) LoadSchedules2(bool mergeWithExisting)
	{
	try
	{
	List<Models.Schedule> jSONSchedules = DataService.LoadSchedules(ProgramConstants.MY_DATA_FOLDER, mergeWithExisting);
	foreach(Models.Schedule item in jSONSchedules)
	{
	if(AccessRules.IsValidPastDate(item.ExpiryDate))
	{
	DiagnosticLogger.RecordExpiredObject(this, item);
	FlagState36 = true;
	ScheduleLogWrite();
	}
else
{
	DiagnosticLogHelper.RememberRecord(item);
	item.PropertyChanged += PropertyChangeHandler38;
	Application.Current.Dispatcher.Invoke(()=>{Schedules.Add(item);});
	}
	}
return (true, string.Empty);
	}
catch(Exception e)
	{
		DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "GP2.Tables.cs:551", ()=>DiagnosticLogHelper.CaptureFailure(e), true);
	return (false, $"GP2.Tables.cs:560 {e}");
	}
	}
/// <summary>
/// Follows the same add and stamp sequence as SaveVisitActivity, and also announces
/// SchedulesListUser because a new user schedule changes it.
/// </summary>
public void SaveSchedule(Models.Schedule a, bool skipModify)
	{
						using (DiagnosticLogHelper.BeginOperation("GP2.Tables.cs:565"))
	{
	DiagnosticLogHelper.RememberRecord(a);
	a.PropertyChanged += PropertyChangeHandler38;
	Application.Current.Dispatcher.Invoke(()=>{Schedules.Add(a);});
	if(skipModify == false)
	{
	DataTimestamps.SchedulesTimestamp = HelperMethods.GetTimestampUtcNow;
	a.Timestamp = DataTimestamps.SchedulesTimestamp;
	if(Congregation.CongregationSharingEnabled)
	{
	ScheduleSync();
	}
	if(CongregationApp.AppEnabled)
	{
	a.SendToApp = true;
	}
	}
	FlagState36 = true;
	ScheduleLogWrite();
	DiagnosticLogger.RecordObjectChange(this, a, a.Deleted, skipModify, false);
	RaisePropertyChanged(nameof(Schedules));
	RaisePropertyChanged(nameof(SchedulesList));
	RaisePropertyChanged(nameof(SchedulesListUser));
}
	}
	/// <summary>
	/// Marks schedule data for writing without changing any timestamp.
	/// </summary>
	internal void MarkSchedulesDirty()
	{
	FlagState36 = true;
	ScheduleLogWrite();
	}
/// <summary>
/// Soft-deletes the schedule with this ID using one shared timestamp. An unknown ID is ignored.
/// </summary>
public void DeleteSchedule(int a)
	{
						using (DiagnosticLogHelper.BeginOperation("GP2.Tables.cs:651"))
	{
	int d = a;
	Models.Schedule? e = Schedules.FirstOrDefault(y=>y.ID == d);
	if(e != null)
	{
	long t = HelperMethods.GetTimestampUtcNow;
	DataTimestamps.SchedulesTimestamp = t;
	if(Congregation.CongregationSharingEnabled)
	{
	ScheduleSync();
	}
	if(CongregationApp.AppEnabled)
	{
	e.SendToApp = true;
	}
	DiagnosticLogger.RecordObjectChange(this, e, true, false, false);
	e.Delete(t);
	DiagnosticLogHelper.RecordFieldChange(e, "Delete");
	FlagState36 = true;
	ScheduleLogWrite();
	RaisePropertyChanged(nameof(Schedules));
	RaisePropertyChanged(nameof(SchedulesList));
	RaisePropertyChanged(nameof(SchedulesListUser));
	}
}
	}
/// <summary>
/// Gives the collection and every schedule, deleted ones included, the same new timestamp.
/// </summary>
public void UpdateScheduleTimestamps2()
	{
	DataTimestamps.SchedulesTimestamp = HelperMethods.GetTimestampUtcNow;
	foreach(Models.Schedule deleteItem in Schedules.ToList())
	{
	deleteItem.Timestamp = DataTimestamps.SchedulesTimestamp;
	}
	}
/// <summary>
/// Clears all schedules. The timestamp becomes -1 when purging and 0 otherwise.
/// </summary>
public void ClearSchedules2(bool shouldPurge)
	{
						using (DiagnosticLogHelper.BeginOperation("GP2.Tables.cs:706"))
	{
	Schedules.Clear();
	if(shouldPurge)
	{
	DataTimestamps.SchedulesTimestamp = -1;
	}
	else
	{
	DataTimestamps.SchedulesTimestamp = 0;
	}
	FlagState36 = true;
	ScheduleLogWrite();
}
	}
/// <summary>
/// Retries random IDs against all schedules, deleted ones included, and throws after 10000
/// collisions.
/// </summary>
public int GenerateUniqueScheduleId ()
	{
	for (int loopCount = 0; loopCount < 10000; loopCount++) 
	{
		int randomID = RandomSource.Next(100000000, 1000000000);
		if(Schedules.Any(a => a.ID == randomID) == false)
		{
			return randomID;
		}
	}
			throw new InvalidOperationException("GP2.Tables.cs:746");
	}
/// <summary>
/// Searches only non-deleted schedules, so a deleted or unknown ID yields an empty string.
/// </summary>
public string GetScheduleName(int a)
	{
	Models.Schedule? d = SchedulesList.FirstOrDefault(i=>i.ID == a);
	if(d == null)
	return string.Empty;
	return d.Name;
	}
/// <summary>
/// RolesList is announced along with Roles because it is derived from it.
/// </summary>
public ObservableCollection<Models.Role> Roles { get => roles; set
{
	if(roles != value)
	{
	roles = value;
	RaisePropertyChanged(nameof(Roles));
	RaisePropertyChanged(nameof(RolesList));
	}
}
}
/// <summary>
/// Roles are shown in ascending Order. Deleted roles are left out.
/// </summary>
public List<Models.Role> RolesList { get => Roles.Where(a=>a.Deleted == false).OrderBy(a=>a.Order).ToList();
}
/// <summary>
/// Uses the same load pattern with FlagState37. This load raises no collection notifications
/// itself.
/// </summary>
public (bool Success, string ErrorMessage) LoadRoles(bool mergeWithExisting)
	{
	try
	{
	List<Models.Role> jSONRoles = DataService.LoadRoles(ProgramConstants.MY_DATA_FOLDER, mergeWithExisting);
	foreach(Models.Role item in jSONRoles)
	{
	if(AccessRules.IsValidPastDate(item.ExpiryDate))
	{
	DiagnosticLogger.RecordExpiredObject(this, item);
	FlagState37 = true;
	ScheduleLogWrite();
	}
else
{
	DiagnosticLogHelper.RememberRecord(item);
	item.PropertyChanged += PropertyChangeHandler39;
	Application.Current.Dispatcher.Invoke(()=>{Roles.Add(item);});
	}
	}

	return (true, string.Empty);
	}
catch(Exception e)
	{
		DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "GP2.Tables.cs:814", ()=>DiagnosticLogHelper.CaptureFailure(e), true);
	return (false, $"GP2.Tables.cs:823 {e}");
	}
	}
public void SaveRole(Models.Role a, bool skipModify)
	{
						using (DiagnosticLogHelper.BeginOperation("GP2.Tables.cs:828"))
	{
	DiagnosticLogHelper.RememberRecord(a);
	a.PropertyChanged += PropertyChangeHandler39;
	Application.Current.Dispatcher.Invoke(()=>{Roles.Add(a);});
	// When a role is added locally, the record is stamped, sharing is queued and SendToApp is
	// set when the app is enabled. Edits made later through OnRoleChanged also set it.
	if(skipModify == false)
	{
	DataTimestamps.RolesTimestamp = HelperMethods.GetTimestampUtcNow;
	a.Timestamp = DataTimestamps.RolesTimestamp;
	if(Congregation.CongregationSharingEnabled)
	{
	ScheduleSync();
	}
	if(CongregationApp.AppEnabled)
	{
	a.SendToApp = true;
	}
	}
	FlagState37 = true;
	ScheduleLogWrite();
	DiagnosticLogger.RecordObjectChange(this, a, a.Deleted, skipModify, false);
	RaisePropertyChanged(nameof(Roles));
	RaisePropertyChanged(nameof(RolesList));
}
	}
/// <summary>
/// Expects sender to be the changed Role. It stamps both timestamps with one value, queues sync and
/// the app flag as enabled, flags roles dirty and marks DiagnosticsReport.PublicSpeakers.
/// </summary>
void OnRoleChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
	DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
	Models.Role? a = (Models.Role?)sender;
	DataTimestamps.RolesTimestamp = HelperMethods.GetTimestampUtcNow;
	a!.Timestamp = DataTimestamps.RolesTimestamp;
	if(Congregation.CongregationSharingEnabled)
	{
	ScheduleSync();
	}
	if(CongregationApp.AppEnabled)
	{
	a.SendToApp = true;
	}
	FlagState37 = true;
	ScheduleLogWrite();
	RaisePropertyChanged(nameof(Roles));
	RaisePropertyChanged(nameof(RolesList));
	DiagnosticsReport.PublicSpeakers = true;
	}
	/// <summary>
	/// Marks role data for writing without changing any timestamp.
	/// </summary>
	internal void MarkRolesDirty()
	{
	FlagState37 = true;
	ScheduleLogWrite();
	}
/// <summary>
/// Soft-deletes the role with this ID using one shared timestamp for the collection and the record.
/// An unknown ID is ignored.
/// </summary>
public void DeleteRole(int a)
	{
						using (DiagnosticLogHelper.BeginOperation("GP2.Tables.cs:901"))
	{
	int d = a;
	Models.Role? e = Roles.FirstOrDefault(y=>y.ID == d);
	if(e != null)
	{
	long t = HelperMethods.GetTimestampUtcNow;
	DataTimestamps.RolesTimestamp = t;
	if(Congregation.CongregationSharingEnabled)
	{
	ScheduleSync();
	}
	if(CongregationApp.AppEnabled)
	{
	e.SendToApp = true;
	}
	DiagnosticLogger.RecordObjectChange(this, e, true, false, false);
	e.Delete(t);
	DiagnosticLogHelper.RecordFieldChange(e, "Delete");
	FlagState37 = true;
	ScheduleLogWrite();
	RaisePropertyChanged(nameof(Roles));
	RaisePropertyChanged(nameof(RolesList));
	}
}
	}
/// <summary>
/// Gives the collection and every role, deleted ones included, the same new timestamp.
/// </summary>
public void UpdateRoleTimestamps()
	{
	DataTimestamps.RolesTimestamp = HelperMethods.GetTimestampUtcNow;
	foreach(Models.Role deleteItem in Roles.ToList())
	{
	deleteItem.Timestamp = DataTimestamps.RolesTimestamp;
	}
	}
/// <summary>
/// Clears all roles. The timestamp becomes -1 when purging and 0 otherwise.
/// </summary>
public void ClearRoles(bool shouldPurge)
	{
						using (DiagnosticLogHelper.BeginOperation("GP2.Tables.cs:992"))
	{
	Roles.Clear();
	if(shouldPurge)
	{
	DataTimestamps.RolesTimestamp = -1;
	}
	else
	{
	DataTimestamps.RolesTimestamp = 0;
	}
	FlagState37 = true;
	ScheduleLogWrite();
}
	}
/// <summary>
/// Retries random IDs against all roles, deleted ones included, and throws after 10000 collisions.
/// </summary>
public int GenerateUniqueRoleId ()
	{
	for (int loopCount = 0; loopCount < 10000; loopCount++) 
	{
		int randomID = RandomSource.Next(100000000, 1000000000);
		if(Roles.Any(a => a.ID == randomID) == false)
		{
			return randomID;
		}
	}
			throw new InvalidOperationException("GP2.Tables.cs:1032");
	}
/// <summary>
/// Looks only at RolesList, so a deleted or unknown role yields an empty string.
/// </summary>
public string GetRoleName(int a)
	{
	Models.Role? d = RolesList.FirstOrDefault(i=>i.ID == a);
	if(d == null)
	return string.Empty;
	return d.Name;
	}
/// <summary>
/// Only Territories itself is announced here, not the lists derived from it.
/// </summary>
public ObservableCollection<Models.Territory> Territories { get => territories; set
{
	if(territories != value)
	{
	territories = value;
	RaisePropertyChanged(nameof(Territories));
	}
}
}
/// <summary>
/// Uncategorised territories come last, because false sorts before true. The rest are ordered by
/// category name, then Number, then Suffix.
/// </summary>
public List<Models.Territory> TerritoriesList { get => Territories.Where(a=>a.Deleted == false).OrderBy(a=>a.CategoryID == 0).ThenBy(a=>GetCategoryDisplayName(a.CategoryID, 0)).ThenBy(a=>a.Number).ThenBy(a=>a.Suffix).ToList();
}
/// <summary>
/// Territories with at least one non-deleted assignment, kept in TerritoriesList order, so deleted
/// territories never appear.
/// </summary>
public List<Models.Territory> TerritoriesListAssigned 
{ 
get
	{
	// A HashSet of assigned territory IDs makes each membership test constant-time instead of
	// rescanning the assignments for every territory.
	HashSet<int> territoryIDsHashSet = new HashSet<int>(TerritoryAssignments.Where(a => a.Deleted == false).Select(a => a.TerritoryID));
	return TerritoriesList.Where(a=>territoryIDsHashSet.Contains(a.ID)).ToList();
	}
}
/// <summary>
/// Uses the same load pattern as the other sets, but marks expired territories through
/// territoriesDirty and announces all three territory properties once at the end.
/// </summary>
public (bool Success, string ErrorMessage) LoadTerritories(bool mergeWithExisting)
	{
	try
	{
	List<Models.Territory> jSONTerritories = DataService.LoadTerritories(ProgramConstants.MY_DATA_FOLDER, mergeWithExisting);
	foreach(Models.Territory item in jSONTerritories)
	{
	if(AccessRules.IsValidPastDate(item.ExpiryDate))
	{
	DiagnosticLogger.RecordExpiredObject(this, item);
	territoriesDirty = true;
	ScheduleLogWrite();
	}
else
{
	DiagnosticLogHelper.RememberRecord(item);
	item.PropertyChanged += PropertyChangeHandler40;
	Application.Current.Dispatcher.Invoke(()=>{Territories.Add(item);});
	}
	}

	RaisePropertyChanged(nameof(Territories));
	RaisePropertyChanged(nameof(TerritoriesList));
	RaisePropertyChanged(nameof(TerritoriesListAssigned));
	return (true, string.Empty);
	}
catch(Exception e)
	{
		DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "GP2.Tables.cs:1099", ()=>DiagnosticLogHelper.CaptureFailure(e), true);
	return (false, $"GP2.Tables.cs:1108 {e}");
	}
	}
}
