/*
 * Exports neighbour-congregation and public-speaker data to CSV files, a rebuilt speaker list via
 * fileWriter, or a PDF rendered from a template. Each worker method takes a target path and
 * returns a string: empty after the writes finish, the localized "file currently open" text on an
 * IOException, or the full exception text for anything else. The commands pass these workers as
 * delegates to congregationData helpers (PDFFileExists, HasOverwrittenFile), together with a path,
 * a caption and a congregation. Several commands first set SelectedPublicSpeakerCongregation from
 * the IsSelected flag, falling back to the entry whose ID is "-1". After a successful export they
 * store the chosen folder and file name for the next export.
 */
using CsvHelper;
using Microsoft.Win32;
using MicroMvvm;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

using NWS_Desktop;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        #region RegularMethods
        /// <summary>
        /// Chooses the scope from the congregation argument, then writes two CSV files built from
        /// the same filepath prefix: one listing congregations and one listing speakers. A null
        /// congregation or ID "-1" exports everything. A neighbour's ID exports only that
        /// congregation and its speakers. The own congregation's ID exports only local persons
        /// flagged UseForPublicTalksAway.
        /// </summary>
        private string BuildSpeakerExportFiles(string filepath, PublicSpeakerCongregation congregation)
        {
            //create a public speaker only for the selected congregation
            List<PublicSpeakerCongregation> publicSpeakerCongregations;
            List<Person> persons;
            string selectedCong = string.Empty;
            if (congregation is null || congregation.ID == "-1") //export all including self
            {
                publicSpeakerCongregations = congregationData.PublicSpeakerCongregationsWithSelf;
                persons = congregationData.PublicSpeakersList.OrderBy(a => a.LastName).ToList();
                // Local speakers are appended after the neighbour speakers, and each group is
                // sorted by last name; the speaker CSV re-sorts the combined list below, so this
                // order does not reach the file.
                persons.AddRange(congregationData.PersonsListHere.Where(a => a.UseForPublicTalksAway).OrderBy(person => person.LastName));
                // In the all-congregations case this label is the localized "All" text, a space
                // and the neighbour-congregations text; otherwise it is the congregation name. The
                // label becomes part of both file names.
                selectedCong = congregationData.ProgramUI.All + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.NeighborCongregations;
            }
            else if (congregation.ID != congregationData.Congregation.ID)
            {
                publicSpeakerCongregations = new List<PublicSpeakerCongregation>() { congregation };
                persons = congregationData.PublicSpeakersList.Where(a => a.CongregationID == congregation.ID).OrderBy(a => a.LastName).ToList();
                selectedCong = congregation.Name;
            }
            else //export all for self
            {
                publicSpeakerCongregations = new List<PublicSpeakerCongregation>() { congregation };
                persons = congregationData.PersonsListHere.Where(add => add.UseForPublicTalksAway).OrderBy(day => day.LastName).ToList();
                selectedCong = congregation.Name;
            }
            // filepath is used as a name prefix, not a folder: fixed text, today's date and the
            // scope label are appended to it. Slashes in the date are replaced by dashes so they
            // cannot act as path separators, so a date shown as 3/4/24 becomes 3-4-24.
            string fileName = filepath + @"-Neighbor_congregations_and_public_speakers_" + DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-') + "_" + selectedCong + @".csv";
            // Same pattern as the congregation file with the localized public-speakers text added
            // before the extension, so the two exports sit side by side with matching names.
            string speakersFileName = filepath + @"-Neighbor_congregations_and_public_speakers_" + DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-') + "_" + selectedCong + "_" + congregationData.ProgramUI.PublicSpeakers + @".csv";
            try
            {
                #region list of neighbor ongregations
                // Builds one 14-field record per congregation, ordered by circuit ID then name,
                // and turns the circuit ID into its name. The meeting time is written as H:mm:ss
                // in the invariant culture, so a 9:30 morning start is written "9:30:00" and 19:00
                // is written "19:00:00".
                List<CongregationInfo<string, string, string, DayOfWeek, string, string, string, string, string, string, string, string, string, string>> Neighborcongregations = publicSpeakerCongregations.OrderBy(a => a.CircuitID).ThenBy(a => a.Name).Select(by => new CongregationInfo<string, string, string, DayOfWeek, string, string, string, string, string, string, string, string, string, string>(
                      by.Name
                    , congregationData.GetCircuitName(by.CircuitID) // circuit
                    , by.KingdomHallAddress
                    , by.WeekendMeetingDay
                    , by.WeekendMeetingTime.ToString("H:mm:ss", CultureInfo.InvariantCulture)
                    , by.COBEFirstName
                    , by.COBELastName
                    , by.COBEPhone
                    , by.COBEEmail
                    , by.PTCFirstName
                    , by.PTCLastName
                    , by.PTCPhone
                    , by.PTCEmail
                    , by.Notes)).ToList();
                // The false argument makes StreamWriter overwrite any existing file rather than
                // append. The CsvWriter's leaveOpen of false means disposing it also closes the
                // underlying stream. The invariant culture keeps separators and number formats
                // independent of the user's locale.
                using (var writer = new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture, false))
                {
                    // CsvHelper writes a header row taken from the record type's members, then one
                    // row per congregation.
                    csv.WriteRecords(Neighborcongregations);
                }
                #endregion

                #region list of public speakers

                // Speakers are ordered by congregation ID, then by reversed full name. Circuit and
                // congregation IDs are translated to display names, and the talks-can-give value
                // is converted with the invariant culture.
                List<PersonRecord2<string, string, string, Privilege, string, string, string, string, string, int, int>> listPublicSpeakers = persons.OrderBy(a => a.CongregationID).ThenBy(key => key.FullNameReverse).Select(add => new PersonRecord2<string, string, string, Privilege, string, string, string, string, string, int, int>(
                         add.FullNameReverseComma
                        , congregationData.GetCircuitName(add.CircuitID)
                        , congregationData.GetCongregationNameForAssignment(add.CongregationID)
                        , add.Privilege
                        , add.PhoneHome
                        , add.PhoneMobile
                        , add.Email
                        , add.PublicTalksCanGive.ToString(CultureInfo.InvariantCulture)
                        , add.PublicNotes
                        , add.AwayFrequencyPeriod
                        , add.AwayFrequencyType)
                ).ToList();

                using (var writer = new StreamWriter(speakersFileName, false, System.Text.Encoding.UTF8))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture, false))
                {
                    csv.WriteRecords(listPublicSpeakers);
                }
                #endregion

                // Reached only after both files have been written and their writers disposed; an
                // empty string tells the caller the export worked.
                return string.Empty;
            }
            catch (IOException)
            {
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        /// <summary>
        /// Writes only the congregation list, including the own congregation, to exactly the path
        /// given, with no suffixes added. It uses the same columns and circuit-then-name order as
        /// the congregation file in BuildSpeakerExportFiles.
        /// </summary>
        private string ExportCongregationsToCsv(string filepath)
        {
            try
            {
                List<PublicSpeakerCongregation> publicSpeakerCongregations = congregationData.PublicSpeakerCongregationsWithSelf.OrderBy(add => add.CircuitID).ThenBy(by => by.Name).ToList();
                List<CongregationInfo<string, string, string, DayOfWeek, string, string, string, string, string, string, string, string, string, string>> PSCongregations = publicSpeakerCongregations.Select(by => new CongregationInfo<string, string, string, DayOfWeek, string, string, string, string, string, string, string, string, string, string>(
                      by.Name
                    , congregationData.GetCircuitName(by.CircuitID) // circuit
                    , by.KingdomHallAddress
                    , by.WeekendMeetingDay
                    , by.WeekendMeetingTime.ToString("H:mm:ss", CultureInfo.InvariantCulture)
                    , by.COBEFirstName
                    , by.COBELastName
                    , by.COBEPhone
                    , by.COBEEmail
                    , by.PTCFirstName
                    , by.PTCLastName
                    , by.PTCPhone
                    , by.PTCEmail
                    , by.Notes)).ToList();
                using (var writer = new StreamWriter(filepath, false, System.Text.Encoding.UTF8))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture, false))
                {
                    csv.WriteRecords(PSCongregations);
                    // Returning inside the using blocks still disposes, and so flushes, both
                    // writers before the caller receives the empty string.
                    return string.Empty;
                }
            }
            catch (IOException)
            {
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        /// <summary>
        /// Runs synchronously and hands the full local person list to
        /// sPublicSpeakerswithNonSpeakers.
        /// </summary>
        private void ExportToNwSchedulerAsync()
        {
            sPublicSpeakerswithNonSpeakers(congregationData.PersonsListHere);
        }
        /// <summary>
        /// Copies only the contact and speaking fields of each person into new Person objects, so
        /// the caller's objects are not changed by this method. Every copy has
        /// UseForPublicTalksAway forced to true. The copies and the single congregation are then
        /// passed to fileWriter.ExportPublicSpeakers.
        /// </summary>
        private string SavePublicSpeakersCopy(string filepath, List<Person> persons, PublicSpeakerCongregation publicSpeakerCongregation)
        {
            try
            {
                List<Person> newPersonList = new List<Person>();
                foreach (Person person in persons)
                    newPersonList.Add(new Person()
                    {
                        CongregationID = person.CongregationID,
                        ID = person.ID,
                        FirstName = person.FirstName,
                        LastName = person.LastName,
                        PhoneHome = person.PhoneHome,
                        PhoneMobile = person.PhoneMobile,
                        Email = person.Email,
                        Privilege = person.Privilege,
                        PublicTalksCanGive = person.PublicTalksCanGive,
                        AwayFrequencyPeriod = person.AwayFrequencyPeriod,
                        AwayFrequencyType = person.AwayFrequencyType,
                        UseForPublicTalksAway = true,
                        PublicNotes = person.PublicNotes
                    });

                fileWriter.ExportPublicSpeakers(new List<PublicSpeakerCongregation>() { publicSpeakerCongregation }, newPersonList, filepath);
                return string.Empty;
            }
            catch (IOException)
            {
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        /// <summary>
        /// Looks for the first template of type PrintUIPublicTalkWitnessing whose name contains
        /// "Public Speakers", using an ordinal, case-sensitive match. Without such a template no
        /// file is written and a failure message is returned. Otherwise the single congregation is
        /// exported as a PDF using the user's selected name-format index cast to NameFormat.
        /// </summary>
        private string ExportCongregationToPdfTemplate(string filepath, PublicSpeakerCongregation congregation)
        {
            try
            {
                TemplateFile template = congregationData.Templates.FirstOrDefault(y => y.Type == TemplateType.PrintUIPublicTalkWitnessing && y.Name.Contains("Public Speakers"));
                if (template != null)
                {
                    PublicSpeakerDocumentExporter print = new PublicSpeakerDocumentExporter(congregationData);
                    print.ExportSpeakerSchedule(new List<PublicSpeakerCongregation>() { congregation }, false, (NameFormat)congregationData.Settings.SelectedNameFormatIndex, template.FilePath, filepath, ExportFormat.Pdf);
                    return string.Empty;
                }
                else return congregationData.ProgramUI.ExportFailed + " Template not found";

            }
            catch (IOException)
            {
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        /// <summary>
        /// Unlike BuildSpeakerExportFiles, this writes outCongregation's raw CircuitID and its Name
        /// on every row, whatever congregation each person belongs to, and keeps the caller's
        /// order. A null list or null congregation is caught by the general handler and comes back
        /// as exception text.
        /// </summary>
        private string WritePublicSpeakersCsv(string filepath, List<Person> persons, PublicSpeakerCongregation outCongregation)
        {
            try
            {
                List<PersonRecord2<string, string, string, Privilege, string, string, string, string, string, int, int>> listPublicSpeakers = persons.Select(add => new PersonRecord2<string, string, string, Privilege, string, string, string, string, string, int, int>(
                             add.FullNameReverseComma
                            , outCongregation.CircuitID
                            , outCongregation.Name
                            , add.Privilege
                            , add.PhoneHome
                            , add.PhoneMobile
                            , add.Email
                            , add.PublicTalksCanGive.ToString(CultureInfo.InvariantCulture)
                            , add.PublicNotes
                            , add.AwayFrequencyPeriod
                            , add.AwayFrequencyType)
                    ).ToList();

                using (var writer = new StreamWriter(filepath, false, System.Text.Encoding.UTF8))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture, false))
                    csv.WriteRecords(listPublicSpeakers);
                return string.Empty;
            }
            catch (IOException)
            {
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        /// <summary>
        /// An async void method, so exceptions from the awaited call are not returned to the
        /// command. The selected congregation falls back to the ID "-1" entry when none is flagged.
        /// </summary>
        private async void ExportPublicSpeakersToPdfAsync()
        {
            SelectedPublicSpeakerCongregation = congregationData.PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.IsSelected);

            if (SelectedPublicSpeakerCongregation is null)
            {
                SelectedPublicSpeakerCongregation = congregationData.PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.ID == "-1");
            }

            // The report folder is chosen by passing the negation of PublicSpeakersHaveEmails
            // together with the stored speaker path and file name. The resolved congregation is
            // passed on as the last argument.
            await congregationData.PDFFileExists(ExportCongregationToPdfTemplate, congregationData.PublicSpeakersFolderpathReport(!congregationData.PublicSpeakersHaveEmails(), congregationData.PublicSpeakersFilepathReport, congregationData.PublicSpeakersFilenameReport), congregationData.ProgramUI.TalkAway, 43, SelectedPublicSpeakerCongregation);
        }
        private async void ExportPublicTalkScheduleAsync()
        {
            SelectedPublicSpeakerCongregation = congregationData.PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.IsSelected);

            if (SelectedPublicSpeakerCongregation is null)
            {
                SelectedPublicSpeakerCongregation = congregationData.PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.ID == "-1");
            }
            // The schedule is produced only when CurrentCongregationHasId completes with true.
            if (await congregationData.CurrentCongregationHasId())
                this.sPublicTalkSchedule(SelectedPublicSpeakerCongregation);
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each read of this property creates a new RelayCommand. The command parameter is the
        /// congregation to export. When PDFFileExists completes with true, the folder of the stored
        /// congregation report path is copied into PublisherFilepath.
        /// </summary>
        public ICommand ExportNeighborCongregationsAndPublicSpeakersToPDF => new RelayCommand<PublicSpeakerCongregation>(async a => 
            { if (await congregationData.PDFFileExists(BuildSpeakerExportFiles, congregationData.PublicSpeakerCongregationFolderpathReport(congregationData.PublicSpeakerCongregationFilepathReport, congregationData.PublicSpeakerCongregationFilenameReport), congregationData.ProgramUI.NeighborCongregations + " & " + congregationData.ProgramUI.PublicSpeakers, 67, a))
                    congregationData.PublisherFilepath = System.IO.Path.GetDirectoryName(congregationData.PublicSpeakerCongregationFilepathReport); });
        public ICommand ExportNeighborCongregationsToCSV => new RelayCommand(async () =>
        {
            // The destination is built from the last stored congregation report folder and file
            // name plus the "Neighbors" text.
            String fileName = congregationData.PublicSpeakerCongregationsFileDestination(congregationData.PublicSpeakerCongregationFilepathReport, congregationData.PublicSpeakerCongregationFilenameReport, "Neighbors");
            if (await congregationData.HasOverwrittenFile(ExportCongregationsToCsv, fileName, ".csv", congregationData.ProgramUI.ExportCSV, 59))
            {
                // Storing the folder and base name only after a true result means a cancelled or
                // failed export keeps the previous defaults.
                congregationData.PublicSpeakerCongregationFilepathReport = System.IO.Path.GetDirectoryName(fileName);
                congregationData.PublicSpeakerCongregationFilenameReport = System.IO.Path.GetFileNameWithoutExtension(fileName);
            }
        });
        public ICommand ExportPublicSpeakersAll => new RelayCommand(() =>
        {
            // Clearing the selection before opening the dialog leaves it bound to this view model
            // with no specific congregation.
            SelectedPublicSpeakerCongregation = null;
            ConfirmationDialog2 window = new ConfirmationDialog2()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            window.ShowDialog();
        }, () => congregationData.UserAccess.SchedulePublicTalksAccess != ViewAccessTypes.None);
        public ICommand ExportPublicSpeakersSelected => new RelayCommand<PublicSpeakerCongregation>(EditSelectedCongregation, a =>
        {
            return congregationData.UserAccess.SchedulePublicTalksAccess != ViewAccessTypes.None;
        });

        /// <summary>
        /// Stores the clicked congregation before opening the modal ConfirmDialog10, so the dialog,
        /// which binds to this view model, sees that congregation.
        /// </summary>
        private void EditSelectedCongregation(PublicSpeakerCongregation congregation)
        {
            SelectedPublicSpeakerCongregation = congregation;
            // send a specific PublicSpeakerCongregation
            ConfirmDialog10 window = new ConfirmDialog10()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            window.ShowDialog();
        }
        public ICommand ExportPublicSpeakersToNWScheduler => new RelayCommand(ExportToNwSchedulerAsync);
        public ICommand ExportPublicSpeakersToPDF => new RelayCommand(ExportPublicSpeakersToPdfAsync);
        /// <summary>
        /// Uses the same selection fallback as the PDF export. The destination name reads
        /// SelectedPublicSpeakerCongregation.Name, so one of the two lookups must find a
        /// congregation.
        /// </summary>
        public ICommand ExportPublicSpeakersToCSV => new RelayCommand(async () =>
        {
            SelectedPublicSpeakerCongregation = congregationData.PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.IsSelected);

            if (SelectedPublicSpeakerCongregation is null)
            {
                SelectedPublicSpeakerCongregation = congregationData.PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.ID == "-1"); ;
            }

            String fileName = congregationData.PublicSpeakerFileDestination(congregationData.PublicSpeakersFilepathReport, congregationData.PublicSpeakersFilenameReport, SelectedPublicSpeakerCongregation.Name);
            // The resolved congregation is passed along with WritePublicSpeakersCsv. On a true
            // result the folder and base name are stored for the next speaker export.
            if (await congregationData.HasOverwrittenFile(WritePublicSpeakersCsv, fileName, ".csv", congregationData.ProgramUI.ExportCSV, 43, SelectedPublicSpeakerCongregation))
            {
                congregationData.PublicSpeakersFilepathReport = System.IO.Path.GetDirectoryName(fileName);
                congregationData.PublicSpeakersFilenameReport = System.IO.Path.GetFileNameWithoutExtension(fileName);
            }
        });
        /// <summary>
        /// Shares the access gate used by the other speaker commands: enabled only when scheduling
        /// access is not None.
        /// </summary>
        public ICommand ExportPublicTalkSchedule => new RelayCommand(ExportPublicTalkScheduleAsync
         , () =>
        {
            return congregationData.UserAccess.SchedulePublicTalksAccess != ViewAccessTypes.None;
        });
        #endregion
    }
}
