/*
 * Keeps three observable collections of territory records (addresses, apartments and assignments)
 * in step with edits, imports, deletions and resets. The public update methods upsert by ID on the
 * dispatcher thread. Unless the change comes from an import, they also stamp the item and its
 * collection timestamp with the current UTC time, schedule a sync when congregation sharing is on,
 * and may flag items for the app when the app shows territories. Property-change handlers on each
 * item repeat that stamping for single-field edits. Deletion is soft: records get
 * Delete(timestamp) and stay in their collection. When they change a collection, the update,
 * delete and reset methods set addressesDirty, FlagState41 or FlagState42 respectively and call
 * ScheduleLogWrite.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;

public sealed partial class CongregationDataViewModel : MicroMvvm.ObservableObject
{
    #region Territories
    /// <summary>
    /// On the normal path, upserts the passed instance into TerritoryAddresses by ID and stamps the
    /// item and the address collection with the current UTC time. It then schedules a sync when
    /// sharing is on, may flag the item for the app, logs, and raises change notifications. With
    /// isImportingData the collection is not touched here; only the replacement record,
    /// addressesDirty and the save request follow. ignoreCheckListRow suppresses the app check and
    /// is passed on to the logger.
    /// </summary>
    public void UpdateAddress(TerritoryAddress oldTerritoryAddress, bool isImportingData, bool ignoreCheckListRow)
    {
        // The detail is handed over as a delegate that looks up the log address for this ID
        // through GetAddressLogAddress, which yields an empty string when no address matches.
        using var _ = DiagnosticLogHelper.BeginOperation(@"Territory", details: new Func<object>(() => GetAddressLogAddress(oldTerritoryAddress.ID)));

        // Detaching before attaching means an item that was already subscribed once does not end
        // up subscribed twice; RememberRecord runs while the handler is detached.
        oldTerritoryAddress.PropertyChanged -= PropertyChangeHandler41;
        DiagnosticLogHelper.RememberRecord(oldTerritoryAddress);
        oldTerritoryAddress.PropertyChanged += PropertyChangeHandler41;

        // Stays null on the import path, so the replacement recorded there has no prior instance;
        // on the normal path it refers to the same instance as the parameter.
        TerritoryAddress copyOfTerritory = null;

        // The lambda captures the parameter, so rebinding it inside to the export copy changes the
        // object that the code after this call works on.
        Application.Current.Dispatcher.InvokeOrExecute(() =>
        {
            if (isImportingData)
            {
                oldTerritoryAddress = oldTerritoryAddress.CreateCopyForExport();
            }
            else
            {
                copyOfTerritory = oldTerritoryAddress;

                // Runs inside the dispatcher call because it changes an observable collection that
                // the UI can be bound to.
                RemoveFromOtherLists_UpsertTerritoryAddress(oldTerritoryAddress);
            }
        });

        // ----------
        // If we are importing this data directly from another source, then there is no need to update the timestamp. Only update it if we are identifying changes made through the main app.
        if (!isImportingData)
        {
            // The collection timestamp is set first and then copied to the item, so both carry the
            // same value.
            DataTimestamps.TerritoryAddressesTimestamp = HelperMethods.GetTimestampUtcNow;
            oldTerritoryAddress.Timestamp = DataTimestamps.TerritoryAddressesTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
            {
                // An address with a blank log address, or a call with ignoreCheckListRow set, is
                // not flagged for the app here even when its territory was sent to a user.
                if (!string.IsNullOrWhiteSpace(oldTerritoryAddress.LogAddress) && !ignoreCheckListRow)
                {
                    if (isTerritorySentToUser(null, oldTerritoryAddress.TerritoryID))
                    {
                        oldTerritoryAddress.SendToApp = true;
                    }
                }
            }

            DiagnosticLogHelper.RecordReplacement(copyOfTerritory, oldTerritoryAddress);
            DiagnosticLogger.RecordObjectChange(this, oldTerritoryAddress, oldTerritoryAddress.Deleted, isImportingData, ignoreCheckListRow);

            // Both the raw collection and the filtered list are announced, so bindings to either
            // refresh after an upsert.
            RaisePropertyChanged(nameof(TerritoryAddresses));
            RaisePropertyChanged(nameof(TerritoryAddressesList));
        }
        else
        {
            DiagnosticLogHelper.RecordReplacement(copyOfTerritory, oldTerritoryAddress);
        }

        // ----------
        // Always update this field so that the lists are always auto-saved at the next possible opportunity.
        addressesDirty = true;
        ScheduleLogWrite();
    }

    // The address takes the place of the one with its ID, or is added when the ID is new.
    private void RemoveFromOtherLists_UpsertTerritoryAddress(TerritoryAddress address)
    {
        // Matching uses the first item with the same ID; assigning at its index keeps the list
        // order and raises a single replace notification instead of a remove and an add.
        TerritoryAddress existing = TerritoryAddresses.FirstOrDefault(x => x.ID == address.ID);
        DiagnosticLogHelper.RecordReplacement(existing, address);
        if (existing != null)
            TerritoryAddresses[TerritoryAddresses.IndexOf(existing)] = address;
        else
            TerritoryAddresses.Add(address);
    }

    /// <summary>
    /// Applies the single-item upsert in input order, so when two inputs share an ID the later one
    /// wins. For example, inputs A (ID 5) then B (ID 5) on an empty collection: A is added, then B
    /// replaces it at index 0.
    /// </summary>
    private void RemoveFromOtherLists_UpsertTerritoryAddress(IReadOnlyList<TerritoryAddress> addresses)
    {
        foreach (TerritoryAddress address in addresses)
            RemoveFromOtherLists_UpsertTerritoryAddress(address);
    }

    // The assignment takes the place of the one with its ID, or is added when the ID is new.
    private void RemoveFromOtherLists_UpsertTerritoryAssignment(TerritoryAssignment assignment)
    {
        // Same pattern as the address upsert; the replaced instance is logged together with its
        // successor before the swap.
        TerritoryAssignment existing = TerritoryAssignments.FirstOrDefault(x => x.ID == assignment.ID);
        DiagnosticLogHelper.RecordReplacement(existing, assignment);
        if (existing != null)
            TerritoryAssignments[TerritoryAssignments.IndexOf(existing)] = assignment;
        else
            TerritoryAssignments.Add(assignment);
    }

    /// <summary>
    /// Bulk upsert without stamping: incoming addresses keep their own Timestamp values, the
    /// collection timestamp is left as it is, and no app flag is set.
    /// </summary>
    public void UpdateAddresses(IReadOnlyList<TerritoryAddress> upsertTerritoryAddressesList)
    {
        using var _ = DiagnosticLogHelper.BeginOperation(@"Territory_List", details: new SharedValue<bool>(true));
        // Null or empty input returns here, after the logging operation has been opened, and
        // leaves the collection and addressesDirty untouched.
        if (upsertTerritoryAddressesList == null || upsertTerritoryAddressesList.Count == 0) return;

        // ----------
        // Does NOT need the UtcNow timestamp refreshed because only the UpdateAddress() function needs to do this.

        Application.Current.Dispatcher.InvokeOrExecute(() =>
        {
            RemoveFromOtherLists_UpsertTerritoryAddress(upsertTerritoryAddressesList);
        });

        addressesDirty = true;
        ScheduleLogWrite();

        // RecordObjects receives the whole input list, keyed by ID, after the collection has been
        // updated.
        DiagnosticLogger.RecordObjects(this, upsertTerritoryAddressesList, x => x.ID, false, true, false);

        RaisePropertyChanged(nameof(TerritoryAddresses));
        RaisePropertyChanged(nameof(TerritoryAddressesList));
    }

    /// <summary>
    /// Reacts to a single field edit on an address. ID and LogAddress changes are ignored, so they
    /// neither restamp the item nor request a save or sync. Any other property restamps the item
    /// and the collection. Unlike UpdateAddress, this handler checks the app flag without looking
    /// at LogAddress, and it raises no collection notifications.
    /// </summary>
    private void OnAddressPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TerritoryAddress.ID) || e.PropertyName == nameof(TerritoryAddress.LogAddress)) return;

        var senderTerritoryAddress = (TerritoryAddress)sender;

        DataTimestamps.TerritoryAddressesTimestamp = HelperMethods.GetTimestampUtcNow;
        senderTerritoryAddress.Timestamp = DataTimestamps.TerritoryAddressesTimestamp;

        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }

        if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
        {
            if (isTerritorySentToUser(null, senderTerritoryAddress.TerritoryID))
            {
                senderTerritoryAddress.SendToApp = true;
            }
        }

        addressesDirty = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Lets other code request a save of the address list without changing any record or timestamp.
    /// </summary>
    internal void MarkAddressesDirty()
    {
        addressesDirty = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Soft-deletes the address with the given ID; an unknown ID does nothing. The item and the
    /// collection are stamped even when isImportingData is set; that flag only skips the app check
    /// and is passed on to the logger.
    /// </summary>
    public void DeleteAddress(int territoryAddressID, bool isImportingData)
    {
        using var _ = DiagnosticLogHelper.BeginOperation(@"Territory");

        var existingTerritory = TerritoryAddresses.FirstOrDefault(i => i.ID == territoryAddressID);
        if (existingTerritory != null)
        {
            var timestamp = HelperMethods.GetTimestampUtcNow;

            DataTimestamps.TerritoryAddressesTimestamp = timestamp;
            existingTerritory.Timestamp = DataTimestamps.TerritoryAddressesTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            // ----------
            // Also remove any child item addresses (apartments).
            foreach (var current in TerritoryAddressApartments.Where(i => i.ParentID == territoryAddressID))
            {
                DeleteApartment(current.ID, false);
            }

            if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
            {
                if (!isImportingData)
                {
                    if (isTerritorySentToUser(null, existingTerritory.TerritoryID))
                    {
                        existingTerritory.SendToApp = true;
                    }
                }
            }

            // ----------
            // Mark the Territory record as deleted. This will allow us to share with others that this record is now gone. We keep the full record for a little bit until we update the lists for other users to match this one. Once the other users have these records removed, they are removed here also.
            DiagnosticLogger.RecordObjectChange(this, existingTerritory, true, false, isImportingData);
            // Delete receives the same timestamp already given to the item and the collection. It
            // runs after the logger call, which is why that call passes the deleted flag as true
            // itself.
            existingTerritory.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(existingTerritory, @"Delete()");

            // ----------
            // Always update this field so that the lists are always auto-saved at the next possible opportunity.
            addressesDirty = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(TerritoryAddresses));
            RaisePropertyChanged(nameof(TerritoryAddressesList));
        }
    }

    /// <summary>
    /// Restamps the main and the three numbered address timestamps, and every address including
    /// deleted ones, with one shared UTC value. It does not set addressesDirty or schedule a save
    /// or sync.
    /// </summary>
    public void TouchAddressTimestamps()
    {
        var timestamp = HelperMethods.GetTimestampUtcNow;

        DataTimestamps.TerritoryAddressesTimestamp = DataTimestamps.TerritoryAddresses1Timestamp = DataTimestamps.TerritoryAddresses2Timestamp = DataTimestamps.TerritoryAddresses3Timestamp = timestamp;

        // Enumerates a snapshot, so the loop is not invalidated if the collection changes while it
        // runs.
        foreach (var currentTerritory in TerritoryAddresses.ToList())
        {
            currentTerritory.Timestamp = timestamp;
        }
    }

    /// <summary>
    /// Empties the address collection, soft-deleted records included, and sets all four address
    /// timestamps to -1 when sharing is enabled or to 0 otherwise.
    /// </summary>
    public void ResetAddresses(bool isSharingEnabled)
    {
        using var _ = DiagnosticLogHelper.BeginOperation(@"Territory_AllAddress_Instance");

        TerritoryAddresses.Clear();
        if (isSharingEnabled)
        {
            DataTimestamps.TerritoryAddressesTimestamp = DataTimestamps.TerritoryAddresses1Timestamp = DataTimestamps.TerritoryAddresses2Timestamp = DataTimestamps.TerritoryAddresses3Timestamp = -1;
        }
        else
        {
            DataTimestamps.TerritoryAddressesTimestamp = DataTimestamps.TerritoryAddresses1Timestamp = DataTimestamps.TerritoryAddresses2Timestamp = DataTimestamps.TerritoryAddresses3Timestamp = 0;
        }

        // ----------
        // Always update this field so that the lists are always auto-saved at the next possible opportunity.
        addressesDirty = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Draws up to 1000 random candidates and returns the first that no address and no apartment
    /// already uses, so IDs made here are unique across both collections. Deleted records still
    /// count as taken because the full collections are searched. Each attempt scans both
    /// collections; after 1000 collisions it throws InvalidOperationException.
    /// </summary>
    public int GenerateUniqueAddressId()
    {
        for (int attempt = 0; attempt < 1000; attempt++)
        {
            var candidateID = RandomSource.Next(100000000, 1000000000);
            if (!TerritoryAddresses.Any(i => i.ID == candidateID) && !TerritoryAddressApartments.Any(i => i.ID == candidateID))
            {
                return candidateID;
            }
        }

        throw new InvalidOperationException(@"Unable to generate a unique ID.");
    }

    /// <summary>
    /// Looks the ID up in TerritoryAddressesList and returns its LogAddress, or an empty string
    /// when nothing matches; apartments are not searched.
    /// </summary>
    public string GetAddressLogAddress(int territoryAddressID)
    {
        var existingAddress = TerritoryAddressesList.FirstOrDefault(i => i.ID == territoryAddressID);
        if (existingAddress != null)
        {
            return existingAddress.LogAddress;
        }

        return string.Empty;
    }
    #endregion
    #region TerritoryAddressApartments

    /// <summary>
    /// The setter raises a change only when a different collection instance is assigned; assigning
    /// the same instance does nothing.
    /// </summary>
    public ObservableCollection<TerritoryAddressApartment> TerritoryAddressApartments
    {
        get => apartmentItems;
        set 
        { 
            if (!ReferenceEquals(apartmentItems, value))
            {
                apartmentItems = value;
                RaisePropertyChanged(nameof(TerritoryAddressApartments));
            }
        }
    }
    /// <summary>
    /// Builds a new list on every read, holding only apartments whose Deleted flag is false;
    /// changes to the returned list do not reach the collection.
    /// </summary>
    public List<TerritoryAddressApartment> TerritoryAddressApartmentsList => TerritoryAddressApartments.Where(i => !i.Deleted).ToList();

    /// <summary>
    /// Reads apartments through DataService, passing isJsonBackupFile through, and adds each
    /// unexpired one to the collection with PropertyChangeHandler42 attached. Expired ones are
    /// logged and skipped, and FlagState41 is set so a save follows. Any exception is logged and
    /// returned as (false, message); apartments added before the failure stay in the collection.
    /// </summary>
    public (bool WasImportSuccessful, string ErrorMessageText) LoadApartments(bool isJsonBackupFile)
    {
        try
        {
            var importItem = DataService.LoadTerritoryAddressApartments(ProgramConstants.MY_DATA_FOLDER, isJsonBackupFile);
            foreach (var current in importItem)
            {
                if (AccessRules.IsValidPastDate(current.ExpiryDate))
                {
                    // ----------
                    // Expired items are not added to the main list; they are only recorded.
                    DiagnosticLogger.RecordExpiredObject(this, current);

                    FlagState41 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(current);
                    current.PropertyChanged += PropertyChangeHandler42;

                    // Dispatcher.Invoke runs synchronously on the UI thread for each apartment, so
                    // the collection fills in load order one item at a time.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        TerritoryAddressApartments.Add(current);
                    }));
                }
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"Failed to import apartment addresses", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            // The message carries ex.ToString(), so the caller receives the exception type, text
            // and stack trace.
            return (false, @"An error occured: " + ex?.ToString());
        }
    }

    /// <summary>
    /// Upserts an apartment by ID. Unless the apartment comes from an import, it also stamps the
    /// apartment and the collection, schedules a sync, and may flag the apartment for the app.
    /// Unlike UpdateAddress, the import path still inserts the passed instance itself into the
    /// collection. FlagState41, logging and change notifications run on both paths.
    /// </summary>
    public void UpdateApartment(TerritoryAddressApartment oldApartmentAddress, bool isImportingData, bool ignoreCheckListRow)
    {
        using var _ = DiagnosticLogHelper.BeginOperation(@"Apartment", details: new Func<object>(() => GetAddressLogAddress(oldApartmentAddress.ID)));

        DiagnosticLogHelper.RememberRecord(oldApartmentAddress);
        // The handler is detached before it is attached, so an apartment that is already
        // subscribed keeps a single handler.
        oldApartmentAddress.PropertyChanged -= PropertyChangeHandler42;
        oldApartmentAddress.PropertyChanged += PropertyChangeHandler42;

        // Dispatcher.Invoke blocks until the upsert finishes, so the stamping below acts on an
        // instance that is already in the collection; if the same instance was already there,
        // nothing in the list changes.
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
            // The apartment is matched by ID: a new ID is added, and a different instance with
            // an existing ID replaces that item at its index.
            var existingApartment = TerritoryAddressApartments.FirstOrDefault(x => x.ID == oldApartmentAddress.ID);
            if (existingApartment == null)
            {
                TerritoryAddressApartments.Add(oldApartmentAddress);
            }
            else if (!ReferenceEquals(existingApartment, oldApartmentAddress))
            {
                TerritoryAddressApartments[TerritoryAddressApartments.IndexOf(existingApartment)] = oldApartmentAddress;
            }
        }));

        // ----------
        // If we are importing this data directly from another source, then there is no need to update the timestamp. Only update it if we are identifying changes made through the main app.
        if (!isImportingData)
        {
            // One timestamp value is written to both the collection and the apartment.
            var timestamp = HelperMethods.GetTimestampUtcNow;

            DataTimestamps.TerritoryAddressApartmentsTimestamp = timestamp;
            oldApartmentAddress.Timestamp = DataTimestamps.TerritoryAddressApartmentsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
            {
                // There is no LogAddress check on this path; only ignoreCheckListRow suppresses
                // the app flag.
                if (!ignoreCheckListRow)
                {
                    if (isTerritorySentToUser(null, oldApartmentAddress.TerritoryID))
                    {
                        oldApartmentAddress.SendToApp = true;
                    }
                }
            }
        }

        FlagState41 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjectChange(this, oldApartmentAddress, oldApartmentAddress.Deleted, isImportingData, ignoreCheckListRow);

        RaisePropertyChanged(nameof(TerritoryAddressApartments));
        RaisePropertyChanged(nameof(TerritoryAddressApartmentsList));
    }

    /// <summary>
    /// Bulk upsert without stamping or app flags; incoming apartments keep their own Timestamp.
    /// Within one call, a later input with the same ID as an earlier one replaces it, because the
    /// earlier one was already added. Null or empty input returns before any change.
    /// </summary>
    public void UpdateApartments(IReadOnlyList<TerritoryAddressApartment> upsertTerritoryAddressApartmentsList)
    {
        using var _ = DiagnosticLogHelper.BeginOperation(@"Apartment_List", details: new SharedValue<bool>(true));
        if (upsertTerritoryAddressApartmentsList == null || upsertTerritoryAddressApartmentsList.Count == 0) return;

        // Matching is by ID: an existing item is replaced at its index, and new IDs are appended.
        Application.Current.Dispatcher.InvokeOrExecute(() =>
        {
            // ----------
            // Does NOT need the UtcNow timestamp refreshed because only the UpdateApartment() function needs to do this.
            foreach (var current in upsertTerritoryAddressApartmentsList)
            {
                // ----------
                // Check to see if we need to add or update any of the existing apartment addresses.
                if(TerritoryAddressApartments.Any(x=> x.ID == current.ID))
                {
                    // Any cannot be true while FirstOrDefault returns null, so this always finds
                    // its item, which the incoming one takes the place of.
                    var existing = TerritoryAddressApartments.FirstOrDefault(x => x.ID == current.ID);
                    TerritoryAddressApartments[TerritoryAddressApartments.IndexOf(existing)] = current;
                }
                else
                {
                    TerritoryAddressApartments.Add(current);
                }
                
            }

        });

        // The save flag is set after the dispatcher work, and the logger receives the input list
        // as given.
        FlagState41 = true;
        ScheduleLogWrite();

        DiagnosticLogger.RecordObjects(this, upsertTerritoryAddressApartmentsList, x => x.ID, false, true, false);

        RaisePropertyChanged(nameof(TerritoryAddressApartments));
        RaisePropertyChanged(nameof(TerritoryAddressApartmentsList));
    }

    /// <summary>
    /// Field-level handler for apartments: ignores ID and LogAddress, otherwise restamps the item
    /// and the collection, may schedule a sync and flag the app, and requests a save. It also
    /// raises change notifications for both apartment properties.
    /// </summary>
    private void OnApartmentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TerritoryAddressApartment.ID) || e.PropertyName == nameof(TerritoryAddressApartment.LogAddress)) return;

        var senderApartmentAddress = (TerritoryAddressApartment)sender;

        var timestamp = HelperMethods.GetTimestampUtcNow;

        DataTimestamps.TerritoryAddressApartmentsTimestamp = timestamp;
        senderApartmentAddress.Timestamp = DataTimestamps.TerritoryAddressApartmentsTimestamp;

        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }

        if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
        {
            if (isTerritorySentToUser(null, senderApartmentAddress.TerritoryID))
            {
                senderApartmentAddress.SendToApp = true;
            }
        }

        FlagState41 = true;
        ScheduleLogWrite();

        RaisePropertyChanged(nameof(TerritoryAddressApartments));
        RaisePropertyChanged(nameof(TerritoryAddressApartmentsList));
    }

    /// <summary>
    /// Requests an apartment save without touching any record or timestamp.
    /// </summary>
    internal void MarkApartmentsDirty()
    {
        FlagState41 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Soft-deletes the apartment with the given ID; unknown IDs are ignored. DeleteAddress calls
    /// this for each child apartment with isImportingData false. The record stays in the collection
    /// after Delete runs.
    /// </summary>
    public void DeleteApartment(int apartmentAddressID, bool isImportingData)
    {
        using var _ = DiagnosticLogHelper.BeginOperation(@"Apartment");

        var existingTerritory = TerritoryAddressApartments.FirstOrDefault(i => i.ID == apartmentAddressID);
        if (existingTerritory != null)
        {
            var timestamp = HelperMethods.GetTimestampUtcNow;

            DataTimestamps.TerritoryAddressApartmentsTimestamp = timestamp;
            existingTerritory.Timestamp = DataTimestamps.TerritoryAddressApartmentsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
            {
                if (!isImportingData)
                {
                    if (isTerritorySentToUser(null, existingTerritory.TerritoryID))
                    {
                        existingTerritory.SendToApp = true;
                    }
                }
            }

            // ----------
            // Mark the Apartment record as deleted. This will allow us to share with others that this record is now gone. We keep the full record for a little bit until we update the lists for other users to match this one. Once the other users have these records removed, they are removed here also.
            DiagnosticLogger.RecordObjectChange(this, existingTerritory, true, false, isImportingData);
            // Delete gets the same timestamp as the item and the collection; the logger runs first
            // and is told explicitly that the item is deleted.
            existingTerritory.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(existingTerritory, @"Delete()");

            // ----------
            // Always update this field so that the lists are always auto-saved at the next possible opportunity.
            FlagState41 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(TerritoryAddressApartments));
            RaisePropertyChanged(nameof(TerritoryAddressApartmentsList));
        }
    }

    /// <summary>
    /// Restamps the main and three numbered apartment timestamps and every apartment with one UTC
    /// value, without requesting a save or sync.
    /// </summary>
    public void TouchApartmentTimestamps()
    {
        var timestamp = HelperMethods.GetTimestampUtcNow;

        DataTimestamps.TerritoryAddressApartmentsTimestamp = DataTimestamps.TerritoryAddressApartments1Timestamp = DataTimestamps.TerritoryAddressApartments2Timestamp = DataTimestamps.TerritoryAddressApartments3Timestamp = timestamp;

        foreach (var currentApartment in TerritoryAddressApartments.ToList())
        {
            currentApartment.Timestamp = timestamp;
        }
    }

    /// <summary>
    /// Clears all apartments, soft-deleted ones included, sets the four apartment timestamps to -1
    /// with sharing on or to 0 with it off, then requests a save.
    /// </summary>
    public void ResetApartments(bool isSharingEnabled)
    {
        using var _ = DiagnosticLogHelper.BeginOperation(@"Apartment_AllAddress_Instance");

        TerritoryAddressApartments.Clear();
        if (isSharingEnabled)
        {
            DataTimestamps.TerritoryAddressApartmentsTimestamp = DataTimestamps.TerritoryAddressApartments1Timestamp = DataTimestamps.TerritoryAddressApartments2Timestamp = DataTimestamps.TerritoryAddressApartments3Timestamp = -1;
        }
        else
        {
            DataTimestamps.TerritoryAddressApartmentsTimestamp = DataTimestamps.TerritoryAddressApartments1Timestamp = DataTimestamps.TerritoryAddressApartments2Timestamp = DataTimestamps.TerritoryAddressApartments3Timestamp = 0;
        }

        // ----------
        // Always update this field so that the lists are always auto-saved at the next possible opportunity.
        FlagState41 = true;
        ScheduleLogWrite();
    }

    #endregion
    #region TerritoryAssignments

    /// <summary>
    /// The collection is replaced, and the change raised, only when a different instance is
    /// assigned.
    /// </summary>
    public ObservableCollection<TerritoryAssignment> TerritoryAssignments
    {
        get => assignmentItems2;
        set 
        { 
            if (!ReferenceEquals(assignmentItems2, value))
            {
                assignmentItems2 = value;
                RaisePropertyChanged(nameof(TerritoryAssignments));
            }
        }
    }
    /// <summary>
    /// A fresh list on every read, holding the assignments whose Deleted flag is false.
    /// </summary>
    public List<TerritoryAssignment> TerritoryAssignmentsList => TerritoryAssignments.Where(i => !i.Deleted).ToList();

    /// <summary>
    /// Loads assignments while making sure a territory never loses all of its assignments. An
    /// expired assignment is dropped only while importItem still holds another one for its
    /// territory, and each drop shrinks that count. For example, take three expired assignments for
    /// territory 7: completed in January, completed in March, and open. January sees a count of 3
    /// and is dropped, March sees 2 and is dropped, and the open one sees 1 and is kept.
    /// </summary>
    public (bool WasImportSuccessful, string ErrorMessageText) LoadAssignments3(bool isJsonBackupFile)
    {
        try
        {
            var importItem = DataService.LoadTerritoryAssignments(ProgramConstants.MY_DATA_FOLDER, isJsonBackupFile);
            // Sorting on !HasValue puts assignments with a DateCompleted (false) ahead of open
            // ones (true), then orders by date. The loop walks this separate list, so removing
            // from importItem does not disturb it.
            var existingData = importItem.OrderBy(i => !i.DateCompleted.HasValue).ThenBy(i => i.DateCompleted).ToList();
            foreach (var current in existingData)
            {
                // ----------
                // An expired assignment is only dropped when its territory still has other assignments.
                if (AccessRules.IsValidPastDate(current.ExpiryDate) && importItem.Count(i => i.TerritoryID == current.TerritoryID) > 1)
                {
                    // ----------
                    // Remove this expired duplicate from the list.
                    importItem.Remove(current);
                    DiagnosticLogger.RecordExpiredObject(this, current);

                    FlagState42 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(current);
                    current.PropertyChanged += PropertyChangeHandler43;

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        TerritoryAssignments.Add(current);
                    }));
                }
            }

            // Notifications are raised once after the whole load, not once per item.
            RaisePropertyChanged(nameof(TerritoryAssignments));
            RaisePropertyChanged(nameof(TerritoryAssignmentsList));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"Failed to import assignments", () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, @"An error occured: " + ex?.ToString());
        }
    }

    /// <summary>
    /// Upserts an assignment, or records one from an import or from history. Only a normal edit,
    /// with neither isImportingData nor isAddingHistory set, restamps it, schedules a sync, and may
    /// flag it and its territory for the app. isAddingHistory still upserts but leaves timestamps
    /// as they are. The work runs through HelperMethods.RunOnUIThread.
    /// </summary>
    public void UpdateAssignment(TerritoryAssignment oldTerritoryAssignment, bool isImportingData, bool isAddingHistory)
    {
        // Finds the address of the assignment's territory by TerritoryID and yields null when
        // there is none. For history, it yields just the log address. Otherwise it adds the
        // territory's latest assignment: a missing DateCompleted is replaced by a far-future date,
        // so an open assignment sorts first. Action is Return when that assignment is completed
        // and Replace when it is still open.
        using var _ = DiagnosticLogHelper.BeginOperation(@"Assign", details: new Func<object>(() =>
        {
            var territoryAddress = TerritoryAddressesList.FirstOrDefault(i => oldTerritoryAssignment.TerritoryID == i.TerritoryID);
            if (territoryAddress == null)
            {
                return null;
            }

            if (isAddingHistory)
            {
                return GetAddressLogAddress(territoryAddress.ID);
            }

            var lastAssignment = TerritoryAssignmentsList.OrderByDescending(i => i.DateCompleted.GetValueOrDefault(new DateTime(2100, 1, 1))).FirstOrDefault(i => i.TerritoryID == oldTerritoryAssignment.TerritoryID);
            if (lastAssignment == null)
            {
                return new { 
                    Address = GetAddressLogAddress(territoryAddress.ID)
                };
            }
            else
            {
                return new
                {
                    Address = GetAddressLogAddress(territoryAddress.ID),
                    LastCompletedDate = lastAssignment.DateCompletedText,
                    LastCompletedBy = lastAssignment.GetPublisherName(PersonsList),
                    Action = lastAssignment.DateCompleted.HasValue ? @"Return" : @"Replace"
                };
            }
        }));

        HelperMethods.RunOnUIThread(() =>
        {
            oldTerritoryAssignment.PropertyChanged -= PropertyChangeHandler43;
            DiagnosticLogHelper.RememberRecord(oldTerritoryAssignment);
            oldTerritoryAssignment.PropertyChanged += PropertyChangeHandler43;

            TerritoryAssignment copyOfAssignment = null;

            if (isImportingData)
            {
                // The parameter is rebound to the export copy, and the rest of the lambda logs
                // that copy. On this path the collection is not changed and copyOfAssignment stays
                // null.
                oldTerritoryAssignment = oldTerritoryAssignment.CreateCopyForExport();
            }
            else
            {
                copyOfAssignment = oldTerritoryAssignment;

                RemoveFromOtherLists_UpsertTerritoryAssignment(oldTerritoryAssignment);
            }

            // ----------
            // Reset the timestamp so that it can be shared and also so that everything of this type is kept separated in another file.
            if (!isImportingData && !isAddingHistory)
            {
                DataTimestamps.TerritoryAssignmentsTimestamp = HelperMethods.GetTimestampUtcNow;
                oldTerritoryAssignment.Timestamp = DataTimestamps.TerritoryAssignmentsTimestamp;
            }

            if (!isImportingData && !isAddingHistory)
            {
                if (Congregation.CongregationSharingEnabled)
                {
                    ScheduleSync();
                }

                // The app flag requires CanSelfAssign to accept the assignment. The territory in
                // TerritoriesList whose ID equals the assignment's TerritoryID is flagged as well.
                if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories && CanSelfAssign(oldTerritoryAssignment))
                {
                    oldTerritoryAssignment.SendToApp = true;

                    var existingTerritory = TerritoriesList.FirstOrDefault(i => i.ID == oldTerritoryAssignment.TerritoryID);
                    if (existingTerritory != null)
                    {
                        existingTerritory.SendToApp = true;
                    }
                }
            }

            // ----------
            if (!isImportingData && !isAddingHistory)
            {
                DiagnosticLogger.RecordObjectChange(this, oldTerritoryAssignment, oldTerritoryAssignment.Deleted, isImportingData, isAddingHistory);
                DiagnosticLogHelper.RecordReplacement(copyOfAssignment, oldTerritoryAssignment);
            }
            else
            {
                DiagnosticLogger.RecordObjectChange(this, oldTerritoryAssignment, oldTerritoryAssignment.Deleted, isImportingData, isAddingHistory);
                DiagnosticLogHelper.RecordReplacement(copyOfAssignment, oldTerritoryAssignment);
            }

            // ----------
            FlagState42 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(TerritoryAssignments));
            RaisePropertyChanged(nameof(TerritoryAssignmentsList));
        });
    }

    /// <summary>
    /// Records every property change, ID included, then restamps the assignment and the collection.
    /// The app flag is set when CanSelfAssign accepts the assignment, or when the change is to
    /// DateAssigned, DateCompleted or one of the three assigned-ID properties. The territory with
    /// the matching ID is flagged along with it.
    /// </summary>
    private void OnAssignmentPropertyChanged3(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);

        var senderAssignment = (TerritoryAssignment)sender;

        // ----------
        DataTimestamps.TerritoryAssignmentsTimestamp = HelperMethods.GetTimestampUtcNow;
        senderAssignment.Timestamp = DataTimestamps.TerritoryAssignmentsTimestamp;

        // ----------
        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }

        if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
        {
            if (CanSelfAssign(senderAssignment) ||
                e.PropertyName == nameof(TerritoryAssignment.DateAssigned) ||
                e.PropertyName == nameof(TerritoryAssignment.DateCompleted) ||
                e.PropertyName == nameof(TerritoryAssignment.AssignedPublisherID) ||
                e.PropertyName == nameof(TerritoryAssignment.AssignedFieldServiceGroupID) ||
                e.PropertyName == nameof(TerritoryAssignment.AssignedPublicSpeakerCongregationID))
            {
                senderAssignment.SendToApp = true;

                // ----------
                var territoryTag = TerritoriesList.FirstOrDefault(i => i.ID == senderAssignment.TerritoryID);
                if (territoryTag != null)
                {
                    territoryTag.SendToApp = true;
                }
            }
        }

        FlagState42 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Soft-deletes an assignment by ID; unknown IDs are ignored. Only the collection timestamp is
    /// set here, not the item's Timestamp; Delete receives the same value.
    /// </summary>
    public void DeleteAssignment2(int territoryAssignmentID)
    {
        using var _ = DiagnosticLogHelper.BeginOperation(@"Assign_Instance");

        var existingTerritoryAssignment = TerritoryAssignments.FirstOrDefault(i => i.ID == territoryAssignmentID);
        if (existingTerritoryAssignment != null)
        {
            var timestamp = HelperMethods.GetTimestampUtcNow;

            DataTimestamps.TerritoryAssignmentsTimestamp = timestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
            {
                if (CanSelfAssign(existingTerritoryAssignment))
                {
                    existingTerritoryAssignment.SendToApp = true;

                    var existingTerritory = TerritoriesList.FirstOrDefault(i => i.ID == existingTerritoryAssignment.TerritoryID);
                    if (existingTerritory != null)
                    {
                        existingTerritory.SendToApp = true;
                    }
                }
            }

            DiagnosticLogger.RecordObjectChange(this, existingTerritoryAssignment, true, false, false);
            existingTerritoryAssignment.Delete(timestamp);
            DiagnosticLogHelper.RecordFieldChange(existingTerritoryAssignment, @"Delete()");

            FlagState42 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(TerritoryAssignments));
            RaisePropertyChanged(nameof(TerritoryAssignmentsList));
        }
    }

    /// <summary>
    /// Stamps the single assignment timestamp and every assignment, deleted ones included, with the
    /// current UTC time, without requesting a save or sync.
    /// </summary>
    public void TouchAssignmentTimestamps()
    {
        DataTimestamps.TerritoryAssignmentsTimestamp = HelperMethods.GetTimestampUtcNow;

        foreach (var currentTerritoryAssignment in TerritoryAssignments.ToList())
        {
            currentTerritoryAssignment.Timestamp = DataTimestamps.TerritoryAssignmentsTimestamp;
        }
    }

    /// <summary>
    /// Clears all assignments, sets the assignment timestamp to -1 with sharing on or to 0 with it
    /// off, then requests a save.
    /// </summary>
    public void ResetAssignments(bool isSharingEnabled)
    {
        using var _ = DiagnosticLogHelper.BeginOperation(@"Assign_AllAddress_Instance");

        TerritoryAssignments.Clear();
        if (isSharingEnabled)
        {
            DataTimestamps.TerritoryAssignmentsTimestamp = -1;
        }
        else
        {
            DataTimestamps.TerritoryAssignmentsTimestamp = 0;
        }

        // ----------
        // Always update this field so that the lists are always auto-saved at the next possible opportunity.
        FlagState42 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Same search as GenerateUniqueAddressId, but checked only against assignments, deleted ones
    /// included, so an assignment ID may equal an address or apartment ID. After 1000 collisions it
    /// throws InvalidOperationException.
    /// </summary>
    public int GenerateUniqueAssignmentId2()
    {
        for (int attempt = 0; attempt < 1000; attempt++)
        {
            int candidateID = RandomSource.Next(100000000, 1000000000);
            if (!TerritoryAssignments.Any(i => i.ID == candidateID))
            {
                return candidateID;
            }
        }

        throw new InvalidOperationException(@"Unable to generate a unique ID.");
    }
    #endregion
}
