/*
 * Writes the view model's data to storage through FileWriter, one write for each kind of data
 * whose dirty flag is set, and reports whether the pass finished. A call can first mark one
 * DataTypes value as changed, which sets that type's flag plus FlagState50, the flag that makes
 * the data timestamps be written. When dataTypeOnly is false, BuildDataToSend runs and then every
 * set flag is written in a fixed order. When dataTypeOnly is true, only the block matching
 * dataType runs, the timestamps are always written, and the flags of other types stay set for a
 * later full save. Saves are serialized by syncLock; on any exception the defaults are restored
 * through InitializeDefaults, the timestamps are marked for rewriting and false is returned.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region Data Saving

    /// <summary>
    /// Returns true when every selected write completed and false when any step threw, including an
    /// unmapped dataType; exceptions are not passed on to the caller. Example:
    /// SaveAsync(DataTypes.Person, true) sets FlagState17 and FlagState50, skips BuildDataToSend,
    /// writes only the persons and the timestamps, and leaves every other pending flag untouched.
    /// SaveAsync() with no arguments marks nothing new and writes whatever flags were already set.
    /// </summary>
    public async Task<bool> SaveAsync(DataTypes? dataType = null, bool dataTypeOnly = false)
    {
        // Only one SaveAsync pass runs at a time; a second caller waits here until the finally
        // block releases the lock, so two passes never interleave their writes.
        await syncLock.WaitAsync();

        // Records whether the timestamps write has started, so the catch block knows whether it
        // still has to roll back and rewrite the timestamp for dataType.
        bool timestampsSaved = false;

        // The outer try exists so the lock is released on every exit path, including both returns
        // and the rethrow-free catch path.
        try
        {
            // The operation scope opened by the using declaration below is disposed when this
            // inner block is left, so on failure it is closed before the catch block logs the
            // exception.
            try
            {
                using IDisposable operation = DiagnosticLogHelper.BeginOperation
                    (StringResolver.GetString(-280797449), null, DiagnosticLogHelper.LogEventKind.SaveScheduled, false, false);

                // Marking a type only raises its flag here; the write itself happens in the
                // matching block further down. Several enum values share one flag: the three
                // assignment types all set FlagState25, and each group of four territory, address
                // and apartment values sets a single flag.
                if (dataType.HasValue)
                {
                    switch (dataType.Value)
                    {
                        case DataTypes.Congregation:
                            // For this type IsExportEnabled serves as the dirty flag; the first
                            // write block below reads and clears it.
                            IsExportEnabled = true;
                            break;

                        case DataTypes.CongregationApp:
                            // IsSearchVisible serves as the dirty flag for CongregationApp and is
                            // cleared by the second write block.
                            IsSearchVisible = true;
                            break;

                        case DataTypes.CongregationSchedule:
                            FlagState01 = true;
                            break;

                        case DataTypes.CongregationTerritory:
                            FlagState02 = true;
                            break;

                        case DataTypes.CongregationAnnouncement:
                            FlagState04 = true;
                            break;

                        case DataTypes.CongregationDocument:
                            FlagState05 = true;
                            break;

                        case DataTypes.CongregationEvent:
                            FlagState03 = true;
                            break;

                        case DataTypes.CongregationFieldServiceReport:
                            FlagState06 = true;
                            break;

                        case DataTypes.FieldServiceGroup:
                            FlagState07 = true;
                            break;

                        case DataTypes.OtherGroup:
                            FlagState08 = true;
                            break;

                        case DataTypes.Family:
                            FlagState09 = true;
                            break;

                        case DataTypes.Circuit:
                            FlagState13 = true;
                            break;

                        case DataTypes.PublicSpeakerCongregation:
                            FlagState14 = true;
                            break;

                        case DataTypes.PublicSpeaker:
                            FlagState15 = true;
                            break;

                        case DataTypes.PublicSpeakerRequest:
                            FlagState16 = true;
                            break;

                        case DataTypes.MeetingAttendanceRecord:
                            FlagState10 = true;
                            break;

                        case DataTypes.LiteratureRequest:
                            FlagState11 = true;
                            break;

                        case DataTypes.LiteratureItem:
                            FlagState12 = true;
                            break;

                        case DataTypes.Person:
                            FlagState17 = true;
                            break;

                        case DataTypes.AwayPeriod:
                            FlagState18 = true;
                            break;

                        case DataTypes.EmergencyContact:
                            FlagState19 = true;
                            break;

                        case DataTypes.PublisherReport:
                            FlagState20 = true;
                            break;

                        case DataTypes.CLMSchedule:
                            FlagState21 = true;
                            break;

                        case DataTypes.CLMAssignment:
                            FlagState22 = true;
                            break;

                        case DataTypes.LocalNeed:
                            FlagState23 = true;
                            break;

                        case DataTypes.WeekendMeetingSchedule:
                            FlagState24 = true;
                            break;

                        case DataTypes.AssignmentPublicTalk:
                        case DataTypes.AssignmentWeekend:
                        case DataTypes.AssignmentFieldService:
                            FlagState25 = true;
                            break;

                        case DataTypes.Duty:
                            FlagState26 = true;
                            break;

                        case DataTypes.FieldServiceLocation:
                            FlagState27 = true;
                            break;

                        case DataTypes.FieldServiceMeeting:
                            // A few types use named fields (meetingsDirty, reservationsDirty,
                            // territoriesDirty, addressesDirty, areasDirty) instead of numbered
                            // flags; they are checked and cleared the same way below.
                            meetingsDirty = true;
                            break;

                        case DataTypes.FieldServiceTemplate:
                            FlagState29 = true;
                            break;

                        case DataTypes.PublicWitnessingLocation:
                            FlagState30 = true;
                            break;

                        case DataTypes.PublicWitnessingReservation:
                            reservationsDirty = true;
                            break;

                        case DataTypes.PublicWitnessingTemplate:
                            FlagState32 = true;
                            break;

                        case DataTypes.MaintenanceTaskCategory:
                            FlagState34 = true;
                            break;

                        case DataTypes.MaintenanceTask:
                            FlagState33 = true;
                            break;

                        case DataTypes.COVisitActivity:
                            FlagState35 = true;
                            break;

                        case DataTypes.Schedule:
                            FlagState36 = true;
                            break;

                        case DataTypes.Role:
                            FlagState37 = true;
                            break;

                        case DataTypes.Territory:
                        case DataTypes.Territory1:
                        case DataTypes.Territory2:
                        case DataTypes.Territory3:
                            territoriesDirty = true;
                            break;

                        case DataTypes.TerritoryAddress:
                        case DataTypes.TerritoryAddress1:
                        case DataTypes.TerritoryAddress2:
                        case DataTypes.TerritoryAddress3:
                            addressesDirty = true;
                            break;

                        case DataTypes.TerritoryAddressApartment:
                        case DataTypes.TerritoryAddressApartment1:
                        case DataTypes.TerritoryAddressApartment2:
                        case DataTypes.TerritoryAddressApartment3:
                            FlagState41 = true;
                            break;

                        case DataTypes.TerritoryAssignment:
                            FlagState42 = true;
                            break;

                        case DataTypes.TerritoryCampaign:
                            FlagState43 = true;
                            break;

                        case DataTypes.TerritoryLabel:
                            FlagState40 = true;
                            break;

                        case DataTypes.TerritoryArea:
                            areasDirty = true;
                            break;

                        case DataTypes.TerritoryCategory:
                            FlagState45 = true;
                            break;

                        case DataTypes.UserTask:
                            FlagState48 = true;
                            break;

                        case DataTypes.EmailTemplate:
                            FlagState47 = true;
                            break;

                        default:
                            // An unmapped type throws inside the try, so the catch block turns it
                            // into a false result and, when dataTypeOnly is set, a sync error
                            // report for that type.
                            throw new ArgumentOutOfRangeException(StringResolver.GetString(-280833897));
                    }

                    // Any marked type also sets the timestamps flag, so the timestamps block near
                    // the end runs in this pass.
                    FlagState50 = true;
                }

                // Only full saves prepare outgoing data first; type-limited saves skip this step.
                if (!dataTypeOnly)
                {
                    BuildDataToSend();
                }

                // Each block below follows one pattern. It runs only when its flag is set and
                // either this is a full save or dataType is the matching type. It clears the flag,
                // then runs the write on a thread-pool thread and awaits it. Clearing first means
                // that a flag raised again while the write runs stays set for the next save.
                if (IsExportEnabled
                    && (!dataTypeOnly || dataType == DataTypes.Congregation))
                {
                    IsExportEnabled = false;

                    // Task.Run moves the file work off the calling thread; awaiting each task
                    // keeps the writes strictly one after another, in the order of these blocks.
                    await Task.Run(SaveCongregation);
                }

                if (IsSearchVisible
                    && (!dataTypeOnly || dataType == DataTypes.CongregationApp))
                {
                    IsSearchVisible = false;

                    await Task.Run(SaveCongregationApp);
                }

                if (FlagState01
                    && (!dataTypeOnly || dataType == DataTypes.CongregationSchedule))
                {
                    FlagState01 = false;

                    await Task.Run(SaveCongregationSchedule);
                }

                if (FlagState02
                    && (!dataTypeOnly || dataType == DataTypes.CongregationTerritory))
                {
                    FlagState02 = false;

                    await Task.Run(() =>
                    {
                        // The congregation territory is passed as a single object, with no list
                        // copy as the collection blocks make.
                        FileWriter.WriteCongregationTerritory(CongregationTerritory);
                    });
                }

                // The blocks run in an order that differs from the flag numbering. For example,
                // FlagState13 to FlagState16 come before FlagState10 and FlagState09, so
                // reordering them changes the sequence of writes within one pass.
                if (FlagState03
                   && (!dataTypeOnly || dataType == DataTypes.CongregationEvent))
                {
                    FlagState03 = false;

                    await Task.Run(() =>
                    {
                        // ToList builds a new list on the background thread, and the writer
                        // receives that list rather than the live collection; the items themselves
                        // are still shared.
                        FileWriter.WriteCongregationEvents(CongregationEvents.ToList());
                    });
                }

                if (FlagState04
                    && (!dataTypeOnly || dataType == DataTypes.CongregationAnnouncement))
                {
                    FlagState04 = false;

                    await Task.Run(SaveCongregationAnnouncements);
                }

                if (FlagState05
                    && (!dataTypeOnly || dataType == DataTypes.CongregationDocument))
                {
                    FlagState05 = false;

                    await Task.Run(SaveCongregationDocuments);
                }

                if (FlagState06
                    && (!dataTypeOnly || dataType == DataTypes.CongregationFieldServiceReport))
                {
                    FlagState06 = false;

                    await Task.Run(SaveCongregationFieldServiceReports);
                }

                if (FlagState07
                    && (!dataTypeOnly || dataType == DataTypes.FieldServiceGroup))
                {
                    FlagState07 = false;

                    await Task.Run(SaveFieldServiceGroups);
                }

                if (FlagState08
                    && (!dataTypeOnly || dataType == DataTypes.OtherGroup))
                {
                    FlagState08 = false;

                    await Task.Run(SaveOtherGroups);
                }

                if (FlagState13
                    && (!dataTypeOnly || dataType == DataTypes.Circuit))
                {
                    FlagState13 = false;

                    await Task.Run(SaveCircuits);
                }

                if (FlagState14
                    && (!dataTypeOnly || dataType == DataTypes.PublicSpeakerCongregation))
                {
                    FlagState14 = false;

                    await Task.Run(SavePublicSpeakerCongregations);
                }

                if (FlagState15
                    && (!dataTypeOnly || dataType == DataTypes.PublicSpeaker))
                {
                    FlagState15 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WritePublicSpeakers(PublicSpeakers.ToList());
                    });
                }

                // IsDirty is handled only in full saves, and no case in the switch sets it. Unlike
                // the other blocks, it is cleared after the write, so it stays set if
                // SavePublicSpeakerRequestExports throws.
                if (IsDirty && !dataTypeOnly)
                {
                    await Task.Run(SavePublicSpeakerRequestExports);

                    IsDirty = false;
                }

                if (FlagState16
                   && (!dataTypeOnly || dataType == DataTypes.PublicSpeakerRequest))
                {
                    FlagState16 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WritePublicSpeakerRequests(PublicSpeakerRequests.ToList());
                    });
                }

                if (FlagState10
                    && (!dataTypeOnly || dataType == DataTypes.MeetingAttendanceRecord))
                {
                    FlagState10 = false;

                    await Task.Run(SaveMeetingAttendanceRecords);
                }

                if (FlagState11
                    && (!dataTypeOnly || dataType == DataTypes.LiteratureRequest))
                {
                    FlagState11 = false;

                    await Task.Run(SaveLiteratureRequests);
                }

                if (FlagState12 &&
                    (!dataTypeOnly || dataType == DataTypes.LiteratureItem))
                {
                    FlagState12 = false;

                    await Task.Run(() =>
                    {
                        // Items marked Inbuilt are filtered out, so only the remaining literature
                        // items reach the writer.
                        FileWriter.WriteLiteratureItems(LiteratureItems.Where(a => !a.Inbuilt).ToList());
                    });
                }

                if (FlagState17 && (!dataTypeOnly || dataType == DataTypes.Person))
                {
                    FlagState17 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WritePersons(Persons.ToList());
                    });
                }

                if (FlagState18
                    && (!dataTypeOnly || dataType == DataTypes.AwayPeriod))
                {
                    FlagState18 = false;

                    await Task.Run(SaveAwayPeriods);
                }

                if (FlagState19
                    && (!dataTypeOnly || dataType == DataTypes.EmergencyContact))
                {
                    FlagState19 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteEmergencyContacts(EmergencyContacts.ToList());
                    });
                }

                if (FlagState09
                    && (!dataTypeOnly || dataType == DataTypes.Family))
                {
                    FlagState09 = false;

                    await Task.Run(SaveFamilies);
                }

                if (FlagState20
                    && (!dataTypeOnly || dataType == DataTypes.PublisherReport))
                {
                    // The batch carries the owner and the report list into the background write.
                    // The list is copied on the calling thread before Task.Run starts, whereas the
                    // lambda blocks copy their collections inside the task.
                    PublisherReportBatch batch = new() { Owner = this };

                    FlagState20 = false;

                    batch.Reports = PublisherReports.ToList();

                    // WriteReports is a parameterless instance method, so it can be handed to
                    // Task.Run directly.
                    await Task.Run(batch.WriteReports);
                }

                if (FlagState21
                    && (!dataTypeOnly || dataType == DataTypes.CLMSchedule))
                {
                    FlagState21 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteCLMSchedules(CLMSchedules.ToList());
                    });
                }

                if (FlagState22
                    && (!dataTypeOnly || dataType == DataTypes.CLMAssignment))
                {
                    FlagState22 = false;

                    await Task.Run(SaveCLMAssignments);
                }

                if (FlagState23
                    && (!dataTypeOnly || dataType == DataTypes.LocalNeed))
                {
                    FlagState23 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteLocalNeeds(LocalNeeds.ToList());
                    });
                }

                if (FlagState24
                    && (!dataTypeOnly || dataType == DataTypes.WeekendMeetingSchedule))
                {
                    FlagState24 = false;

                    await Task.Run(SaveWeekendMeetingSchedules);
                }

                // Any of the three assignment types selects this block, matching the shared
                // FlagState25 set in the switch.
                if (FlagState25
                    && (!dataTypeOnly || dataType == DataTypes.AssignmentPublicTalk || dataType == DataTypes.AssignmentWeekend || dataType == DataTypes.AssignmentFieldService))
                {
                    FlagState25 = false;

                    await Task.Run(SaveAssignments);
                }

                if (FlagState26
                    && (!dataTypeOnly || dataType == DataTypes.Duty))
                {
                    FlagState26 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteDuties(Duties.ToList());
                    });
                }

                if (FlagState27
                    && (!dataTypeOnly || dataType == DataTypes.FieldServiceLocation))
                {
                    FlagState27 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteFieldServiceLocations(FieldServiceLocations.ToList());
                    });
                }

                // meetingsDirty is the flag for FieldServiceMeeting; the meetings list is copied
                // and written like the other collections.
                if (meetingsDirty
                    && (!dataTypeOnly || dataType == DataTypes.FieldServiceMeeting))
                {
                    meetingsDirty = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteFieldServiceMeetings(FieldServiceMeetings.ToList());
                    });
                }

                if (FlagState29
                    && (!dataTypeOnly || dataType == DataTypes.FieldServiceTemplate))
                {
                    FlagState29 = false;

                    await Task.Run(SaveFieldServiceTemplates);
                }

                if (FlagState30
                    && (!dataTypeOnly || dataType == DataTypes.PublicWitnessingLocation))
                {
                    FlagState30 = false;

                    await Task.Run(SavePublicWitnessingLocations);
                }

                if (reservationsDirty
                    && (!dataTypeOnly || dataType == DataTypes.PublicWitnessingReservation))
                {
                    reservationsDirty = false;

                    await Task.Run(SavePublicWitnessingReservations);
                }

                if (FlagState32
                    && (!dataTypeOnly || dataType == DataTypes.PublicWitnessingTemplate))
                {
                    FlagState32 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WritePublicWitnessingTemplates(PublicWitnessingTemplates.ToList());
                    });
                }

                if (FlagState33
                    && (!dataTypeOnly || dataType == DataTypes.MaintenanceTask))
                {
                    FlagState33 = false;

                    await Task.Run(SaveMaintenanceTasks);
                }

                if (FlagState34
                    && (!dataTypeOnly || dataType == DataTypes.MaintenanceTaskCategory))
                {
                    FlagState34 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteMaintenanceTaskCategories(MaintenanceTaskCategories.ToList());
                    });
                }

                if (FlagState35
                    && (!dataTypeOnly || dataType == DataTypes.COVisitActivity))
                {
                    FlagState35 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteCOVisitActivities(COVisitActivities.ToList());
                    });
                }

                if (FlagState36
                    && (!dataTypeOnly || dataType == DataTypes.Schedule))
                {
                    FlagState36 = false;

                    await Task.Run(SaveSchedules);
                }

                if (FlagState37
                    && (!dataTypeOnly || dataType == DataTypes.Role))
                {
                    FlagState37 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteRoles(Roles.ToList());
                    });
                }

                // Four territory values map to one flag, so a type-limited save for any one of
                // them writes all territories through SaveTerritories.
                if (territoriesDirty
                    && (!dataTypeOnly || dataType == DataTypes.Territory || dataType == DataTypes.Territory1 || dataType == DataTypes.Territory2 || dataType == DataTypes.Territory3))
                {
                    territoriesDirty = false;

                    await Task.Run(SaveTerritories);
                }

                if (addressesDirty
                    && (!dataTypeOnly || dataType == DataTypes.TerritoryAddress || dataType == DataTypes.TerritoryAddress1 || dataType == DataTypes.TerritoryAddress2 || dataType == DataTypes.TerritoryAddress3))
                {
                    addressesDirty = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteTerritoryAddresses(TerritoryAddresses.ToList());
                    });
                }

                // Like territories and addresses, any of the four apartment values selects this
                // one block.
                if (FlagState41
                    && (!dataTypeOnly || dataType == DataTypes.TerritoryAddressApartment || dataType == DataTypes.TerritoryAddressApartment1 || dataType == DataTypes.TerritoryAddressApartment2 || dataType == DataTypes.TerritoryAddressApartment3))
                {
                    FlagState41 = false;

                    await Task.Run(SaveTerritoryAddressApartments);
                }

                if (FlagState42
                    && (!dataTypeOnly || dataType == DataTypes.TerritoryAssignment))
                {
                    FlagState42 = false;

                    await Task.Run(SaveTerritoryAssignments);
                }

                if (FlagState43
                    && (!dataTypeOnly || dataType == DataTypes.TerritoryCampaign))
                {
                    FlagState43 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteTerritoryCampaigns(TerritoryCampaigns.ToList());
                    });
                }

                if (FlagState40
                    && (!dataTypeOnly || dataType == DataTypes.TerritoryLabel))
                {
                    FlagState40 = false;

                    await Task.Run(SaveTerritoryLabels);
                }

                if (areasDirty
                    && (!dataTypeOnly || dataType == DataTypes.TerritoryArea))
                {
                    areasDirty = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteTerritoryAreas(TerritoryAreas.ToList());
                    });
                }

                if (FlagState45
                    && (!dataTypeOnly || dataType == DataTypes.TerritoryCategory))
                {
                    FlagState45 = false;

                    await Task.Run(SaveTerritoryCategories);
                }

                // FlagState46 has no case in the switch and is written only on full saves. The
                // same holds for FlagState49, FlagState51, IsSaveEnabled and FlagState52 below.
                if (FlagState46
                    && !dataTypeOnly)
                {
                    FlagState46 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteDevices(Devices.ToList());
                    });
                }

                if (FlagState47
                    && (!dataTypeOnly || dataType == DataTypes.EmailTemplate))
                {
                    FlagState47 = false;

                    await Task.Run(SaveCustomEmailTemplates);
                }

                if (FlagState48
                    && (!dataTypeOnly || dataType == DataTypes.UserTask))
                {
                    FlagState48 = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteTasksUser(TasksUser.ToList());
                    });
                }

                if (FlagState49
                    && !dataTypeOnly)
                {
                    FlagState49 = false;

                    await Task.Run(SaveAutomaticTasks);
                }

                // Timestamps are written whenever a type was marked, and on every type-limited
                // save even if the flag is clear. timestampsSaved is set before the write starts,
                // so if this write throws, the catch block does not attempt it a second time.
                if (FlagState50 || dataTypeOnly)
                {
                    FlagState50 = false;
                    timestampsSaved = true;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteDataTimestamps(DataTimestamps);
                    });
                }

                if (FlagState51
                    && !dataTypeOnly)
                {
                    FlagState51 = false;

                    await Task.Run(() =>
                    {
                        // The current local time is formatted with the invariant culture, so the
                        // string passed to WriteEmailLog does not vary with the user's regional
                        // settings.
                        FileWriter.WriteEmailLog(DateTime.Now.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture), EmailLog);
                    });
                }

                // IsSaveEnabled acts as the settings dirty flag here and is cleared before the
                // settings are written.
                if (IsSaveEnabled
                    && !dataTypeOnly)
                {
                    IsSaveEnabled = false;

                    await Task.Run(() =>
                    {
                        FileWriter.WriteSettings(Settings);
                    });
                }

                if (FlagState52
                    && !dataTypeOnly)
                {
                    FlagState52 = false;

                    await Task.Run(SaveUserAccess);
                }

                // Reached only when every selected block finished without throwing.
                return true;
            }
            catch (Exception exception)
            {
                // The exception is wrapped so that the log call receives CreateFailureResult as a
                // callback rather than a prebuilt result.
                ExportOperation pendingOperation = new() { Failure = exception };

                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280797449), pendingOperation.CreateFailureResult, false);

                // Type-limited failures also roll back that type's timestamp and report to
                // SharingConnector1; full-save failures only log and reset.
                if (dataTypeOnly)
                {
                    // The rollback runs only when the timestamps block was not reached and a type
                    // is available to look up.
                    if (!timestampsSaved && dataType.HasValue)
                    {
                        long timestamp = AccessRules.GetDataTimestamp(dataType.Value, this);
                        // A stored value of -1 is kept as -1, and any other value is set to 0; for
                        // example, 1234 becomes 0 and -1 stays -1.
                        AccessRules.SetDataTimestamp(dataType.Value, this, timestamp == -1L ? -1 : 0);

                        // A failure while rewriting the timestamps is reported separately and does
                        // not prevent the report of the original exception below.
                        try
                        {
                            await Task.Run(() =>
                            {
                                FileWriter.WriteDataTimestamps(DataTimestamps);
                            });
                        }
                        catch (Exception writeException)
                        {
                            SharingConnector1.HandleSyncException(StringResolver.GetString(-280797449), writeException, true);
                        }
                    }

                    // The message prefix is followed by the enum name of dataType, and
                    // timestampsSaved tells the handler whether the timestamps write had already
                    // begun.
                    SharingConnector1.HandleSyncException(StringResolver.GetString(-280833811) + dataType.ToString(), pendingOperation.Failure, timestampsSaved);
                }

                // FlagState50 is set after InitializeDefaults, so it is true when this method
                // returns regardless of what the reset did, and the next save rewrites the
                // timestamps.
                InitializeDefaults();
                FlagState50 = true;
                ScheduleLogWrite();

                return false;
            }
        }
        finally
        {
            // Runs exactly once per call, after either return path, letting the next waiting save
            // proceed.
            syncLock.Release();
        }
    }

    #endregion

    /// <summary>
    /// Holds an owner and a report list so that the write can run as a parameterless method on the
    /// thread pool.
    /// </summary>
    private sealed class PublisherReportBatch
    {
        public CongregationDataViewModel Owner;
        public System.Collections.Generic.List<PublisherReport> Reports;

        /// <summary>
        /// Writes the stored list through the owner's FileWriter; Owner and Reports must both be
        /// set first, as SaveAsync does before starting the task.
        /// </summary>
        internal void WriteReports()
        {
            Owner.FileWriter.WritePublisherReports(Reports);
        }
    }

    /// <summary>
    /// Keeps the caught exception so that its failure result can be built later through
    /// CreateFailureResult.
    /// </summary>
    private sealed class ExportOperation
    {
        public Exception Failure;

        /// <summary>
        /// Builds a FailureResult2 of JObject from the data DiagnosticLogHelper.CaptureFailure
        /// returns for the stored exception; SaveAsync passes it as a delegate to the log call.
        /// </summary>
        internal object CreateFailureResult()
        {
            return new FailureResult2<Newtonsoft.Json.Linq.JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }
}
