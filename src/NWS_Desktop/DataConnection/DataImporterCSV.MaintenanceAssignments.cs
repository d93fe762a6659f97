using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using AssignToTypes = NWS_Desktop.UI_Objects.Enums.AssignToTypes;
using DutyTypes = NWS_Desktop.UI_Objects.Enums.DutyTypes;

namespace NWS_Desktop.DataConnection
{
    internal static partial class DataImporterCSV
    {
        /// <summary>
        /// Returns the report text, which stays empty when every row imports, and the new duties.
        /// The duties are only returned, not added to the data object here.
        /// </summary>
        public static (string, List<Duty>) ImportMaintenanceAssignmentsFromCSV(string fileName, NWSDataObject _nwsDataObject)
        {
            string debugOutput = "";
            List<Duty> duties = new List<Duty>();

            try
            {
                var records = HelperMethods.GetCSVRecords(fileName, false, false);

                foreach (dynamic record in records)
                {
                    // Left at the default value when the column is absent or not in "yyyyMM" form.
                    // The check further down rejects such rows, so an unparseable month counts the
                    // same as a missing one. A parsed value falls on the first day of that month.
                    DateTime date = new DateTime();
                    if (HelperMethods.HasProperty(record, "date"))
                        DateTime.TryParseExact(record.date, "yyyyMM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date);

                    string congregation = "";
                    if (HelperMethods.HasProperty(record, "congregation"))
                        congregation = record.congregation;

                    string name = "";
                    if (HelperMethods.HasProperty(record, "name"))
                        name = record.name;

                    AssignToTypes assignto = AssignToTypes.Person;
                    if (HelperMethods.HasProperty(record, "assignto"))
                    {
                        string assigntoStr = (record.assignto ?? "").ToString();
                        // Only the first letter counts, in any case. F gives a service group, O
                        // another group, and N or C a neighbour congregation. An empty or other
                        // value keeps the Person default.
                        char assigntoChar = assigntoStr.Length > 0 ? char.ToUpperInvariant(assigntoStr[0]) : '\0';
                        if (assigntoChar == 'F')
                            assignto = AssignToTypes.FieldServiceGroup;
                        else if (assigntoChar == 'O')
                            assignto = AssignToTypes.OtherGroup;
                        else if (assigntoChar == 'N' || assigntoChar == 'C')
                            assignto = AssignToTypes.NeighborCongregation;
                    }

                    // Any type other than U2, U3 or U4, compared without case, stays U1.
                    DutyTypes dutytype = DutyTypes.MaintenanceTaskU1;
                    if (HelperMethods.HasProperty(record, "type"))
                    {
                        var typeVal = record.type;
                        if (typeVal.ToLower() == "maintenancetasku2")
                        {
                            dutytype = DutyTypes.MaintenanceTaskU2;
                        }
                        else
                        {
                            if (typeVal.ToLower() == "maintenancetasku3")
                            {
                                dutytype = DutyTypes.MaintenanceTaskU3;
                            }
                            else
                            {
                                if (typeVal.ToLower() == "maintenancetasku4")
                                {
                                    dutytype = DutyTypes.MaintenanceTaskU4;
                                }
                            }
                        }
                    }

                    string maintenancetaskname = "";
                    if (HelperMethods.HasProperty(record, "maintenancetaskname"))
                        maintenancetaskname = record.maintenancetaskname;

                    string maintenancetaskcategory = "";
                    if (HelperMethods.HasProperty(record, "maintenancetaskcategory"))
                        maintenancetaskcategory = record.maintenancetaskcategory;

                    bool completed = false;
                    if (HelperMethods.HasProperty(record, "completed"))
                    {
                        string completedStr = (record.completed ?? "").ToString();
                        // Only a value starting with T or t counts as completed.
                        if (completedStr.Length > 0 && char.ToUpperInvariant(completedStr[0]) == 'T')
                            completed = true;
                    }

                    // Both the task name and its category name must match, ignoring case and
                    // surrounding spaces. The first such task in the list is used.
                    MaintenanceTask mt = _nwsDataObject.MaintenanceTasksList.FirstOrDefault(x =>
                        x.Name.Trim().ToLower() == maintenancetaskname.Trim().ToLower() && // Check Maintenance Task Name
                        _nwsDataObject.GetMaintenanceTaskCategoryName(x.CategoryID).Trim().ToLower() == maintenancetaskcategory.Trim().ToLower());// Check Maintenance Task Category

                    // The task is matched before the date and congregation are checked, so a row
                    // missing both is reported only as task not found.
                    if (mt == null)
                    {
                        debugOutput += " - Could not add Maintenance Assignment, Mainteanance Task not found." +
                            " Task: " + maintenancetaskcategory + " " + maintenancetaskname + Environment.NewLine;
                    }
                    else if (date != new DateTime() && !String.IsNullOrWhiteSpace(congregation))
                    {

                        Duty duty = new Duty
                        {
                            ID = _nwsDataObject.DutyNextID(),
                            Date = date,
                            Type = dutytype,
                            AssignTo = assignto,
                            MaintenanceTaskID = mt.ID
                        };

                        // Only this branch reads the congregation column, yet every row needs it
                        // to be non-empty to reach here.
                        if (assignto == AssignToTypes.NeighborCongregation)
                        {
                            // The list includes the congregation itself, so a row naming it is
                            // matched rather than added as a new neighbour.
                            PublicSpeakerCongregation psc = _nwsDataObject.PublicSpeakerCongregationsWithSelf.FirstOrDefault(x => x.Name.Trim().ToLower() == congregation.Trim().ToLower());
                            if (psc != null)
                            {
                                duty.NeighborCongregationID = psc.ID;
                            }
                            else
                            {
                                // Unlike the other assignee types, an unknown neighbour
                                // congregation never drops the row. It is created and the duty is
                                // linked to the new ID.
                                debugOutput += "   - Could not find existing Neighbor Congregation. Adding new Neighbor Congregation: " + congregation + Environment.NewLine;
                                PublicSpeakerCongregation newPSC = new PublicSpeakerCongregation
                                {
                                    ID = _nwsDataObject.PublicSpeakerCongregationNextID(),
                                    Name = congregation
                                };
                                _nwsDataObject.AddUpdatePublicSpeakerCongregation(newPSC, false);
                                duty.NeighborCongregationID = newPSC.ID;
                            }
                        }
                        else if (assignto == AssignToTypes.Person)
                        {
                            Person person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.DisplayName.Trim().ToLower() == name.Trim().ToLower());

                            if (person != null) //enough info to import
                            {
                                duty.UserID = person.PersonID;
                            }
                            else
                            {
                                debugOutput += " - Could not add Maintenance Assignment. Person not found: " + name + Environment.NewLine;
                                // The duty built above is discarded, and the row is reported
                                // instead of imported.
                                continue;
                            }
                        }
                        else if (assignto == AssignToTypes.FieldServiceGroup)
                        {
                            FieldServiceGroup group = _nwsDataObject.FieldServiceGroupsList.FirstOrDefault(x => x.Name.Trim().ToLower() == name.Trim().ToLower());
                            if (group != null)
                            {
                                // Group IDs are stored in UserID, the same field used for a
                                // person.
                                duty.UserID = group.ID;
                            }
                            else
                            {
                                debugOutput += " - Could not add Maintenance Assignment. Field Service Group not found: " + name + Environment.NewLine;
                                continue;
                            }
                        }
                        else if (assignto == AssignToTypes.OtherGroup)
                        {
                            OtherGroup group = _nwsDataObject.OtherGroupsList.FirstOrDefault(x => x.Name.Trim().ToLower() == name.Trim().ToLower());
                            if (group != null)
                            {
                                duty.UserID = group.ID;
                            }
                            else
                            {
                                debugOutput += " - Could not add Maintenance Assignment. Other Group not found: " + name + Environment.NewLine;
                                continue;
                            }
                        }

                        // The task's completion date is recorded only after the assignee has been
                        // resolved, so rows skipped by a continue above never mark the task done.
                        if (completed)
                        {
                            mt.AddDate(duty.Date);
                        }

                        duties.Add(duty);
                    }
                    else
                    {
                        debugOutput += " - Could not add Maintenance Assignment. Date or Congregation not found." +
                            " Date: " + date.ToString() + ", " +
                            "Congregation: " + congregation + Environment.NewLine;
                    }

                }

            }
            catch (System.IO.IOException)
            {
                debugOutput += "DataImporterCSV - Import Maintenance Assignments from CSV - IOERROR" + Environment.NewLine;
                debugOutput += "CSV File already open. Please close before Importing." + Environment.NewLine;
            }
            catch (Exception ex)
            {
                debugOutput += "DataImporterCSV - ImportMaintenanceAssignmentsFromCSV()" + Environment.NewLine + ex.ToString();
            }

            // After an exception, the duties built before it are still returned alongside the
            // error text.
            return (debugOutput, duties);
        }
    }
}
