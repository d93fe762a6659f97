using System;
using System.Collections.ObjectModel;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Get a count of all the items in Data that could be usd to send to the phone app
    /// </summary>
    public void BuildDataToSend()
    {
        // Rows are collected in a separate collection and assigned in one step at the end, so
        // anything bound to AppDataToSendSummary sees the finished list rather than rows being added one
        // by one. The order of the checks below is the order of the rows.
        ObservableCollection<AppDataToSend> tempCollection = [];

        // A single-object kind gets a row with Count 1 only when its flag is set. Otherwise it
        // gets no row here, though the zero-count loop below may still add one.
        if (Congregation.SendToApp) ///GetData contains Congregation.SendToApp
            tempCollection.Add(new AppDataToSend {  Type = DataTypes.Congregation,  Count = 1, IsSelected = true });

        if (CongregationApp.SendToApp) ///GetData contains CongregationApp.SendToApp
            tempCollection.Add(new AppDataToSend {  Type = DataTypes.CongregationApp,  Count = 1, IsSelected = true });

        if (CongregationSchedule.SendToApp) ///GetData contains CongregationSchedule.SendToApp
            tempCollection.Add(new AppDataToSend {  Type = DataTypes.CongregationSchedule,  Count = 1, IsSelected = true });

        if (CongregationTerritory.SendToApp) ///GetData contains CongregationTerritory.SendToApp
            tempCollection.Add(new AppDataToSend { Type = DataTypes.CongregationTerritory, Count = 1, IsSelected = true });

        // Each list kind counts only items with SendToApp set. For example, 5 announcements with 2
        // marked give a row with Count 2, and 0 marked give no row. ToList takes a snapshot before
        // counting, and every row starts with IsSelected true.
        var tempCongregationAnnouncements = CongregationAnnouncements.ToList().Count(a => a.SendToApp); ///GetData contains CongregationAnnouncement.SendToApp
        if (tempCongregationAnnouncements > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.CongregationAnnouncement, Count = tempCongregationAnnouncements, IsSelected = true });

        var tempCongregationDocuments = CongregationDocuments.ToList().Count(d => d.SendToApp); ///GetData contains CongregationDocuments.SendToApp
        if (tempCongregationDocuments > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.CongregationDocument, Count = tempCongregationDocuments, IsSelected = true });

        var tempCongregationEvents = CongregationEvents.ToList().Count(e => e.SendToApp); ///GetData contains CongregationEvent.SendToApp
        if (tempCongregationEvents > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.CongregationEvent, Count = tempCongregationEvents, IsSelected = true });

        ///If a type exists in Dta but none have SendToApp = true, force the count to 0
        foreach (var type in AppDataTypesToRefreshWithNoItems)
        {
            // This check only sees the rows added above it. A type in
            // AppDataTypesToRefreshWithNoItems gets a zero row unless one of the congregation or
            // announcement, document or event checks already added it. A type counted further down
            // is not yet in the list at this point, so moving the loop or the checks changes which
            // zero rows appear.
            if (tempCollection.Any(t => t.Type == type)) continue;
            // A zero row keeps the type in the list, selected, even though nothing of that type is
            // marked for sending.
            tempCollection.Add(new AppDataToSend { Type = type, Count = 0, IsSelected = true });
        }

        var tempFieldServiceGroups = FieldServiceGroups.ToList().Count(a => a.SendToApp); ///GetData contains FieldServiceGroup.SendToApp
        if (tempFieldServiceGroups > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.FieldServiceGroup, Count = tempFieldServiceGroups, IsSelected = true });

        var tempOtherGroups = OtherGroups.ToList().Count(p => p.SendToApp); ///GetData contains OtherGroup.SendToApp
        if (tempOtherGroups > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.OtherGroup, Count = tempOtherGroups, IsSelected = true });

        var tempFamilies = Families.ToList().Count(p => p.SendToApp); ///GetData contains Family.SendToApp
        if (tempFamilies > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.Family, Count = tempFamilies, IsSelected = true });

        var tempPublicSpeakerCongregations = PublicSpeakerCongregations.ToList().Count(p => p.SendToApp); ///GetData contains PublicSpeakerCongregation.SendToApp
        if (tempPublicSpeakerCongregations > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.PublicSpeakerCongregation, Count = tempPublicSpeakerCongregations, IsSelected = true });

        var tempPublicSpeakers = PublicSpeakers.ToList().Count(p => p.SendToApp); ///GetData contains PublicSpeakers.SendToApp
        if (tempPublicSpeakers > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.PublicSpeaker, Count = tempPublicSpeakers, IsSelected = true });

        var tempPersons = Persons.ToList().Count(p => p.SendToApp); ///GetData contains Person.SendToApp
        if (tempPersons > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.Person, Count = tempPersons, IsSelected = true });

        var tempAwayPeriods = AwayPeriods.ToList().Count(a => a.SendToApp); ///GetData contains AwayPeriod.SendToApp
        if (tempAwayPeriods > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.AwayPeriod, Count = tempAwayPeriods, IsSelected = true });

        var tempEmergencyContacts = EmergencyContacts.ToList().Count(a => a.SendToApp); ///GetData contains EmergencyContact.SendToApp
        if (tempEmergencyContacts > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.EmergencyContact, Count = tempEmergencyContacts, IsSelected = true });

        var tempPublisherReports = PublisherReports.ToList().Count(a => a.SendToApp); ///GetData contains PublisherReport.SendToApp
        if (tempPublisherReports > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.PublisherReport, Count = tempPublisherReports, IsSelected = true });

        ///CLM
        var tempCLMAssignments = CLMAssignments.ToList().Count(a => a.SendToApp); ///GetData contains CLMAssignment.SendToApp
        if (tempCLMAssignments > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.CLMAssignment, Count = tempCLMAssignments, IsSelected = true });

        var tempCLMSchedules = CLMSchedules.ToList().Count(s => s.SendToApp); ///GetData contains CLMSchedule.SendToApp
        if (tempCLMSchedules > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.CLMSchedule, Count = tempCLMSchedules, IsSelected = true });

        var tempLocalNeeds = LocalNeeds.ToList().Count(a => a.SendToApp); //GetData contains LocalNeed.SendToApp
        if (tempLocalNeeds > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.LocalNeed, Count = tempLocalNeeds, IsSelected = true });

        ///Weekend Meeting
        var tempWeekendMeetingSchedules = WeekendMeetingSchedules.ToList().Count(s => s.SendToApp); ///GetData contains WeekendMeetingSchedule.SendToApp
        if (tempWeekendMeetingSchedules > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.WeekendMeetingSchedule, Count = tempWeekendMeetingSchedules, IsSelected = true });

        ///Weekend Meeting
        var tempAssignmentWeekend = Assignments.ToList().Count(a => HelperMethods.IsPublicOrWeekendAssignment(a.Type) && a.SendToApp); ///GetData contains Assignment.SendToApp
        if (tempAssignmentWeekend > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.AssignmentWeekend, Count = tempAssignmentWeekend, IsSelected = true });

        ///Field Service
        var tempFieldServiceAssignments = Assignments.ToList().Count(a => HelperMethods.IsFieldServiceAssignment(a.Type)); ///GetData contains Assignment.SendToApp
        if (tempFieldServiceAssignments > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.AssignmentFieldService, Count = tempFieldServiceAssignments, IsSelected = true });

        var tempFieldServiceMeetings = FieldServiceMeetings.ToList().Count(s => s.SendToApp); ///GetData contains FieldServiceMeeting.SendToApp
        if (tempFieldServiceMeetings > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.FieldServiceMeeting, Count = tempFieldServiceMeetings, IsSelected = true });

        var tempFieldServiceLocations = FieldServiceLocations.ToList().Count(s => s.SendToApp); ///GetData contains FieldServiceLocation.SendToApp
        if (tempFieldServiceLocations > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.FieldServiceLocation, Count = tempFieldServiceLocations, IsSelected = true });

        var tempPublicWitnessingLocations = PublicWitnessingLocations.ToList().Count(s => s.SendToApp); ///GetData contains PublicWitnessingLocation.SendToApp
        if (tempPublicWitnessingLocations > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.PublicWitnessingLocation, Count = tempPublicWitnessingLocations, IsSelected = true });

        var tempPublicWitnessingReservations = PublicWitnessingReservations.ToList().Count(s => s.SendToApp); ///GetData contains PublicWitnessingReservation.SendToApp
        if (tempPublicWitnessingReservations > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.PublicWitnessingReservation, Count = tempPublicWitnessingReservations, IsSelected = true });

        var tempDuties = Duties.ToList().Count(d => d.SendToApp); ///GetData contains Duty.SendToApp
        if (tempDuties > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.Duty, Count = tempDuties, IsSelected = true });

        var tempMaintenanceTasks = MaintenanceTasks.ToList().Count(d => d.SendToApp); ///GetData contains MaintenanceTask.SendToApp
        if (tempMaintenanceTasks > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.MaintenanceTask, Count = tempMaintenanceTasks, IsSelected = true });

        var tempSchedules = Schedules.ToList().Count(d => d.SendToApp); ///GetData contains Schedule.SendToApp
        if (tempSchedules > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.Schedule, Count = tempSchedules, IsSelected = true });

        var tempRoles = Roles.ToList().Count(d => d.SendToApp); ///GetData contains Role.SendToApp
        if (tempRoles > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.Role, Count = tempRoles, IsSelected = true });

        ///Congregation Tools
        var tempCOVisitActivities = COVisitActivities.ToList().Count(d => d.SendToApp); ///GetData contains COVisitActivitiy.SendToApp
        if (tempCOVisitActivities > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.COVisitActivity, Count = tempCOVisitActivities, IsSelected = true });

        ///Territories
        var tempTerritories = Territories.ToList().Count(d => d.SendToApp); ///GetData contains Territory.SendToApp
        if (tempTerritories > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.Territory, Count = tempTerritories, IsSelected = true });

        var tempTerritoryAddress = TerritoryAddresses.ToList().Count(d => d.SendToApp); ///GetData contains TerritoryAddress.SendToApp
        if (tempTerritoryAddress > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.TerritoryAddress, Count = tempTerritoryAddress, IsSelected = true });

        var tempTerritoryAddressApartment = TerritoryAddressApartments.ToList().Count(d => d.SendToApp); ///GetData contains TerritoryAddressApartment.SendToApp
        if (tempTerritoryAddressApartment > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.TerritoryAddressApartment, Count = tempTerritoryAddressApartment, IsSelected = true });

        var tempTerritoryAssignments = TerritoryAssignments.ToList().Count(d => d.SendToApp); ///GetData contains TerritoryAssignment.SendToApp
        if (tempTerritoryAssignments > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.TerritoryAssignment, Count = tempTerritoryAssignments, IsSelected = true });

        var tempTerritoryCategories = TerritoryCategories.ToList().Count(d => d.SendToApp); ///GetData contains TerritoryCategory.SendToApp
        if (tempTerritoryCategories > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.TerritoryCategory, Count = tempTerritoryCategories, IsSelected = true });

        var tempTerritoryArea = TerritoryAreas.ToList().Count(d => d.SendToApp); ///GetData contains TerritoryArea.SendToApp
        if (tempTerritoryArea > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.TerritoryArea, Count = tempTerritoryArea, IsSelected = true });

        var tempTerritoryLabel = TerritoryLabels.ToList().Count(d => d.SendToApp); ///GetData contains TerritoryLabel.SendToApp
        if (tempTerritoryLabel > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.TerritoryLabel, Count = tempTerritoryLabel, IsSelected = true });

        var tempTerritoryCampaigns = TerritoryCampaigns.ToList().Count(d => d.SendToApp); ///GetData contains TerritoryCampaign.SendToApp
        if (tempTerritoryCampaigns > 0)
            tempCollection.Add(new AppDataToSend { Type = DataTypes.TerritoryCampaign, Count = tempTerritoryCampaigns, IsSelected = true });

        // AppDataToSendSummary is set through the application dispatcher, so the assignment runs on the
        // UI thread even when this method is called from another thread. Invoke waits until the
        // delegate has run, so the property is already replaced when the next line executes.
        System.Windows.Application.Current.Dispatcher.Invoke(delegate
        {
            AppDataToSendSummary = tempCollection;
        });

        // The change is raised after Invoke returns, so listeners read the new collection. This
        // notification is raised from the calling thread, not through the dispatcher.
        RaisePropertyChanged(nameof(AppDataToSendSummary));
    }
}
