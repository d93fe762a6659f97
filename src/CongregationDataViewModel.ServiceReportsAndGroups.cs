using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;

public sealed partial class CongregationDataViewModel : ObservableObject
{
	/// <summary>
	/// Gets the congregation field service reports list of the congregation manager.
	/// </summary>
	public List<CongregationFieldServiceReport> CongregationFieldServiceReportsList
	{
		get
		{
			// Newest first. The list is rebuilt on every get, so callers only see changes after
			// RaisePropertyChanged.
			return CongregationFieldServiceReports.OrderByDescending((CongregationFieldServiceReport a) =>
				a.Date
			).ToList();
		}
	}

	/// <summary>
	/// Deletes expired congregation field service reports and loads valid ones into the collection
	/// </summary>
	/// <param name="useZipFile">Whether to load from zip archive</param>
	/// <returns>Success status and error message</returns>
	public (bool success, string message) LoadFieldServiceReports(bool useZipFile)
	{
		try
		{
			List<CongregationFieldServiceReport> items;
			items = DataService.LoadFieldServiceReports(ProgramConstants.MY_DATA_FOLDER, useZipFile);
			foreach (CongregationFieldServiceReport item in items.ToList())
			{
				// An expired report is left out of the collection, and the flag is set so that the
				// next write stores the data without it.
				if (AccessRules.IsValidPastDate(item.ExpiryDate))
				{
					DiagnosticLogger.RecordExpiredObject(this, item);
					FlagState06 = true;
					ScheduleLogWrite();
					continue;
				}
				DiagnosticLogHelper.RememberRecord(item);
				item.PropertyChanged += PropertyChangeHandler15;
				// The ObservableCollection is bound to the UI, so it is changed on the dispatcher
				// thread even when loading runs on a background thread.
				Application.Current.Dispatcher.Invoke(delegate
				{
					CongregationFieldServiceReports.Add(item);
				});
				// A record converted from the legacy format marks the data for writing, so it is
				// stored again in the current format.
				if (item.WasLegacyConverted)
				{
					FlagState06 = true;
					ScheduleLogWrite();
				}
			}
			RaisePropertyChanged("CongregationFieldServiceReportsList");
			return (success: true, message: string.Empty);
		}
		catch (Exception e)
		{
			// Reports added before the failure stay in the collection.
			DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "auw.syp[0x01]", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(e)), true);
			return (success: false, message: "LoadCongregationFieldServiceReports: " + e);
		}
	}

	/// <summary>
	/// Creates new congregation field service report and adds it to the collection
	/// </summary>
	/// <param name="item">Report to create</param>
	/// <param name="sendsToApp">Whether to send to app</param>
	public void SaveFieldServiceReport(CongregationFieldServiceReport item, bool sendsToApp)
	{
		using (DiagnosticLogHelper.BeginOperation("CreateCongregationFieldServiceReport"))
		{
			// A new report gets its ID here, so the screen's Create, the Sample and the importer key
			// theirs alike; a restored or synced report keeps its own.
			if (item.ID == 0)
			{
				item.ID = GenerateUniqueFieldServiceReportId();
			}
			DiagnosticLogHelper.RememberRecord(item);
			item.PropertyChanged += PropertyChangeHandler15;
			Application.Current.Dispatcher.Invoke(delegate
			{
				CongregationFieldServiceReports.Add(item);
			});
			// A record that came from the app is neither timestamped nor synced here. The flag and
			// the log entry below apply in both cases.
			if (!sendsToApp)
			{
				DataTimestamps.CongregationFieldServiceReportsTimestamp = HelperMethods.GetTimestampUtcNow;
				item.Timestamp = DataTimestamps.CongregationFieldServiceReportsTimestamp;
				if (Congregation.CongregationSharingEnabled)
				{
					ScheduleSync();
				}
			}
			// The groups are marked for writing whether or not the record came from the app.
			FlagState06 = true;
			ScheduleLogWrite();
			DiagnosticLogger.RecordObjectChange(this, item, false, sendsToApp);
			RaisePropertyChanged("CongregationFieldServiceReportsList");
		}
	}

	public int GenerateUniqueFieldServiceReportId()
	{
		for (int i = 0; i < 10000; i++)
		{
			int newID = RandomSource.Next(100000000, 1000000000);
			if (!CongregationFieldServiceReports.Any(a => a.ID == newID))
			{
				return newID;
			}
		}
		throw new InvalidOperationException("No field service report id available after 10000 attempts");
	}

	/// <summary>
	/// Deletes congregation field service report by marking it deleted with timestamp
	/// </summary>
	/// <param name="item">Report to delete</param>
	public void DeleteFieldServiceReport(CongregationFieldServiceReport item)
	{
		using (DiagnosticLogHelper.BeginOperation("DeleteCongregationFieldServiceReport"))
		{
			if (item != null)
			{
				// The collection timestamp and the item timestamp get the same value, so the
				// record matches the collection change.
				long num = HelperMethods.GetTimestampUtcNow;
				DataTimestamps.CongregationFieldServiceReportsTimestamp = num;
				item.Timestamp = num;
				if (Congregation.CongregationSharingEnabled)
				{
					ScheduleSync();
				}
				DiagnosticLogger.RecordObjectChange(this, item, true);
				// Reports are removed outright. Groups, by contrast, are only marked deleted and
				// stay in their collections.
				CongregationFieldServiceReports.Remove(item);
				FlagState06 = true;
				ScheduleLogWrite();
				RaisePropertyChanged("CongregationFieldServiceReportsList");
				RaisePropertyChanged("congregationFieldServiceReportsListWithNone");
			}
		}
	}

	/// <summary>
	/// Occurs when a property value changes for a congregation field service report object (record modified)
	/// </summary>
	/// <param name="sender">The sender causing the event</param>
	/// <param name="e">The property changed args</param>
	private void OnFieldServiceReportPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
		CongregationFieldServiceReport obj = (CongregationFieldServiceReport)sender;
		DataTimestamps.CongregationFieldServiceReportsTimestamp = HelperMethods.GetTimestampUtcNow;
		obj.Timestamp = DataTimestamps.CongregationFieldServiceReportsTimestamp;
		if (Congregation.CongregationSharingEnabled)
		{
			ScheduleSync();
		}
		FlagState06 = true;
		ScheduleLogWrite();
	}

	/// <summary>
	/// Sets all the timestamps of the congregation field service reports to the current timestamp
	/// </summary>
	public void TouchFieldServiceReports()
	{
		DataTimestamps.CongregationFieldServiceReportsTimestamp = HelperMethods.GetTimestampUtcNow;
		// Runs over a copy, since setting Timestamp may raise PropertyChanged handlers while
		// iterating.
		foreach (CongregationFieldServiceReport item in CongregationFieldServiceReports.ToList())
		{
			item.Timestamp = DataTimestamps.CongregationFieldServiceReportsTimestamp;
		}
	}

	/// <summary>
	/// Clears the congregation field service reports (optionally to be updated at next load)
	/// </summary>
	/// <param name="logically">Whether to logically delete</param>
	public void ClearFieldServiceReports(bool logically)
	{
		using (DiagnosticLogHelper.BeginOperation("ClearCongregationFieldServiceReports"))
		{
			CongregationFieldServiceReports.Clear();
			if (logically)
			{
				// A logical clear writes -1 and a plain clear writes 0, so the two cases remain
				// distinguishable afterwards.
				DataTimestamps.CongregationFieldServiceReportsTimestamp = -1L;
			}
			else
			{
				DataTimestamps.CongregationFieldServiceReportsTimestamp = 0L;
			}
			FlagState06 = true;
			ScheduleLogWrite();
		}
	}

	/// <summary>
	/// Gets or sets the field service groups and its updates for the UI listbox control.
	/// </summary>
	public ObservableCollection<FieldServiceGroup> FieldServiceGroups
	{
		get
		{
			return fieldServiceGroups;
		}
		set
		{
			if (fieldServiceGroups != value)
			{
				fieldServiceGroups = value;
				RaisePropertyChanged("FieldServiceGroups");
			}
		}
	}

	/// <summary>
	/// Gets the field service groups list.
	/// </summary>
	public List<FieldServiceGroup> FieldServiceGroupsList
	{
		get
		{
			// Deleted groups are left out, and the rest are sorted by Name. Every list variant
			// below builds on this one.
			return (from a in FieldServiceGroups.Where((FieldServiceGroup a) =>
			!a.Deleted)
			orderby a.Name
			select a).ToList();
		}
	}

	/// <summary>
	/// Gets the field service groups list with all no unassigned.
	/// </summary>
	public List<FieldServiceGroup> FieldServiceGroupsListWithAllNoUnassigned
	{
		get
		{
			// ID -1 is the "All groups" entry. It is not a real group and exists only in this
			// list.
			return FieldServiceGroupsList.Prepend(new FieldServiceGroup
			{
				ID = -1,
				Name = ProgramUI.AllGroups
			}).ToList();
		}
	}

	/// <summary>
	/// Gets the field service groups list with unassigned.
	/// </summary>
	public List<FieldServiceGroup> FieldServiceGroupsListWithUnassigned
	{
		get
		{
			// ID 0 is the "Unassigned" entry. It is the same value that DeleteFieldServiceGroup
			// writes into a person's group ID.
			return FieldServiceGroupsList.Append(new FieldServiceGroup
			{
				ID = 0,
				Name = ProgramUI.Unassigned
			}).ToList();
		}
	}

	/// <summary>
	/// Gets the field service groups list with unassigned (at start).
	/// </summary>
	public List<FieldServiceGroup> FieldServiceGroupsListWithUnassignedAtStart
	{
		get
		{
			return FieldServiceGroupsList.Prepend(new FieldServiceGroup
			{
				ID = 0,
				Name = ProgramUI.Unassigned
			}).ToList();
		}
	}

	/// <summary>
	/// Gets the field service groups list with all (at start) and unassigned (at end).
	/// </summary>
	public List<FieldServiceGroup> FieldServiceGroupsListWithAll
	{
		get
		{
			FieldServiceGroup obj = new FieldServiceGroup
			{
				ID = -1,
				Name = ProgramUI.AllGroups
			};
			// "All groups" goes first and "Unassigned" goes last, around the sorted groups.
			return FieldServiceGroupsList.Prepend(obj).Append(new FieldServiceGroup
			{
				ID = 0,
				Name = ProgramUI.Unassigned
			}).ToList();
		}
	}

	/// <summary>
	/// Gets the field service groups with none.
	/// </summary>
	public List<FieldServiceGroup> FieldServiceGroupsWithNone
	{
		get
		{
			// Uses ID -1 like the "All groups" entry, but with the "None" label.
			return FieldServiceGroupsList.Prepend(new FieldServiceGroup
			{
				ID = -1,
				Name = ProgramUI.None
			}).ToList();
		}
	}

	/// <summary>
	/// Deletes expired field service groups and loads valid ones into the collection
	/// </summary>
	/// <param name="useZipFile">Whether to load from zip archive</param>
	/// <returns>Success status and error message</returns>
	public (bool success, string message) LoadFieldServiceGroups(bool useZipFile)
	{
		try
		{
			List<FieldServiceGroup> items = DataService.LoadFieldServiceGroups(ProgramConstants.MY_DATA_FOLDER, useZipFile);
			foreach (FieldServiceGroup item in items)
			{
				if (AccessRules.IsValidPastDate(item.ExpiryDate))
				{
					DiagnosticLogger.RecordExpiredObject(this, item);
					FlagState07 = true;
					ScheduleLogWrite();
					continue;
				}
				DiagnosticLogHelper.RememberRecord(item);
				item.PropertyChanged += PropertyChangeHandler08;
				Application.Current.Dispatcher.Invoke(delegate
				{
					FieldServiceGroups.Add(item);
				});
			}
			return (success: true, message: string.Empty);
		}
		catch (Exception e)
		{
			DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "auw.syv[0x01]", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(e)), true);
			return (success: false, message: "LoadFieldServiceGroups: " + e);
		}
	}

	/// <summary>
	/// Creates new field service group and adds it to the collection
	/// </summary>
	/// <param name="item">Group to create</param>
	/// <param name="sendsToApp">Whether to send to app</param>
	public void SaveFieldServiceGroup(FieldServiceGroup item, bool sendsToApp)
	{
		using (DiagnosticLogHelper.BeginOperation("CreateFieldServiceGroup"))
		{
			DiagnosticLogHelper.RememberRecord(item);
			item.PropertyChanged += PropertyChangeHandler08;
			Application.Current.Dispatcher.Invoke(delegate
			{
				FieldServiceGroups.Add(item);
			});
			if (!sendsToApp)
			{
				DataTimestamps.FieldServiceGroupsTimestamp = HelperMethods.GetTimestampUtcNow;
				item.Timestamp = DataTimestamps.FieldServiceGroupsTimestamp;
				if (Congregation.CongregationSharingEnabled)
				{
					ScheduleSync();
				}
			}
			FlagState07 = true;
			ScheduleLogWrite();
			DiagnosticLogger.RecordObjectChange(this, item, item.Deleted, sendsToApp);
			RaisePropertyChanged("FieldServiceGroups");
			RaisePropertyChanged("FieldServiceGroupsList");
			RaisePropertyChanged("FieldServiceGroupsListWithUnassigned");
			RaisePropertyChanged("FieldServiceGroupsListWithAll");
			RaisePropertyChanged("FieldServiceGroupsWithNone");
			RaisePropertyChanged("FieldServiceGroupsListWithAllNoUnassigned");
			RaisePropertyChanged("FieldServiceGroupsListWithUnassignedAtStart");
			RaiseLanguageProperties();
		}
	}

	/// <summary>
	/// Occurs when a property value changes for a field service group object (record modified)
	/// </summary>
	/// <param name="sender">The sender causing the event</param>
	/// <param name="e">The property changed args</param>
	private void OnFieldServiceGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
		FieldServiceGroup obj = (FieldServiceGroup)sender;
		DataTimestamps.FieldServiceGroupsTimestamp = HelperMethods.GetTimestampUtcNow;
		obj.Timestamp = DataTimestamps.FieldServiceGroupsTimestamp;
		if (Congregation.CongregationSharingEnabled)
		{
			ScheduleSync();
		}
		// With the app enabled, the changed group is queued for the app.
		if (CongregationApp.AppEnabled)
		{
			obj.SendToApp = true;
		}
		FlagState07 = true;
		ScheduleLogWrite();
		// A change of Color alone does not refresh the language lists.
		if (e.PropertyName != "Color")
		{
			RaiseLanguageProperties();
		}
	}

	/// <summary>
	/// Marks the field service groups for the next write without changing any timestamp.
	/// </summary>
	internal void MarkGroupsDirty()
	{
		FlagState07 = true;
		ScheduleLogWrite();
	}

	/// <summary>
	/// Deletes group, updates timestamps, resets assigned groups, and notifies changes
	/// </summary>
	/// <param name="id">Group ID to delete</param>
	public void DeleteFieldServiceGroup(int id)
	{
		using (DiagnosticLogHelper.BeginOperation("DeleteFieldServiceGroup"))
		{
			// The search covers deleted groups as well. Deleting one again stamps it with a new
			// time.
			FieldServiceGroup fieldServiceGroup = FieldServiceGroups.FirstOrDefault((FieldServiceGroup a) => a.ID == id);
			if (fieldServiceGroup != null)
			{
				long num = HelperMethods.GetTimestampUtcNow;
				DataTimestamps.FieldServiceGroupsTimestamp = num;
				if (Congregation.CongregationSharingEnabled)
				{
					ScheduleSync();
				}
				// People in the deleted group fall back to 0, which is the "Unassigned" ID.
				foreach (Person item in PersonsListHere.Where((Person a) => a.FieldServiceGroupID == id))
				{
					item.FieldServiceGroupID = 0;
				}
				if (CongregationApp.AppEnabled)
				{
					fieldServiceGroup.SendToApp = true;
				}
				DiagnosticLogger.RecordObjectChange(this, fieldServiceGroup, true);
				// The group is soft-deleted with the same timestamp that was given to the
				// collection.
				fieldServiceGroup.Delete(num);
				DiagnosticLogHelper.RecordFieldChange(fieldServiceGroup, "DeletedTimestamp");
				FlagState07 = true;
				ScheduleLogWrite();
				RaisePropertyChanged("FieldServiceGroups");
				RaisePropertyChanged("FieldServiceGroupsList");
				RaisePropertyChanged("FieldServiceGroupsListWithUnassigned");
				RaisePropertyChanged("FieldServiceGroupsListWithAll");
				RaisePropertyChanged("FieldServiceGroupsWithNone");
				RaisePropertyChanged("FieldServiceGroupsListWithAllNoUnassigned");
				RaisePropertyChanged("FieldServiceGroupsListWithUnassignedAtStart");
				RaiseLanguageProperties();
			}
		}
	}

	/// <summary>
	/// Sets all the timestamps of the field service groups to the current timestamp
	/// </summary>
	public void TouchFieldServiceGroups()
	{
		DataTimestamps.FieldServiceGroupsTimestamp = HelperMethods.GetTimestampUtcNow;
		foreach (FieldServiceGroup item in FieldServiceGroups.ToList())
		{
			item.Timestamp = DataTimestamps.FieldServiceGroupsTimestamp;
		}
	}

	/// <summary>
	/// Clears the field service groups (optionally to be updated at next load)
	/// </summary>
	/// <param name="logically">Whether to logically delete</param>
	public void ClearFieldServiceGroups(bool logically)
	{
		using (DiagnosticLogHelper.BeginOperation("ClearFieldServiceGroups"))
		{
			FieldServiceGroups.Clear();
			if (logically)
			{
				DataTimestamps.FieldServiceGroupsTimestamp = -1L;
			}
			else
			{
				DataTimestamps.FieldServiceGroupsTimestamp = 0L;
			}
			FlagState07 = true;
			ScheduleLogWrite();
		}
	}

	/// <summary>
	/// Gets an unused (unique) random ID
	/// </summary>
	/// <exception cref="InvalidOperationException">Couldn't find new ID</exception>
	/// <returns>Group ID number</returns>
	public int NextFreeGroupId()
	{
		for (int i = 0; i < 10000; i++)
		{
			// IDs are drawn from 100000000 to 999999999, since the upper bound of Next is
			// exclusive. They are always nine digits, so they can never clash with the -2, -1 and
			// 0 entries that the lists below insert.
			int num = RandomSource.Next(100000000, 1000000000);
			// Deleted groups are checked too, because deletion keeps them in the collection, so a
			// deleted group's ID is never handed out again.
			if (!FieldServiceGroups.Any((FieldServiceGroup a) => a.ID == num))
			{
				return num;
			}
		}
		// Thrown only after 10000 random draws all hit an existing ID.
		throw new InvalidOperationException("auw.szc[0x02]");
	}

	/// <summary>
	/// Gets the name by id.
	/// </summary>
	/// <returns>The name by id.</returns>
	/// <param name="id">ID.</param>
	public string GetFieldServiceGroupName(int id)
	{
		// Searches only non-deleted groups, so a deleted or unknown ID gives an empty string.
		FieldServiceGroup fieldServiceGroup = FieldServiceGroupsList.FirstOrDefault((FieldServiceGroup a) => a.ID == id);
		if (fieldServiceGroup != null)
		{
			return fieldServiceGroup.Name;
		}
		return string.Empty;
	}

	/// <summary>
	/// Gets or sets the other groups and its updates for the UI listbox control.
	/// </summary>
	public ObservableCollection<OtherGroup> OtherGroups
	{
		get
		{
			return otherGroups;
		}
		set
		{
			if (otherGroups != value)
			{
				otherGroups = value;
				RaisePropertyChanged("OtherGroups");
			}
		}
	}

	/// <summary>
	/// Gets the other groups list.
	/// </summary>
	public List<OtherGroup> OtherGroupsList
	{
		get
		{
			// Deleted groups are filtered out. The rest keep the collection's order and are not
			// sorted.
			return OtherGroups.Where((OtherGroup a) =>
			!a.Deleted).ToList();
		}
	}

	/// <summary>
	/// Gets the other groups list with everyone ("Everyone").
	/// </summary>
	public List<OtherGroup> OtherGroupsWithEveryone
	{
		get
		{
			return OtherGroupsList.Prepend(new OtherGroup
			{
				ID = -1,
				Name = ProgramUI.Everyone
			}).ToList();
		}
	}

	/// <summary>
	/// Deletes expired other groups and loads valid ones into the collection
	/// </summary>
	/// <param name="useZipFile">Whether to load from zip archive</param>
	/// <returns>Success status and error message</returns>
	public (bool success, string message) LoadOtherGroups(bool useZipFile)
	{
		try
		{
			var list = DataService.LoadOtherGroups(ProgramConstants.MY_DATA_FOLDER, useZipFile);
			foreach (OtherGroup item in list)
			{
				if (AccessRules.IsValidPastDate(item.ExpiryDate))
				{
					DiagnosticLogger.RecordExpiredObject(this, item);
					FlagState08 = true;
					ScheduleLogWrite();
					continue;
				}
				DiagnosticLogHelper.RememberRecord(item);
				item.PropertyChanged += PropertyChangeHandler09;
				Application.Current.Dispatcher.Invoke(delegate
				{
					OtherGroups.Add(item);
				});
				if (item.WasLegacyConverted)
				{
					FlagState08 = true;
					ScheduleLogWrite();
				}
			}
			bool item2 = false;
			string message = string.Empty;
			// Language settings are loaded only after every other group has been added. If they
			// fail, the load reports failure, but the groups stay loaded.
			var (item3, message2) = LoadLanguageSettings();
			item2 = item3;
			message = message2;
			if (!item2)
			{
				return (success: item2, message: "Error initializing congregation languages: " + Environment.NewLine + message);
			}
			return (success: true, message: string.Empty);
		}
		catch (Exception ex)
		{
			DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "auw.sze[0x01]", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
			return (success: false, message: "LoadOtherGroups: " + ex);
		}
	}

	/// <summary>
	/// Creates new other group and adds it to the collection
	/// </summary>
	/// <param name="item">Group to create</param>
	/// <param name="sendsToApp">Whether to send to app</param>
	public void SaveOtherGroup(OtherGroup item, bool sendsToApp)
	{
		using (DiagnosticLogHelper.BeginOperation("CreateOtherGroup"))
		{
			DiagnosticLogHelper.RememberRecord(item);
			item.PropertyChanged += PropertyChangeHandler09;
			Application.Current.Dispatcher.Invoke(delegate
			{
				OtherGroups.Add(item);
			});
			if (!sendsToApp)
			{
				DataTimestamps.OtherGroupsTimestamp = HelperMethods.GetTimestampUtcNow;
				item.Timestamp = DataTimestamps.OtherGroupsTimestamp;
				if (Congregation.CongregationSharingEnabled)
				{
					ScheduleSync();
				}
			}
			// The deletion state is logged as it is on the new item.
			DiagnosticLogger.RecordObjectChange(this, item, item.Deleted, sendsToApp);
			FlagState08 = true;
			ScheduleLogWrite();
			RaisePropertyChanged("OtherGroups");
			RaisePropertyChanged("OtherGroupsList");
		}
	}

	/// <summary>
	/// Occurs when a property value changes for an other group object (record modified)
	/// </summary>
	/// <param name="sender">The sender causing the event</param>
	/// <param name="e">The property changed args</param>
	private void OnOtherGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
		OtherGroup obj = (OtherGroup)sender;
		DataTimestamps.OtherGroupsTimestamp = HelperMethods.GetTimestampUtcNow;
		obj.Timestamp = DataTimestamps.OtherGroupsTimestamp;
		// Language settings are reloaded only when the group is still a language group after the
		// change.
		if (obj.IsLanguageGroup)
		{
			if (e.PropertyName == "LanguageCode" || e.PropertyName == "IsLanguageGroup")
			{
				LoadLanguageSettings();
			}
		}
		// Changing HasBothMeetings on a language group makes sure weekend schedules exist for the
		// groups.
		if (obj.IsLanguageGroup && e.PropertyName == "HasBothMeetings")
		{
			EnsureWeekendSchedulesForGroups();
		}
		if (Congregation.CongregationSharingEnabled)
		{
			ScheduleSync();
		}
		if (CongregationApp.AppEnabled)
		{
			obj.SendToApp = true;
		}
		FlagState08 = true;
		ScheduleLogWrite();
	}

	/// <summary>
	/// Marks the other groups for the next write without changing any timestamp.
	/// </summary>
	internal void MarkOtherGroupsDirty()
	{
		FlagState08 = true;
		ScheduleLogWrite();
	}

	/// <summary>
	/// Deletes group, updates timestamps, and notifies changes
	/// </summary>
	/// <param name="id">Group ID to delete</param>
	public void DeleteOtherGroup(int id)
	{
		using (DiagnosticLogHelper.BeginOperation("DeleteOtherGroup"))
		{
			OtherGroup otherGroup = OtherGroups.FirstOrDefault((OtherGroup a) => a.ID == id);
			if (otherGroup != null)
			{
				long num = HelperMethods.GetTimestampUtcNow;
				DataTimestamps.OtherGroupsTimestamp = num;
				if (Congregation.CongregationSharingEnabled)
				{
					ScheduleSync();
				}
				if (CongregationApp.AppEnabled)
				{
					otherGroup.SendToApp = true;
				}
				DiagnosticLogger.RecordObjectChange(this, otherGroup, true);
				// Other groups are soft-deleted too, and nothing else refers to them here.
				otherGroup.Delete(num);
				DiagnosticLogHelper.RecordFieldChange(otherGroup, "DeletedTimestamp");
				FlagState08 = true;
				ScheduleLogWrite();
				RaisePropertyChanged("OtherGroups");
				RaisePropertyChanged("OtherGroupsList");
			}
		}
	}

	/// <summary>
	/// Sets all the timestamps of the other groups to the current timestamp
	/// </summary>
	public void TouchOtherGroups()
	{
		DataTimestamps.OtherGroupsTimestamp = HelperMethods.GetTimestampUtcNow;
		foreach (OtherGroup item in OtherGroups.ToList())
		{
			item.Timestamp = DataTimestamps.OtherGroupsTimestamp;
		}
	}

	/// <summary>
	/// Clears the other groups (optionally to be updated at next load)
	/// </summary>
	/// <param name="logically">Whether to logically delete</param>
	public void ClearOtherGroups(bool logically)
	{
		using (DiagnosticLogHelper.BeginOperation("ClearOtherGroups"))
		{
			OtherGroups.Clear();
			if (logically)
			{
				DataTimestamps.OtherGroupsTimestamp = -1L;
			}
			else
			{
				DataTimestamps.OtherGroupsTimestamp = 0L;
			}
			FlagState08 = true;
			ScheduleLogWrite();
		}
	}

	/// <summary>
	/// Gets an unused (unique) random ID
	/// </summary>
	/// <exception cref="InvalidOperationException">Couldn't find new ID</exception>
	/// <returns>Group ID number</returns>
	public int NextFreeOtherGroupId()
	{
		// Same range and retry limit as NextFreeGroupId, but checked against the other groups
		// only.
		for (int num = 0; num < 10000; num++)
		{
			int num2 = RandomSource.Next(100000000, 1000000000);
			if (!OtherGroups.Any((OtherGroup a) => a.ID == num2))
			{
				return num2;
			}
		}
		throw new InvalidOperationException("auw.szc[0x02]");
	}

	/// <summary>
	/// Gets the name by id.
	/// </summary>
	/// <returns>The name by id.</returns>
	/// <param name="id">ID.</param>
	public string GetOtherGroupName(int id)
	{
		// -2 is the congregation entry that LanguageGroupsAll puts first, so it returns the
		// congregation's name.
		if (id == -2)
		{
			return Congregation.Name;
		}
		OtherGroup otherGroup = OtherGroupsList.FirstOrDefault((OtherGroup a) => a.ID == id);
		if (otherGroup != null)
		{
			return otherGroup.Name;
		}
		return string.Empty;
	}

	/// <summary>
	/// Gets the language groups sorted by name, with the congregation itself at the start.
	/// </summary>
	public List<OtherGroup> LanguageGroupsAll
	{
		get
		{
			// Only non-deleted language groups appear here, sorted by name. The congregation is
			// added first with ID -2, both meetings and its own language code.
			return (from a in OtherGroupsList.Where((OtherGroup a) =>
				a.IsLanguageGroup)
				orderby a.Name
				select a).Prepend(new OtherGroup
				{
					ID = -2,
					Name = ProgramUI.Congregation,
					HasMidweekMeeting = true,
					HasWeekendMeeting = true,
					LanguageCode = Congregation.LanguageCode
				}).ToList();
		}
	}
}
