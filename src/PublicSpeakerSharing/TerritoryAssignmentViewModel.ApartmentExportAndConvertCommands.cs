/*
 * Supplies the territory assignment view's commands for apartments, publisher notes, address
 * coordinates, exporting a territory's addresses, and converting a territory into a letter-writing
 * or phone territory. Most commands pair an action with a CanExecute that requires a selection, a
 * program status other than Expired, and edit access to territories. Apartments are either handed
 * to appContext.UpdateApartment straight away or staged in TerritoryAddressApartmentsToAdd, and
 * each path raises its own property-change notification afterwards. Before creating anything, the
 * apartment paths compare the territory's combined address and apartment count with
 * ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY. Conversion checks the
 * territory-count limits, asks for confirmation, copies addresses into a new territory and then
 * saves the selection.
 */
using CsvHelper;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing {
  internal sealed partial class TerritoryAssignmentViewModel : MicroMvvm.ObservableObject {

    /// <summary>
    /// Each read of the property builds a new RelayCommand. Clearing DateLastHome to null is
    /// allowed only while an apartment is selected, and the action checks for that itself as well.
    /// </summary>
    public ICommand ClearApartmentLastHome {
      get {
        return new MicroMvvm.RelayCommand(() => {
if (SelectedTerritoryAddressApartment != null) {
SelectedTerritoryAddressApartment.DateLastHome = null;
}
}
,
() => {
return SelectedTerritoryAddressApartment != null;
});
      }
    }

    /// <summary>
    /// Asks for confirmation before resetting the selected address's coordinates, and is enabled
    /// only while HasCoordinates is true.
    /// </summary>
    public ICommand ClearAddressCoordinates {
      get {
        return new MicroMvvm.RelayCommand(
() => {
var a = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) {
Owner = Application.Current.MainWindow,
DataContext = this
};
if (a.ShowDialog().GetValueOrDefault()) {
// The chained assignment sets both Latitude and Longitude to 0 in a single statement.
SelectedTerritoryAddress.Latitude = SelectedTerritoryAddress.Longitude = 0;
}
}
,
() => {
return SelectedTerritoryAddress != null && SelectedTerritoryAddress.HasCoordinates;
});
      }
    }

    public ICommand NewTerritoryAddressApartment {
      get {
        return new MicroMvvm.RelayCommand(() =>
{
AddApartment();
}
,
() => {
return CanAddApartment();
});
      }
    }

    /// <summary>
    /// Shares the status and edit-access gate used throughout this file, and also needs both a
    /// territory and an address to be selected.
    /// </summary>
    private bool CanAddApartment() {
      return SelectedTerritory != null && SelectedTerritoryAddress != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
    }

    /// <summary>
    /// Adds one apartment to the selected address and saves it through appContext at once. If the
    /// limit is exceeded, it shows a message and creates nothing.
    /// </summary>
    public void AddApartment() {
      // The limit counts addresses and apartments together, filtered by the selected territory's
      // ID, not by the selected address.
      if ((appContext.TerritoryAddressesList.Count(a => a.TerritoryID == SelectedTerritory.ID) + appContext.TerritoryAddressApartments.Count(a => a.TerritoryID == SelectedTerritory.ID)) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY) {
        var a = new MessageDialog2(appContext.ProgramUI.TerritoryExceedAddressAndApartmentLimit) {
Owner = Application.Current.MainWindow,
DataContext = this
};
        a.ShowDialog();
        return;
      }
      // The new apartment becomes the selection before its fields are filled in, so the view works
      // on this same object.
      SelectedTerritoryAddressApartment = new TerritoryAddressApartment();
      SelectedTerritoryAddressApartment.ID = appContext.GenerateUniqueAddressId();
      SelectedTerritoryAddressApartment.TerritoryID = SelectedTerritory.ID;
      SelectedTerritoryAddressApartment.TerritoryAddressID = SelectedTerritoryAddress.ID;
      // Uses the same StringResolver key as AddApartmentToPending, so both paths give a new
      // apartment the same starting Number text.
      SelectedTerritoryAddressApartment.Number = StringResolver.GetString(-280913978);
      // Persists the apartment through appContext straight away, whereas the pending variant only
      // adds it to TerritoryAddressApartmentsToAdd.
      appContext.UpdateApartment(SelectedTerritoryAddressApartment, false, false);
      RaisePropertyChanged(StringResolver.GetString(-280714867));
    }

    /// <summary>
    /// Creates apartments numbered 1 to SelectedTerritoryAddressApartmentRange for the selected
    /// address after a confirmation. The range is capped at 99 before the dialog shows it.
    /// </summary>
    public ICommand NewTerritoryAddressApartmentRange {
      get {
        return new MicroMvvm.RelayCommand(() => {
if (SelectedTerritoryAddressApartmentRange > 99) {
SelectedTerritoryAddressApartmentRange = 99;
}
var dialog = new MessageDialog4(appContext.ProgramUI.TerritoryAddApartmentNumberRangeMessage + StringResolver.GetString(-280913476) + SelectedTerritoryAddressApartmentRange, appContext.ProgramUI.AreYouSure, string.Empty) {
Owner = Application.Current.MainWindow,
DataContext = this
};
if (dialog.ShowDialog().GetValueOrDefault()) {
// The limit is checked again on every pass, so a range can stop partway through. Apartments added
// before the limit was hit are kept, and the same notification is still raised.
for (int i = 1; i<=SelectedTerritoryAddressApartmentRange; i++) {
if ((appContext.TerritoryAddressesList.Count(a => a.TerritoryID == SelectedTerritory.ID) + appContext.TerritoryAddressApartments.Count(a => a.TerritoryID == SelectedTerritory.ID)) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY) {
var b = new MessageDialog2(appContext.ProgramUI.TerritoryExceedAddressAndApartmentLimit) {
Owner = Application.Current.MainWindow,
DataContext = this
};
                  b.ShowDialog();
                  RaisePropertyChanged(StringResolver.GetString(-280714867));
                  return;
                }
                // Numbers are compared as exact strings against the selected address's apartments,
                // so existing numbers are skipped. For example, with a range of 5 and existing "2"
                // and "4", only 1, 3 and 5 are added.
                if (!SelectedTerritoryAddressApartments.Any(a => a.Number == i.ToString())) {
                  SelectedTerritoryAddressApartment = new TerritoryAddressApartment();
                  SelectedTerritoryAddressApartment.ID = appContext.GenerateUniqueAddressId();
                  SelectedTerritoryAddressApartment.TerritoryID = SelectedTerritory.ID;
                  SelectedTerritoryAddressApartment.TerritoryAddressID = SelectedTerritoryAddress.ID;
                  SelectedTerritoryAddressApartment.Number = i.ToString();
                  appContext.UpdateApartment(SelectedTerritoryAddressApartment, false, false);
                }
              }
              // After the loop, SelectedTerritoryAddressApartment holds the last apartment
              // created, or keeps its earlier value if every number already existed.
              RaisePropertyChanged(StringResolver.GetString(-280714867));
            }
          }
          ,
() => {
// A range of zero or less disables the command, because the loop would create nothing.
return SelectedTerritory != null && SelectedTerritoryAddress != null && SelectedTerritoryAddressApartmentRange > 0 && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
});
      }
    }

    public ICommand DeleteTerritoryAddressApartment {
      get {
        return new MicroMvvm.RelayCommand(() =>
{
DeleteApartment();
}
,
() => {
return CanDeleteApartment();
});
      }
    }

    private bool CanDeleteApartment() {
      return SelectedTerritoryAddress != null && SelectedTerritoryAddressApartment != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
    }

    /// <summary>
    /// Asks for a strong confirmation, then deletes every apartment in
    /// appContext.TerritoryAddressApartments that has IsSelected set, not only the apartments of
    /// the selected address.
    /// </summary>
    private void DeleteApartment() {
      var a = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure);
      a.Owner = Application.Current.MainWindow;
      a.DataContext = this;
      if (a.ShowDialog().GetValueOrDefault()) {
        // ToList takes a snapshot first, so deletions don't change the sequence that is being
        // enumerated.
        foreach (var item in appContext.TerritoryAddressApartments.Where(b => b.IsSelected).ToList()) {
          appContext.DeleteApartment(item.ID, false);
        }
        RaisePropertyChanged(StringResolver.GetString(-280714867));
      }
    }

    public ICommand NewTerritoryAddressApartmentToAdd {
      get {
        return new MicroMvvm.RelayCommand(() =>
{
AddApartmentToPending();
}
,
() => {
return SelectedTerritory != null && SelectedTerritoryAddress != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
});
      }
    }

    /// <summary>
    /// Works like AddApartment, except that the new apartment goes only into
    /// TerritoryAddressApartmentsToAdd and is not saved.
    /// </summary>
    public void AddApartmentToPending() {
      if ((appContext.TerritoryAddressesList.Count(a => a.TerritoryID == SelectedTerritory.ID) + appContext.TerritoryAddressApartments.Count(a => a.TerritoryID == SelectedTerritory.ID)) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY) {
        var a = new MessageDialog2(appContext.ProgramUI.TerritoryExceedAddressAndApartmentLimit) {
Owner = Application.Current.MainWindow,
DataContext = this
};
        a.ShowDialog();
        return;
      }
      SelectedTerritoryAddressApartment = new TerritoryAddressApartment();
      SelectedTerritoryAddressApartment.ID = appContext.GenerateUniqueAddressId();
      SelectedTerritoryAddressApartment.TerritoryID = SelectedTerritory.ID;
      SelectedTerritoryAddressApartment.TerritoryAddressID = SelectedTerritoryAddress.ID;
      SelectedTerritoryAddressApartment.Number = StringResolver.GetString(-280913978);
      TerritoryAddressApartmentsToAdd.Add(SelectedTerritoryAddressApartment);
      // Raises a different property name from the saved-apartment paths, because the pending list
      // is a separate collection.
      RaisePropertyChanged(StringResolver.GetString(-280734405));
    }

    public ICommand NewTerritoryAddressApartmentRangeToAdd {
      get {
        return new MicroMvvm.RelayCommand(() =>
{
AddApartmentRangeToPending();
}

,
() => {
return SelectedTerritory != null && SelectedTerritoryAddress != null && SelectedTerritoryAddressApartmentRange > 0 && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
});
      }
    }

    /// <summary>
    /// Pending version of the range command. It uses the same 99 cap, the same duplicate check
    /// against SelectedTerritoryAddressApartments and the same per-pass limit check.
    /// </summary>
    public void AddApartmentRangeToPending() {
      if (SelectedTerritoryAddressApartmentRange > 99) {
        SelectedTerritoryAddressApartmentRange = 99;
}
var dialog = new MessageDialog5(appContext.ProgramUI.TerritoryAddApartmentNumberRangeMessage + StringResolver.GetString(-280913476) + SelectedTerritoryAddressApartmentRange, appContext.ProgramUI.AreYouSure) {
Owner = Application.Current.MainWindow,
DataContext = this
};
      if (dialog.ShowDialog().GetValueOrDefault()) {
        for (int i = 1; i<=SelectedTerritoryAddressApartmentRange; i++) {
          // The loop adds only to TerritoryAddressApartmentsToAdd, which is not one of the counted
          // lists. So whatever this check finds on the first pass, it finds on every later pass
          // too.
          if ((appContext.TerritoryAddressesList.Count(a => a.TerritoryID == SelectedTerritory.ID) + appContext.TerritoryAddressApartments.Count(a => a.TerritoryID == SelectedTerritory.ID)) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY) {
var b = new MessageDialog2(appContext.ProgramUI.TerritoryExceedAddressAndApartmentLimit) {
Owner = Application.Current.MainWindow,
DataContext = this
};
            b.ShowDialog();
            RaisePropertyChanged(StringResolver.GetString(-280734405));
            return;
          }
          // Duplicates are checked against SelectedTerritoryAddressApartments, not against the
          // pending list, so running the command twice can stage the same numbers twice.
          if (!SelectedTerritoryAddressApartments.Any(a => a.Number == i.ToString())) {
            SelectedTerritoryAddressApartment = new TerritoryAddressApartment();
            SelectedTerritoryAddressApartment.ID = appContext.GenerateUniqueAddressId();
            SelectedTerritoryAddressApartment.TerritoryID = SelectedTerritory.ID;
            SelectedTerritoryAddressApartment.TerritoryAddressID = SelectedTerritoryAddress.ID;
            SelectedTerritoryAddressApartment.Number = i.ToString();
            TerritoryAddressApartmentsToAdd.Add(SelectedTerritoryAddressApartment);
          }
        }
        RaisePropertyChanged(StringResolver.GetString(-280734405));
      }
    }

    /// <summary>
    /// Removes the ticked items from the pending list only; nothing in appContext is deleted.
    /// </summary>
    public ICommand DeleteTerritoryAddressApartmentToAdd {
      get {
        return new MicroMvvm.RelayCommand(() => {
var dialog = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure) {
Owner = Application.Current.MainWindow,
DataContext = this
};
if (dialog.ShowDialog().GetValueOrDefault()) {
// Iterating a ToList snapshot lets Remove change the collection without breaking the loop.
foreach (var item in TerritoryAddressApartmentsToAdd.Where(a => a.IsSelected).ToList()) {
TerritoryAddressApartmentsToAdd.Remove(item);
}
    RaisePropertyChanged(StringResolver.GetString(-280734405));
  }
}
,
() => {
return SelectedTerritoryAddress != null && SelectedTerritoryAddressApartment != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
});
      }
    }

    /// <summary>
    /// Has no CanExecute, so the command is always enabled; the null check in the action covers the
    /// case where no address is selected.
    /// </summary>
    public ICommand ClearNotesFromPublisher {
      get {
        return new MicroMvvm.RelayCommand(() => {
if (SelectedTerritoryAddress != null) {
SelectedTerritoryAddress.NotesFromPublisher = string.Empty;
}
}
);
      }
    }

    public ICommand ClearApartmentNotesFromPublisher {
      get {
        return new MicroMvvm.RelayCommand(() =>
{
ClearApartmentPublisherNotes();
}
);
      }
    }

    private void ClearApartmentPublisherNotes() {
      if (SelectedTerritoryAddressApartment != null) {
        SelectedTerritoryAddressApartment.NotesFromPublisher = string.Empty;
      }
    }

    public ICommand CopyNotesFromPublisherToNotes {
      get {
        return new MicroMvvm.RelayCommand(() =>
{
CopyPublisherNotesToNotes();
}
);
      }
    }

    /// <summary>
    /// Moves the publisher notes into Notes, overwriting whatever Notes held before, and then
    /// empties NotesFromPublisher.
    /// </summary>
    private void CopyPublisherNotesToNotes() {
      if (SelectedTerritoryAddress != null) {
        SelectedTerritoryAddress.Notes = SelectedTerritoryAddress.NotesFromPublisher;
        SelectedTerritoryAddress.NotesFromPublisher = string.Empty;
      }
    }

    /// <summary>
    /// Apartment version of the same move. The publisher's text replaces Notes and
    /// NotesFromPublisher is then cleared.
    /// </summary>
    public ICommand CopyNotesApartmentFromPublisherToNotes {
      get {
        return new MicroMvvm.RelayCommand(() => {
if (SelectedTerritoryAddressApartment != null) {
SelectedTerritoryAddressApartment.Notes = SelectedTerritoryAddressApartment.NotesFromPublisher;
SelectedTerritoryAddressApartment.NotesFromPublisher = string.Empty;
}
}
);
      }
    }

    /// <summary>
    /// Passes method groups instead of lambdas. The CSV and PDF commands share
    /// CanExportAddressTypes as their gate.
    /// </summary>
    public ICommand ExportSelectedAddressTypes {
      get {
        return new MicroMvvm.RelayCommand(ExportSelectedAddressTypesToCsv, CanExportAddressTypes);
      }
    }

    /// <summary>
    /// The same addresses as a PDF (DoUpdateLoad), under the same gate.
    /// </summary>
    public ICommand ExportSelectedAddressTypesToPdf {
      get {
        return new MicroMvvm.RelayCommand(DoUpdateLoad, CanExportAddressTypes);
      }
    }

    /// <summary>
    /// Writes the selected territory's addresses whose status is ticked in the address types
    /// dialog to the CSV file the user names; an error text is shown.
    /// </summary>
    private void ExportSelectedAddressTypesToCsv() {
      // A result that is not exactly true, including null, cancels the export before any file
      // dialog appears.
      if (new NoticeDialog2() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() != true) {
        return;
      }
      // The suggested file name joins the congregation-language label for a territory, the
      // territory's DisplayNumber and the addresses label, separated by spaces.
      var saveFileDialog = new Microsoft.Win32.SaveFileDialog() { FileName = appContext.CongregationLanguageUI.Territory + " " + SelectedTerritory.DisplayNumber + " " + appContext.CongregationLanguageUI.TerritoryAddresses, DefaultExt = ".csv", Filter = Consts.CSVFilter };
      if (saveFileDialog.ShowDialog() != true) {
        return;
      }
      // The status list holds each AddressVisitStatuses value for which IsConvertTypeMatch returns
      // true. It is passed to ExportAddressesToCsv together with the selected territory.
      string log = ExportAddressesToCsv(saveFileDialog.FileName, SelectedTerritory, Enum.GetValues<AddressVisitStatuses>().Where(IsConvertTypeMatch).ToList());
      // An empty result means success. Any other text is shown as an error, including
      // ProgramUI.None when no rows matched.
      if (!string.IsNullOrWhiteSpace(log)) {
        new TwoLineMessageWindow(appContext.ProgramUI.Error, log) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
      }
    }

    private bool CanExportAddressTypes() {
      return SelectedTerritory != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
    }

    /// <summary>
    /// Writes the addresses of territory d whose status is listed in e to a CSV file at path a.
    /// Returns an empty string on success, ProgramUI.None when no row matches, or an error text
    /// otherwise.
    /// </summary>
    private string ExportAddressesToCsv(string a, NWS_Desktop.Models.Territory d, List<AddressVisitStatuses> e) {
      // When ShowAddressLanguage is set, the language at SelectedLanguageIndex filters the rows
      // and fills the Language column.
      var language = appContext.TerritoryAddressLanguages.ElementAtOrDefault(SelectedLanguageIndex);
      var rows = new List<object>();
      // Buildings of AddressType 1 pass this filter whatever their own status; their apartments
      // are filtered by status later on.
      var addresses = HelperMethods.OrderAddressesForTerritory(appContext.TerritoryAddressesList.Where(
(f) => {
return f.TerritoryID == d.ID && (f.AddressType == 1 || e.Contains((AddressVisitStatuses)f.Status));
}
), appContext.CongregationTerritory);
      foreach (var address in addresses) {
        // AddressType 1 is exported as one row per apartment whose own status is listed; the
        // building's status is not tested. Any other type is exported as a single row for the
        // address itself.
        if (address.AddressType != 1) {
          // With ShowAddressLanguage off, every matching address is exported whatever its
          // LanguageID.
          if (!ShowAddressLanguage || address.LanguageID == language.ID) {
            // Address rows and apartment rows keep the same columns in the same order, because
            // WriteRecords builds the header from the first record: an address row leaves
            // ApartmentId empty and an apartment row leaves AddressId empty.
            rows.Add(new {
TerritoryId = address.TerritoryID,
Territory = appContext.GetTerritoryName(0, d),
CategoryCode = appContext.GetCategoryCode(d.CategoryID),
Category = appContext.GetCategoryName(d.CategoryID),
AddressId = address.ID,
ApartmentId = string.Empty,
Apartment = string.Empty,
Number = address.Number,
Street = address.Street,
Suburb = address.Suburb,
PostalCode = address.PostalCode,
State = address.State,
Name = address.Name,
Phone = address.Phone,
AddressType = (TerritoryAddressTypes)address.AddressType,
Status = (AddressVisitStatuses)address.Status,
DateLastModified = address.Date1.HasValue ? address.Date1.Value.ToString(appContext.Settings.ShortDateFormat) : string.Empty,
Latitude = Convert.ToString(address.Latitude, CultureInfo.InvariantCulture),
Longitude = Convert.ToString(address.Longitude, CultureInfo.InvariantCulture),
Language = ShowAddressLanguage ? language.Name : string.Empty,
Notes = address.Notes,
NotesFromPublisher = address.NotesFromPublisher,
MarkerId = address.PersonID,
MarkerName = appContext.GetPersonLabel(address.PersonID, NameFormat.FirstNameLastName, false)
});
          }
        } else {
          // Apartments are matched by TerritoryAddressID and by their own status, and
          // OrderApartments orders them. For example, a building with three apartments, two of
          // them with listed statuses, produces two rows.
          foreach (var apartment in HelperMethods.OrderApartments(appContext.TerritoryAddressApartments.Where(g => g.TerritoryAddressID == address.ID && e.Contains((AddressVisitStatuses)g.Status)))) {
            // The language test uses the building's LanguageID, not the apartment's, so either all
            // of a building's apartments pass it or none do.
            if (!ShowAddressLanguage || address.LanguageID == language.ID) {
              rows.Add(new {
TerritoryId = apartment.TerritoryID,
Territory = appContext.GetTerritoryName(0, d),
CategoryCode = appContext.GetCategoryCode(d.CategoryID),
Category = appContext.GetCategoryName(d.CategoryID),
AddressId = string.Empty,
ApartmentId = apartment.ID,
Apartment = apartment.Number,
Number = address.Number,
Street = address.Street,
Suburb = address.Suburb,
PostalCode = address.PostalCode,
State = address.State,
Name = apartment.Name,
Phone = apartment.Phone,
AddressType = (TerritoryAddressTypes)address.AddressType,
Status = (AddressVisitStatuses)apartment.Status,
DateLastModified = apartment.Date1.HasValue ? apartment.Date1.Value.ToString(appContext.Settings.ShortDateFormat) : string.Empty,
Latitude = Convert.ToString(address.Latitude, CultureInfo.InvariantCulture),
Longitude = Convert.ToString(address.Longitude, CultureInfo.InvariantCulture),
Language = ShowAddressLanguage ? language.Name : string.Empty,
Notes = apartment.Notes,
NotesFromPublisher = apartment.NotesFromPublisher,
MarkerId = apartment.PersonID,
MarkerName = appContext.GetPersonLabel(apartment.PersonID, NameFormat.FirstNameLastName, false)
});
            }
          }
        }
      }
      // Returning before the file is opened means an existing file at path a is left untouched
      // when nothing matches.
      if (rows.Count == 0) {
        return appContext.ProgramUI.None;
      }
      try {
        // FileMode.Create truncates an existing file, and Encoding.UTF8 writes a byte-order mark
        // at the start.
        using (var writer = new StreamWriter(new FileStream(a, FileMode.Create), Encoding.UTF8)) {
          // InvariantCulture sets the CSV delimiter and the formatting, and the false argument
          // lets the CsvWriter dispose the StreamWriter.
          using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture, false)) {
            csv.WriteRecords(rows);
            return string.Empty;
          }
        }
      } catch (IOException) {
        // An IOException, such as a file locked by another program, maps to the message asking the
        // user to close the file.
        return appContext.ProgramUI.FileCurrentlyOpenPleaseClose;
      } catch (Exception ex) {
        // Any other failure returns the full exception text, which the caller shows as the error.
        return ex.ToString();
      }
    }

    public ICommand ConvertAddressesToLetterWriting {
      get {
        return new MicroMvvm.RelayCommand(
() => {
ConvertTerritory(TerritoryTypes.LetterWriting);
}
,
() => {
return CanConvertTerritory();
});
      }
    }

    public ICommand ConvertAddressesToPhoneWitnessing {
      get {
        return new MicroMvvm.RelayCommand(() => {
ConvertTerritory(TerritoryTypes.Phone);
}
,
() => {
return CanConvertTerritory();
});
      }
    }

    /// <summary>
    /// Only InPerson and Business territories can be converted, and only under the same status and
    /// edit-access gate as the other commands.
    /// </summary>
    private bool CanConvertTerritory() {
      if (SelectedTerritory != null && (SelectedTerritory.Type == TerritoryTypes.InPerson || SelectedTerritory.Type == TerritoryTypes.Business) && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Converts the selected territory into a new territory of type a. Limits are checked first,
    /// then PrepareConvertTerritory(a) runs before the dialog opens, because that dialog uses this
    /// view model as its DataContext.
    /// </summary>
    private void ConvertTerritory(TerritoryTypes a) {
      if (!CheckTerritoryLimits()) {
        return;
      }
      PrepareConvertTerritory(a);
      var b = new ConfirmDialog2() {
Owner = Application.Current.MainWindow,
DataContext = this
};
      if (b.ShowDialog().GetValueOrDefault()) {
        // The chosen category and area override those on NewConvertTerritory only when one was
        // picked in the dialog.
        if (NewConvertTerritoryCategory != null) {
          NewConvertTerritory.CategoryID = NewConvertTerritoryCategory.ID;
        }
        if (NewConvertTerritoryArea != null) {
          NewConvertTerritory.AreaID = NewConvertTerritoryArea.ID;
        }
        var c = new List<TerritoryAddress>();
        var d = new List<TerritoryAddressApartment>();
        // The phone conversion fills only the address list, so the apartment list stays empty. The
        // other conversion fills both lists.
        if (a == TerritoryTypes.Phone) {
          CopyAddressesWithPhones(c);
        } else {
          CopyAddressesAndApartments(c, d);
        }

        // The new territory is added only when at least one address was copied. Otherwise only the
        // territory list is refreshed and nothing is created.
        if (c.Count > 0) {
          appContext.AddTerritoryFromList(NewConvertTerritory, false);
          foreach (var e in c) {
            appContext.UpdateAddress(e, false, false);
          }
          foreach (var e in d) {
            appContext.UpdateApartment(e, false, false);
          }
          // Selecting the new territory switches the view to it after its addresses and apartments
          // have been handed to appContext.
          SelectedTerritory = NewConvertTerritory;
          // Dispatcher.Invoke raises the notification synchronously on the UI thread.
          Application.Current.Dispatcher.Invoke(() =>
RaisePropertyChanged("SelectedTerritory"));
        } else {
          Application.Current.Dispatcher.Invoke(() =>
RaisePropertyChanged("TerritoriesList"));
        }
        // Runs on both branches, so the view refreshes and the selection is saved even when
        // nothing was created.
        RaiseAllTerritoryProperties();
        SaveSelectedTerritory();
      }
    }

    /// <summary>
    /// Returns false, after showing a message, when adding another territory would break a limit.
    /// The checks run in order, so the first limit that applies decides which message appears.
    /// </summary>
    private bool CheckTerritoryLimits() {
      // Individual status is capped at 100 territories. For example, an Individual user with 150
      // territories gets the 100-territory message.
      if (appContext.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && appContext.TerritoriesList.Count >= 100) {
        var a = new MessageDialog2(appContext.ProgramUI.FeatureExceeded100Territories) {
Owner = Application.Current.MainWindow,
DataContext = this
};
        a.ShowDialog();
        return false;
      }
      // CongregationSilver is capped at 500, so Silver with 1000 territories gets the 500 message
      // rather than the 1000 one.
      if (appContext.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.CongregationSilver && appContext.TerritoriesList.Count >= 500) {
        var a = new MessageDialog2(appContext.ProgramUI.FeatureExceeded500Territories) {
Owner = Application.Current.MainWindow,
DataContext = this
};
        a.ShowDialog();
        return false;
      }
      // The 1000 cap applies to every status, including those not tested above.
      if (appContext.TerritoriesList.Count >= 1000) {
        var a = new MessageDialog2(appContext.ProgramUI.FeatureExceeded1000Territories) {
Owner = Application.Current.MainWindow,
DataContext = this
};
        a.ShowDialog();
        return false;
      }
      return true;
    }
  }
}
