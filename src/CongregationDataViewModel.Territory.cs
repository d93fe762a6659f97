/*
 * Keeps the in-memory territory data in step with edits, loads, deletes and lookups. Territories
 * are added or replaced by ID on the UI dispatcher, either one at a time or as a batch.
 * Property-change handlers restamp the edited item and DataTimestamps.TerritoriesTimestamp with
 * one shared value, call ScheduleSync when congregation sharing is on, and flag items for the
 * companion app. Every change sets territoriesDirty (addressesDirty for expired addresses) and
 * calls ScheduleLogWrite. Checkout state is never stored on the territory; the lookup methods work
 * it out from the TerritoryAssignments entries each time they are called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using MicroMvvm;
using NWS_Desktop;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

public sealed partial class CongregationDataViewModel : ObservableObject
{
	public void AddTerritoryFromList(Territory dbItem, bool isFirstLoadingProcess)
	{
		// Do not fire any changes off if it is the first run
		bool isFirstLoadingProcessLocal = isFirstLoadingProcess;
		Territory dbItemLocal = dbItem;

		using (DiagnosticLogHelper.BeginOperation("TerritoryHelper.AddTerritoryFromList", () => new { isFirstLoadingProcess }))
		{
			DiagnosticLogHelper.RememberRecord(dbItemLocal);
			// Each call adds one more subscription to this item, so later edits to it reach
			// PropertyChangeHandler40.
			dbItemLocal.PropertyChanged += PropertyChangeHandler40;

			// Update the list
			System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
			{
				// Replaces the item by ID or appends it, inside Dispatcher.Invoke so the bound
				// collection is only changed on the UI thread. When no item has the ID, existing
				// is null, IndexOf gives -1 and the item is appended.
				var existing = Territories.FirstOrDefault(o => o.ID == dbItemLocal.ID);
				int index = Territories.IndexOf(existing);
				DiagnosticLogHelper.RecordReplacement(existing, dbItemLocal);

				if (index != -1)
				{
					// Update the item (this triggers PropertyChanged which updates UI)
					Territories[index] = dbItemLocal;
				}
				else
				{
					Territories.Add(dbItemLocal);
				}
			}
			));

			// Update the timestamp
			if (!isFirstLoadingProcessLocal)
			{
				// Update the timestamp
				DataTimestamps.TerritoriesTimestamp = HelperMethods.GetTimestampUtcNow;
				// dbItem and dbItemLocal are the same object, so the item and the collection
				// timestamp get one identical value.
				dbItem.Timestamp = DataTimestamps.TerritoriesTimestamp;

				// Delete/edit files locally and remotely
				if (Congregation.CongregationSharingEnabled)
				{
					// The else branch below runs only during the first load, so maps are
					// downloaded only then and never for later single adds.
					ScheduleSync();
				}
			}
			else if (!string.IsNullOrWhiteSpace(dbItemLocal.MapDownloadURL))
			{
				// Download any missing maps
				SharingConnector1?.DownloadMap(dbItemLocal);
			}

			// Save
			territoriesDirty = true;
			// The save is only flagged here; the write itself happens through ScheduleLogWrite.
			ScheduleLogWrite();

			// Refresh the app with new territory
			DiagnosticLogger.RecordObjectChange(this, dbItemLocal, dbItemLocal.Deleted, isFirstLoadingProcessLocal, false);

			// Force Refresh
			base.RaisePropertyChanged(nameof(TerritoriesList));
			// The list properties are built from the collections when read, so they are raised by
			// name to make bindings read them again.
			base.RaisePropertyChanged(nameof(TerritoryAssignmentsList));
			base.RaisePropertyChanged(nameof(TerritoryAddressesList));
		}
	}


	/// <summary>
	/// Unlike the single-item overload, this does not subscribe change handlers, restamp items or
	/// schedule a sync. It leaves the incoming timestamps as they are.
	/// </summary>
	public void AddTerritoryFromList(IReadOnlyList<Territory> incomingItems)
	{
		using (DiagnosticLogHelper.BeginOperation("TerritoryHelper.AddTerritoryFromList.Batch"))
		{
			if (incomingItems == null || incomingItems.Count == 0)
			{
				// A null or empty batch returns before any UI update, download or save flag.
				return;
			}

			// Apply all changes in a single Dispatcher call
			if (Application.Current.Dispatcher.CheckAccess())
			{
				// Already on the UI thread, so the update runs directly. Otherwise the Invoke
				// below blocks until the UI thread has applied the whole batch in one call.
				Territories.ApplyBulkUpdate(incomingItems);
			}
			else
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					Territories.ApplyBulkUpdate(incomingItems);
				});
			}

			// Download any missing maps
			foreach (Territory dbItemLocal in incomingItems.Where(y => !string.IsNullOrWhiteSpace(y.MapDownloadURL)))
			{
				// Every incoming item with a map URL is passed to DownloadMap, whether this is a
				// first load or not.
				SharingConnector1?.DownloadMap(dbItemLocal);
			}

			// Save once for the entire batch
			territoriesDirty = true;
			ScheduleLogWrite();

			// Batch update app once
			DiagnosticLogger.RecordObjects(this, incomingItems, x => x.ID, false, true, false);

			// Force Refresh
			base.RaisePropertyChanged(nameof(TerritoriesList));
			base.RaisePropertyChanged(nameof(TerritoryAssignmentsList));
			base.RaisePropertyChanged(nameof(TerritoryAddressesList));
		}
	}


	void PropertyChangedTerritory(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// Don't allow recursion
		DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
		// An IsSelected change returns here, before the territory's Timestamp is touched.
		const string isSelectedPropertyName = nameof(Territory.IsSelected);
		// IsSelected changes are UI-only state and are ignored so that they neither restamp the
		// territory nor trigger a sync, app send or save.
		if (e.PropertyName == isSelectedPropertyName)
		{
			return;
		}

		// Setup
		Territory territory = (Territory)sender;

		// Update the timestamp
		DataTimestamps.TerritoriesTimestamp = HelperMethods.GetTimestampUtcNow;
		// The collection timestamp and the item timestamp are set from the same read, so they stay
		// equal.
		territory.Timestamp = DataTimestamps.TerritoriesTimestamp;

		// Save this updated item in the cloud
		if (Congregation.CongregationSharingEnabled)
		{
			ScheduleSync();
		}

		// Update the app if this was turned on in the app and if the territory is out for service
		if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories && TerritoryIsOutForService(territory, 0))
		{
			// Passing 0 as the ID is fine, because GetLatestTerritoryAssignment takes the ID from
			// the territory object when one is given.
			territory.SendToApp = true;
		}

		// Save to file
		territoriesDirty = true;
		ScheduleLogWrite();
	}

	/// <summary>
	/// Does the same work as PropertyChangedTerritory, but IsSelected changes are not filtered out.
	/// It also uses isTerritorySentToUser, which is true when any assignment with a DateAssigned
	/// exists, even one already checked in.
	/// </summary>
	private void OnTerritoryChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
		var territory = (Territory)sender;
		DataTimestamps.TerritoriesTimestamp = HelperMethods.GetTimestampUtcNow;
		territory.Timestamp = DataTimestamps.TerritoriesTimestamp;

		if (Congregation.CongregationSharingEnabled)
		{
			ScheduleSync();
		}

		if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories && isTerritorySentToUser(territory, territory.ID))
		{
			territory.SendToApp = true;
		}

		territoriesDirty = true;
		ScheduleLogWrite();
	}

	// Every open assignment of the territory is checked back in today.
	public void CloseTerritoryAssignmentEvents(int territoryId)
	{
		// ToList copies the matching assignments first, so setting DateCompleted cannot change the
		// sequence while the loop runs. Only entries that are not deleted, have a DateAssigned and
		// have no DateCompleted are closed.
		foreach (TerritoryAssignment assignment in TerritoryAssignments.Where(a => !a.Deleted && a.TerritoryID == territoryId && a.DateAssigned.HasValue && !a.DateCompleted.HasValue).ToList())
		{
			assignment.DateCompleted = DateTime.Today;
		}
	}

	// A territory reaches the companion app's user while it is checked out to someone.
	private bool isTerritorySentToUser(Territory territory, int territoryId)
	{
		// True for the latest dated assignment whether or not it has a DateCompleted.
		return GetLatestTerritoryAssignment(territory, territoryId, true) is not null;
	}

	internal void SaveTerritoriesIfNeeded()
	{
		// Sets the flag every time it is called; nothing here checks whether anything changed.
		territoriesDirty = true;
		ScheduleLogWrite();
	}

	/// <summary>
	/// Soft-deletes the territory and removes its addresses, apartments, assignments and labels. An
	/// unknown ID returns without doing anything.
	/// </summary>
	public void RemoveTerritory(int removeTerritoryId)
	{
		using (DiagnosticLogHelper.BeginOperation("TerritoryHelper.RemoveTerritory"))
		{
			Territory dbItem = Territories.FirstOrDefault((Territory by) => by.ID == removeTerritoryId);
			if (dbItem is null)
			{
				return;
			}

			long timestampUtcNow = HelperMethods.GetTimestampUtcNow;
			DataTimestamps.TerritoriesTimestamp = timestampUtcNow;
			dbItem.Timestamp = DataTimestamps.TerritoriesTimestamp;

			// Delete/edit files locally and remotely
			if (Congregation.CongregationSharingEnabled)
			{
				ScheduleSync();
			}

			// Delete in the cloud (shared congregation storage)
			if (Congregation.CongregationSharingEnabled &&
				SharingConnector1?.SharingStatus == SharingStatusTypes.Connected &&
				!string.IsNullOrWhiteSpace(dbItem.MapFileName) &&
				!string.IsNullOrWhiteSpace(dbItem.MapDownloadURL))
			{
				// The shared map file is deleted only when the connection is up and both the file
				// name and the download URL are set.
				SharingConnector1?.DeleteFile(DataTypes.Territory, dbItem.MapFileName);
			}

			// Update the app if this was turned on in the app and if the territory is out for service
			if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories && TerritoryIsOutForService(dbItem, 0))
			{
				// This check must come before the assignment loop below, because
				// TerritoryIsOutForService reads the assignments that the loop deletes.
				dbItem.SendToApp = true;
			}

			// Delete associated assignments and addresses
			foreach (TerritoryAddress territoryAddress in TerritoryAddressesList.Where(x => x.TerritoryID == dbItem.ID))
			{
				// TerritoryAddressesList returns a new list on each read, so DeleteAddress cannot
				// disturb the sequence being enumerated.
				DeleteAddress(territoryAddress.ID, false);
			}

			foreach (TerritoryAddressApartment territoryAddressApartment in TerritoryAddressApartmentsList.Where(x => x.TerritoryID == dbItem.ID))
			{
				DeleteApartment(territoryAddressApartment.ID, false);
			}

			foreach (TerritoryAssignment territoryAssignment in TerritoryAssignmentsList.Where(x => x.TerritoryID == dbItem.ID))
			{
				DeleteAssignment2(territoryAssignment.ID);
			}

			// Delete any existing territory labels
			foreach (TerritoryLabel territoryLabel in TerritoryLabelsList.Where(x => x.TerritoryID == dbItem.ID))
			{
				DeleteTerritoryLabel(territoryLabel.ID);
			}

			// Delete in the app
			DiagnosticLogger.RecordObjectChange(this, dbItem, true, false, false);

			// The territory stays in Territories, marked deleted and stamped with the same time as
			// DataTimestamps above.
			dbItem.Delete(timestampUtcNow);
			DiagnosticLogHelper.RecordFieldChange(dbItem, nameof(Territory.Deleted));

			// Save to file
			territoriesDirty = true;
			ScheduleLogWrite();

			// Force Refresh
			base.RaisePropertyChanged(nameof(TerritoriesList));
			base.RaisePropertyChanged(nameof(TerritoryAssignmentsList));
			base.RaisePropertyChanged(nameof(TerritoryAddressesList));
		}
	}


	public void ForceSaveAllTerritories()
	{
		// One timestamp read is shared by all four collection timestamps and by every territory,
		// deleted ones included. This method does not set territoriesDirty.
		long timestampUtcNow = HelperMethods.GetTimestampUtcNow;
		DataTimestamps.TerritoriesTimestamp = timestampUtcNow;
		DataTimestamps.Territories1Timestamp = timestampUtcNow;
		DataTimestamps.Territories2Timestamp = timestampUtcNow;
		DataTimestamps.Territories3Timestamp = timestampUtcNow;

		// ToList iterates over a snapshot of the collection.
		foreach (Territory item in Territories.ToList())
		{
			item.Timestamp = timestampUtcNow;
		}
	}

	public void RefreshTerritoriesList(bool forceReload)
	{
		using (DiagnosticLogHelper.BeginOperation("TerritoryHelper.RefreshTerritoriesList"))
		{
			// Empties the collection before the timestamps are reset. forceReload chooses -1
			// instead of 0 for all four timestamps.
			Territories.Clear();
			if (forceReload)
			{
				DataTimestamps.TerritoriesTimestamp = -1;
				DataTimestamps.Territories1Timestamp = -1;
				DataTimestamps.Territories2Timestamp = -1;
				DataTimestamps.Territories3Timestamp = -1;
			}
			else
			{
				DataTimestamps.TerritoriesTimestamp = 0;
				DataTimestamps.Territories1Timestamp = 0;
				DataTimestamps.Territories2Timestamp = 0;
				DataTimestamps.Territories3Timestamp = 0;
			}

			territoriesDirty = true;
			ScheduleLogWrite();
		}
	}

	/// <summary>
	/// Draws IDs in [100000000, 999999999], because the upper bound of Next is exclusive. The IDs
	/// are checked against every item in Territories, soft-deleted ones included. The method throws
	/// only after 10,000 collisions in a row.
	/// </summary>
	public int GenerateUniqueTerritoryId()
	{
		// Loop for 10,000 times, should find a least one open number in this range
		for (int i = 0; i < 10000; i++)
		{
			// Get new random number
			int randomNumber = RandomSource.Next(100000000, 1000000000);

			// Check to see if the number exists already
			if (!Territories.Any((Territory dt) => dt.ID == randomNumber))
			{
				return randomNumber;
			}
		}

		// Did not get a random number after 10,000 tries (should never happen)
		throw new InvalidOperationException("Failed to create unique territory ID");
	}

	/// <summary>
	/// When a territory is passed in, territoryId is ignored and no lookup runs. When nothing is
	/// found, the result is an empty string.
	/// </summary>
	public string GetDbTerritoryNumberById(int territoryId, Territory territory = null)
	{
		string dbNumber = string.Empty;

		if (territory is null)
		{
			territory = TerritoriesList.FirstOrDefault(dt => dt.ID == territoryId);
		}

		if (territory is not null)
		{
			dbNumber = territory.Number.ToString();
		}

		return dbNumber;
	}

	/// <summary>
	/// Returns 0 when nothing is found, the same as a territory whose Number is 0.
	/// </summary>
	public int GetDbTerritoryDisplayNumberSortById(int territoryId, Territory territory = null)
	{
		int dbNumber = 0;

		if (territory is null)
		{
			territory = TerritoriesList.FirstOrDefault(dt => dt.ID == territoryId);
		}

		if (territory is not null)
		{
			dbNumber = territory.Number;
		}

		return dbNumber;
	}

	public string GetDbTerritoryDisplayNumberById(int territoryId, Territory territory = null)
	{
		if (territory is null)
		{
			territory = TerritoriesList.FirstOrDefault(dt => dt.ID == territoryId);
		}

		if (territory is not null)
		{
			string category = GetCategoryCode(territory.CategoryID);

			if (!string.IsNullOrWhiteSpace(category))
			{
				// For example, category code "A" with DisplayNumber "12" gives "A - 12". A blank
				// code gives just "12".
				return $"{category} - {territory.DisplayNumber}";
			}

			return territory.DisplayNumber;
		}

		return string.Empty;
	}

	public TerritoryAssignment GetLatestTerritoryAssignment(Territory territory, int territoryId, bool isCheckingOut)
	{
		// A territory passed in overrides territoryId. An ID of zero or less returns null without
		// searching.
		int loadTerritoryId = territory?.ID ?? territoryId;

		if (loadTerritoryId <= 0)
		{
			return null;
		}

		// For example, take one assignment made on day 1 and completed on day 10, and another made
		// on day 20 and still open. With isCheckingOut true the day-20 entry is returned; with
		// false the day-1 entry is returned.
		TerritoryAssignment assignment = null;
		// Both branches pick the entry with the newest date, whether or not it allows
		// self-assignment.
		if (isCheckingOut)
		{
			// Get the current assignment for this territory
			assignment = TerritoryAssignments
				.Where(x => !x.Deleted && x.TerritoryID == loadTerritoryId && x.DateAssigned.HasValue)
				.OrderByDescending(x => x.DateAssigned)
				.FirstOrDefault();
		}
		else
		{
			// Get the most recent assignment for this territory that was checked back in
			assignment = TerritoryAssignments
				.Where(x => !x.Deleted && x.TerritoryID == loadTerritoryId && x.DateCompleted.HasValue)
				.OrderByDescending(x => x.DateCompleted)
				.FirstOrDefault();
		}

		return assignment;
	}

	public DateTime? GetCurrentTerritoryCheckoutDate(int territoryId, bool isCheckout)
	{
		// With isCheckout false, the date returned is the DateAssigned of the most recently
		// completed assignment, not its completion date.
		TerritoryAssignment territoryAssignment = GetLatestTerritoryAssignment(null, territoryId, isCheckout);

		if (territoryAssignment is not null)
		{
			return territoryAssignment.DateAssigned;
		}

		return null;
	}

	public bool TerritoryIsOutForService(Territory territory, int territoryId)
	{
		// Passes true, so this looks at the latest checkout, and counts it only while it has not
		// been checked back in.
		TerritoryAssignment territoryAssignment = GetLatestTerritoryAssignment(territory, territoryId, true);

		// A checkout that was later completed, or no checkout at all, gives false.
		if (territoryAssignment is not null && !territoryAssignment.DateCompleted.HasValue)
		{
			return true;
		}

		return false;
	}

	public bool TerritoryAvailableForSelfAssign(Territory territory, int territoryId)
	{
		// Looks only at the latest completed assignment. A territory that has never been checked
		// back in gives false.
		TerritoryAssignment territoryAssignment = GetLatestTerritoryAssignment(territory, territoryId, false);

		if (territoryAssignment is not null)
		{
			return territoryAssignment.AllowSelfAssign;
		}

		return false;
	}

	/// <summary>
	/// Picks the assignment with the latest DateAssigned and returns its DateCompleted. That value
	/// is null when that checkout is still open, even if older checkouts were completed.
	/// </summary>
	public DateTime? GetLatestTerritoryCompleteDate(int territoryId)
	{
		if (territoryId <= 0)
		{
			return null;
		}

		TerritoryAssignment assignment = null;

		// Get the most recent assignment for this territory
		foreach (TerritoryAssignment value in TerritoryAssignments)
		{
			if (value.Deleted || value.TerritoryID != territoryId)
			{
				continue;
			}

			// A lifted comparison involving a null DateAssigned is false, so an undated assignment
			// is kept only if it was the first match found.
			if (assignment is null || value.DateAssigned > assignment.DateAssigned)
			{
				assignment = value;
			}
		}

		if (assignment is not null)
		{
			return assignment.DateCompleted;
		}

		return null;
	}

	public DateTime? GetLatestTerritoryCompleteDateWithHistorical(int territoryId)
	{
		int territoryIdLocal = territoryId;

		// Use the most recently completed assignment for the territory
		TerritoryAssignment value = TerritoryAssignments.Where((TerritoryAssignment x) => !x.Deleted && (territoryIdLocal > 0 && x.TerritoryID == territoryIdLocal) && x.DateCompleted.HasValue).OrderByDescending((TerritoryAssignment x) => x.DateCompleted).FirstOrDefault();

		// Return the completed date
		if (value != null)
		{
			return value.DateCompleted;
		}

		// Nothing was found, so use the historical last completed instead.
		Territory dbItem = TerritoriesList.FirstOrDefault((Territory by) => by.ID == territoryIdLocal);
		if (dbItem != null)
		{
			// HistoricalLastCompleted is used only when no completed assignment exists for this
			// territory.
			return dbItem.HistoricalLastCompleted;
		}

		return null;
	}

	public TerritoryAssignment GetTerritoryAssignmentFromCheckoutTerritoryId(int territoryId)
	{
		int territoryIdLocal = territoryId;
		// Orders ascending, so when several checkouts are open the earliest one is returned.
		TerritoryAssignment value = TerritoryAssignments.
			Where(x => !x.Deleted && x.DateAssigned.HasValue && !x.DateCompleted.HasValue && (territoryIdLocal > 0 && x.TerritoryID == territoryIdLocal)).OrderBy(x => x.DateAssigned).FirstOrDefault();

		return value;
	}

	public int GetTerritoryAssignmentAssignedPublisher(int territoryId)
	{
		TerritoryAssignment dbItem = GetTerritoryAssignmentFromCheckoutTerritoryId(territoryId);
		if (dbItem != null)
		{
			// Returns 0 when there is no open checkout.
			return dbItem.AssignedPublisherID;
		}

		return 0;
	}

	public int GetTerritoryAssignmentAssignedServiceGroup(int territoryId)
	{
		TerritoryAssignment dbItem = GetTerritoryAssignmentFromCheckoutTerritoryId(territoryId);
		if (dbItem != null)
		{
			return dbItem.AssignedFieldServiceGroupID;
		}

		return 0;
	}

	public string GetTerritoryAssignmentAssignedPublicSpeakerCongregationId(int territoryId)
	{
		TerritoryAssignment dbItem = GetTerritoryAssignmentFromCheckoutTerritoryId(territoryId);
		if (dbItem != null)
		{
			// Returns an empty string when there is no open checkout.
			return dbItem.AssignedPublicSpeakerCongregationID;
		}

		return string.Empty;
	}

	public string GetMapDownloadUrlFromTerritoryId(int territoryId)
	{
		int territoryIdLocal = territoryId;
		Territory dbItem = TerritoriesList.FirstOrDefault((Territory i) => i.ID == territoryIdLocal);
		if (dbItem == null)
		{
			// Returns an empty string for an unknown ID; otherwise the stored URL is returned as
			// it is.
			return string.Empty;
		}

		return dbItem.MapDownloadURL;
	}

	#region Address Types
	public List<string> TerritoryNotesTypes
	{
		get
		{
			// Builds a new list on every read, so edits to it are not kept.
			return new List<string>() { CongregationTerritory.CustomTerritoryNotes1, CongregationTerritory.CustomTerritoryNotes2 };
		}
	}

	public string GetRandomAddressType()
	{
		// Next(Count) gives an index from 0 to Count - 1. An empty Option54 gives Next(0), which
		// returns 0, and ElementAt(0) then throws.
		return Config.Option54.ElementAt(RandomSource.Next(Config.Option54.Count));
	}

	public string GetRandomPhoneType()
	{
		return Config.Option57.ElementAt(RandomSource.Next(Config.Option57.Count));
	}

	public ObservableCollection<TerritoryAddress> TerritoryAddresses
	{
		get => territoryAddresses;
		set
		{
			// Raises only when a different collection object is assigned.
			if (territoryAddresses != value)
			{
				territoryAddresses = value;
				RaisePropertyChanged(nameof(TerritoryAddresses));
			}
		}
	}

	public List<TerritoryAddress> TerritoryAddressesList
	{
		get
		{
			// A sorted copy of the non-deleted addresses, ordered by Street and then Number. It is
			// rebuilt on every read.
			return TerritoryAddresses.ToList().Where(x => x.Deleted == false)
				.OrderBy(x => x.Street).ThenBy(x => x.Number).ToList();
		}
	}

	public List<string> TerritoryAddressStatusTypesWithAll
	{
		get
		{
			// Positions matter: TerritoryAddressStatusFilterOptions uses the index as a key, and
			// index 5 is the blank entry.
			return new List<string>() {
				ProgramUI.All,
				ProgramUI.Available,
				ProgramUI.AtHome,
				ProgramUI.NotHome,
				ProgramUI.DoNotCall,
				string.Empty,
				CongregationTerritory.AppTerritoryMapCustom1ButtonText,
				CongregationTerritory.AppTerritoryMapCustom2ButtonText,
				CongregationTerritory.AppTerritoryMapCustom3ButtonText
			};
		}
	}

	public List<string> TerritoryAddressStatusTypes
	{
		get
		{
			// Index 4 is the blank entry, and TerritoryAddressStatusOptions drops it by that
			// position.
			return new List<string>() {
				ProgramUI.Available,
				ProgramUI.AtHome,
				ProgramUI.NotHome,
				ProgramUI.DoNotCall,
				string.Empty,
				CongregationTerritory.AppTerritoryMapCustom1ButtonText,
				CongregationTerritory.AppTerritoryMapCustom2ButtonText,
				CongregationTerritory.AppTerritoryMapCustom3ButtonText
			};
		}
	}

	public List<string> TerritoryAddressStatusTypesCongregationLanguage
	{
		get
		{
			return new List<string>() {
				CongregationLanguageUI.Available,
				CongregationLanguageUI.AtHome,
				CongregationLanguageUI.NotHome,
				CongregationLanguageUI.DoNotCall,
				string.Empty,
				CongregationTerritory.AppTerritoryMapCustom1ButtonText,
				CongregationTerritory.AppTerritoryMapCustom2ButtonText,
				CongregationTerritory.AppTerritoryMapCustom3ButtonText
			};
		}
	}

	public List<string> TerritoryPhoneNumberStatusTypes
	{
		get
		{
			return new List<string>() {
				ProgramUI.Available,
				ProgramUI.Answered,
				ProgramUI.NoAnswer,
				ProgramUI.DoNotCall,
				string.Empty,
				CongregationTerritory.AppTerritoryMapCustom1ButtonText,
				CongregationTerritory.AppTerritoryMapCustom2ButtonText,
				CongregationTerritory.AppTerritoryMapCustom3ButtonText
			};
		}
	}

	public Dictionary<int, string> TerritoryAddressStatusOptions
	{
		get
		{
			// The blank entry at index 4 is dropped, but each key keeps its list index, so the
			// keys are 0 to 3 and 5 to 7.
			return TerritoryAddressStatusTypes.
				Select((string a, int i) => new
				{
					label = a,
					status = i
				}).Where(a => a.status != 4)
				.ToDictionary(a => a.status, a => a.label);
		}
	}

	public Dictionary<int, string> TerritoryAddressStatusFilterOptions
	{
		get
		{
			// Because All sits at index 0, each status key here is one higher than in
			// TerritoryAddressStatusOptions. For example, Available is 1 here and 0 there. Index 5
			// is the blank entry that gets dropped.
			return TerritoryAddressStatusTypesWithAll.
				Select((string a, int i) => new
				{
					label = a,
					status = i
				})
				.Where(a => a.status != 5)
				.ToDictionary(a => a.status, a => a.label);
		}
	}

	public List<Language> TerritoryAddressLanguages
	{
		get
		{
			// The congregation's own language always comes first, followed by
			// CongregationTerritory.LanguagesList in its order.
			return new List<Language>() { CongregationLanguage }
				.Concat(CongregationTerritory.LanguagesList)
				.ToList();
		}
	}
	#endregion

	public (bool success, string errorMessage) TryLoadTerritoryAddressesFromFile(bool isFirstLoadingProcess)
	{
		try
		{
			// Load the items
			List<TerritoryAddress> possibleItems = DataService.LoadTerritoryAddresses(ProgramConstants.MY_DATA_FOLDER, isFirstLoadingProcess);

			foreach (TerritoryAddress dbItem in possibleItems)
			{
				// Check if expired from auto purge
				if (AccessRules.IsValidPastDate(dbItem.ExpiryDate))
				{
					DiagnosticLogger.RecordExpiredObject(this, dbItem);
					addressesDirty = true;
					ScheduleLogWrite();

					continue;
				}

				// Add or update the item in the list
				DiagnosticLogHelper.RememberRecord(dbItem);
				dbItem.PropertyChanged += PropertyChangeHandler41;
				// Each address gets its own blocking Dispatcher.Invoke, which replaces the entry
				// by ID or appends it on the UI thread.
				Application.Current.Dispatcher.Invoke((Action)(() =>
				{

					var existing = TerritoryAddresses.FirstOrDefault(o => o.ID == dbItem.ID);
					int index = TerritoryAddresses.IndexOf(existing);
					DiagnosticLogHelper.RecordReplacement(existing, dbItem);

					if (index != -1)
					{
						// Update the item
						TerritoryAddresses[index] = dbItem;
					}
					else
					{
						// Add the item to the list
						TerritoryAddresses.Add(dbItem);
					}
				}
				));
			}

			return (true, string.Empty);
		}
		catch (Exception e)
		{
			DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "TerritoryHelper.TryLoadTerritoryAddressesFromFile.Exception", () => new
			{
				Exception = DiagnosticLogHelper.CaptureFailure(e)
			}, true);

			// Addresses handled before the exception stay in the collection. The message includes
			// the full exception text.
			return (false, @"An error occured: " + e?.ToString());
		}
	}
}
