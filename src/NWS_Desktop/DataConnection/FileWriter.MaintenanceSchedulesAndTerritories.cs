/*
 * Removes duplicate maintenance, visit activity, schedule, role and territory records by ID before
 * saving each kind through the shared WriteVersionedData method under its own file name constant.
 * Every public method makes two passes over its input list. The first groups by ID and writes a
 * DuplicateFiltered diagnostic entry for each ID that appears more than once. The second groups
 * again and passes only the first record of each ID on to be written as a new list, leaving the
 * caller's list unchanged. The logged Original is always the record that gets written, because
 * both passes take the first element of the same grouping.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    public partial class FileWriter
    {
        #region Maintenance Tasks

        /// <summary>
        /// Keeps the first occurrence of each task ID in input order, because GroupBy orders groups
        /// by the first appearance of their key and keeps source order within each group. For IDs
        /// 5, 7, 5, 5 the written list holds the first 5 and then the 7, and the two later 5s are
        /// reported as dropped. An empty list logs nothing and writes an empty list; a null list
        /// makes GroupBy throw before anything is logged or written.
        /// </summary>
        public void WriteMaintenanceTasks(List<MaintenanceTask> maintenanceTasks)
        {
            // Only IDs with two or more records produce a log entry, so a list whose IDs are all
            // distinct logs nothing here.
            foreach (var group in maintenanceTasks.GroupBy(t => t.ID).Where(a => a.Count() > 1))
            {
                // The payload is passed as a delegate, so the anonymous object and its Capture
                // calls are built only if DiagnosticLogHelper invokes it. Dropped holds every
                // record after the first, in input order.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.MAINTENANCE_TASKS_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            // The input is grouped a second time here instead of reusing the loop above, so the
            // write does not depend on whether any duplicates were found.
            WriteVersionedData(ProgramConstants.MAINTENANCE_TASKS_FILENAME,
                maintenanceTasks.GroupBy(t => t.ID).Select(a => a.First()).ToList());
        }

        #endregion

        #region Maintenance Task Categories

        /// <summary>
        /// Categories follow the same first-per-ID rule as tasks and are written under the
        /// categories file name.
        /// </summary>
        public void WriteMaintenanceTaskCategories(List<MaintenanceTaskCategory> maintenanceTaskCategories)
        {
            foreach (var group in maintenanceTaskCategories.GroupBy(c => c.ID).Where(a => a.Count() > 1))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.MAINTENANCE_TASK_CATEGORIES_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            // When two categories share an ID but differ in other fields, only the one earlier in
            // the list is saved, so a caller that wants the later version kept must place it
            // first.
            WriteVersionedData(ProgramConstants.MAINTENANCE_TASK_CATEGORIES_FILENAME,
                maintenanceTaskCategories.GroupBy(c => c.ID).Select(a => a.First()).ToList());
        }

        #endregion

        #region CO Visit Activities

        /// <summary>
        /// Visit activities use the same pattern. The lambda parameter name a refers to a record in
        /// the key selector and to a group in the filter, which is legal because each lambda has
        /// its own scope.
        /// </summary>
        public void WriteCOVisitActivities(List<COVisitActivity> cOVisitActivities)
        {
            foreach (var group in cOVisitActivities.GroupBy(a => a.ID).Where(a => a.Count() > 1))
            {
                // The Filename here must name the same constant as the write below, so that a log
                // entry points at the file whose records it dropped.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.CO_VISIT_ACTIVITIES_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            WriteVersionedData(ProgramConstants.CO_VISIT_ACTIVITIES_FILENAME,
                cOVisitActivities.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        #endregion

        #region Schedules

        /// <summary>
        /// Schedules are saved under the custom schedules file name. Duplicates are resolved the
        /// same way as the other record kinds.
        /// </summary>
        public void WriteSchedules(List<Schedule> schedules)
        {
            // Log the ALL of the duplicates
            foreach (var group in schedules.GroupBy(s => s.ID).Where(a => a.Count() > 1))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.CUSTOM_SCHEDULES_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            // Preserve the old behavior of only retaining the first
            WriteVersionedData(ProgramConstants.CUSTOM_SCHEDULES_FILENAME,
                schedules.GroupBy(s => s.ID).Select(a => a.First()).ToList());
        }

        #endregion

        #region Roles

        /// <summary>
        /// Roles use the same two passes. A role ID that occurs three times gives one log entry
        /// whose Dropped part holds two records.
        /// </summary>
        public void WriteRoles(List<Role> roles)
        {
            foreach (var group in roles.GroupBy(r => r.ID).Where(a => a.Count() > 1))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.ROLES_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            // The saved role list has exactly as many entries as there are distinct role IDs in
            // the input.
            WriteVersionedData(ProgramConstants.ROLES_FILENAME,
                roles.GroupBy(r => r.ID).Select(a => a.First()).ToList());
        }

        #endregion

        #region Territories

        /// <summary>
        /// Territories, and each territory related kind below, are written to separate files, so an
        /// ID is checked for duplicates only against records of the same kind.
        /// </summary>
        public void WriteTerritories(List<Territory> territories)
        {
            // Log the ALL of the duplicates
            foreach (var group in territories.GroupBy(t => t.ID).Where(a => a.Count() > 1))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.TERRITORIES_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            // Preserve the old behavior of only retaining the first
            WriteVersionedData(ProgramConstants.TERRITORIES_FILENAME,
                territories.GroupBy(t => t.ID).Select(a => a.First()).ToList());
        }

        #endregion

        #region Territory Addresses

        /// <summary>
        /// Two addresses count as duplicates only when their ID values are equal under the default
        /// equality of the ID type. Matching values in other fields play no part.
        /// </summary>
        public void WriteTerritoryAddresses(List<TerritoryAddress> territoryAddresses)
        {
            // Log the ALL of the duplicates
            foreach (var group in territoryAddresses.GroupBy(t => t.ID).Where(a => a.Count() > 1))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.TERRITORY_ADDRESSES_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            // Preserve the old behavior of only retaining the first
            WriteVersionedData(ProgramConstants.TERRITORY_ADDRESSES_FILENAME,
                territoryAddresses.GroupBy(t => t.ID).Select(a => a.First()).ToList());
        }

        #endregion

        #region Territory Address Apartments

        /// <summary>
        /// Apartments use the same pattern. The last record with a repeated ID never reaches the
        /// file, even if it was added most recently.
        /// </summary>
        public void WriteTerritoryAddressApartments(List<TerritoryAddressApartment> territoryAddressApartments)
        {
            // Log the ALL of the duplicates
            foreach (var group in territoryAddressApartments.GroupBy(a => a.ID).Where(a => a.Count() > 1))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.TERRITORY_ADDRESS_APARTMENTS_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            // Preserve the old behavior of only retaining the first
            WriteVersionedData(ProgramConstants.TERRITORY_ADDRESS_APARTMENTS_FILENAME,
                territoryAddressApartments.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        #endregion

        #region Territory Assignments

        /// <summary>
        /// Assignments use the same pattern. Each repeated assignment ID yields one log entry and
        /// one saved record.
        /// </summary>
        public void WriteTerritoryAssignments(List<TerritoryAssignment> territoryAssignments)
        {
            // Log the ALL of the duplicates
            foreach (var group in territoryAssignments.GroupBy(ta => ta.ID).Where(a => a.Count() > 1))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.TERRITORY_ASSIGNMENTS_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            // Preserve the old behavior of only retaining the first
            WriteVersionedData(ProgramConstants.TERRITORY_ASSIGNMENTS_FILENAME,
                territoryAssignments.GroupBy(ta => ta.ID).Select(a => a.First()).ToList());
        }

        #endregion

        #region Territory Campaigns

        /// <summary>
        /// Campaigns use the same pattern. Input order decides which of the records sharing an ID
        /// is saved.
        /// </summary>
        public void WriteTerritoryCampaigns(List<TerritoryCampaign> territoryCampaigns)
        {
            // Log the ALL of the duplicates
            foreach (var group in territoryCampaigns.GroupBy(tc => tc.ID).Where(a => a.Count() > 1))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.TERRITORY_CAMPAIGNS_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            // Preserve the old behavior of only retaining the first
            WriteVersionedData(ProgramConstants.TERRITORY_CAMPAIGNS_FILENAME,
                territoryCampaigns.GroupBy(tc => tc.ID).Select(a => a.First()).ToList());
        }

        #endregion

        #region Territory Labels

        /// <summary>
        /// Labels are handled the same way as every other kind in this class: duplicates are logged
        /// first, then the first record per ID is written.
        /// </summary>
        public void WriteTerritoryLabels(List<TerritoryLabel> territoryLabels)
        {
            // Log the ALL of the duplicates
            foreach (var group in territoryLabels.GroupBy(t => t.ID).Where(a => a.Count() > 1))
            {
                // This log entry is written before the save below runs, so it is recorded even if
                // the write then fails.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new
                {
                    Filename = ProgramConstants.TERRITORY_LABELS_FILENAME,
                    ID = group.Key,
                    Original = DiagnosticLogHelper.Capture(group.First()),
                    Dropped = DiagnosticLogHelper.Capture(group.Skip(1))
                });
            }

            // Preserve the old behavior of only retaining the first
            WriteVersionedData(ProgramConstants.TERRITORY_LABELS_FILENAME,
                territoryLabels.GroupBy(t => t.ID).Select(a => a.First()).ToList());
        }

        #endregion
    }
}
