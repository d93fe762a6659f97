using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.CongregationViewModels;

namespace NWS_Desktop.Tests
{
    // The import/export screen as its tests drive it: the commands ask for a file in a dialog and hand
    // it to a worker method, which the tests call with a file of their own.
    internal static class ImportExportScreen
    {
        // A congregation's data object as the screen reads it, made by its constructor; the licence
        // state, which the start's InitializeAsync makes, is set as it sets it.
        internal static CongregationDataViewModel Data(string id, params Person[] persons)
        {
            var data = new CongregationDataViewModel();
            data.Config = new AppConfigurationData { LOCAL_DATA_ENTROPY = "entropy", ZIP_KEY = "zip key", PERSONS_TRANSFER_KEY = "transfer key", PUBLIC_SPEAKERS_TRANSFER_KEY = "speakers key" };
            data.Settings = new Settings { ShortDateFormat = "yyyy-MM-dd" };
            // Names the language file gives: the "no category" entry, the data log's add/update word.
            data.ProgramUI = new ProgramUI { NoCategory = "-", AddUpdate = "Add/Update" };
            data.CongregationLanguageUI = new ProgramUI();
            data.ProgramLanguageCultureInfo = CultureInfo.InvariantCulture;
            data.Congregation = new Congregation { ID = id, Name = id };
            data.CongregationApp = new CongregationApp();
            data.CongregationTerritory = new CongregationTerritory();
            data.Persons = new ObservableCollection<Person>(persons);
            data.PublisherReports = new ObservableCollection<PublisherReport>();
            data.CongregationFieldServiceReports = new ObservableCollection<CongregationFieldServiceReport>();
            data.EmergencyContacts = new ObservableCollection<EmergencyContact>();
            data.SharedPersons = new ObservableCollection<SharedPerson>();
            data.PublicSpeakerCongregations = new ObservableCollection<PublicSpeakerCongregation>();
            data.PublicSpeakers = new ObservableCollection<Person>();
            data.Assignments = new ObservableCollection<Assignment>();
            data.MaintenanceTaskCategories = new ObservableCollection<MaintenanceTaskCategory>();
            data.MaintenanceTasks = new ObservableCollection<MaintenanceTask>();
            data.TerritoryCategories = new ObservableCollection<TerritoryCategory>();
            data.Territories = new ObservableCollection<Territory>();
            data.TerritoryAssignments = new ObservableCollection<TerritoryAssignment>();
            data.TerritoryAddresses = new ObservableCollection<TerritoryAddress>();
            data.TerritoryAddressApartments = new ObservableCollection<TerritoryAddressApartment>();
            data.FieldServiceGroups = new ObservableCollection<FieldServiceGroup>();
            data.DataTimestamps = new DataTimestamps();
            data.UserAccess = new UserAccess { PersonPublisherRecordsAccess = ViewAccessTypes.Edit, PublisherRecordsGroupID = -1, ScheduleMaintenanceAccess = ViewAccessTypes.Edit };
            typeof(CongregationDataViewModel).GetField("ViewState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(data, new LicenseState(data));
            return data;
        }

        // The screen's worker method of that name (with those parameter types, where it has overloads).
        internal static string Call(ImportExportViewModel screen, string method, params object[] arguments) =>
            (string)typeof(ImportExportViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, arguments);

        internal static string Call(ImportExportViewModel screen, string method, Type[] types, params object[] arguments) =>
            (string)typeof(ImportExportViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, types).Invoke(screen, arguments);

        internal static string TempFile(string extension) =>
            Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nws-tests")).FullName, Guid.NewGuid().ToString("N") + extension);
    }
}
