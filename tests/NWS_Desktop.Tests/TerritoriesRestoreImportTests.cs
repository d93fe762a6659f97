using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.CongregationViewModels;
using PublicSpeakerSharing;
using Xunit;
using static NWS_Desktop.Tests.ImportExportScreen;

namespace NWS_Desktop.Tests
{
    // Territories, a persons-only restore and persons and territories carried between congregations,
    // each followed from what the screen's controls bind to the saved or written result. Windows don't
    // load here: a control's binding is read from the view's XAML and set as WPF would set it.
    public class TerritoriesRestoreImportTests : IDisposable
    {
        public void Dispose() => System.Windows.Window.Answer = null;

        // The program runs Expired here; the territory screen stands behind the licence gate, so the
        // data object is registered (Gold, a month ahead) and its user may edit everything.
        private static CongregationDataViewModel Registered()
        {
            var data = new CongregationDataViewModel();
            data.Config = new AppConfigurationData { LOCAL_DATA_ENTROPY = "entropy" };
            data.Congregation.ID = "C1";
            TestSetup.Registered(data);
            return data;
        }

        // The territory screen as the main screen builds it (its other screens' windows don't load here).
        private static TerritoryAssignmentViewModel TerritoryScreen(CongregationDataViewModel data)
        {
            var main = (MainViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MainViewModel));
            main.TerritoryAssignmentsViewModel = new EmptyHolder();
            main.TerritoryAddressesViewModel = new EmptyHelper();
            main.SelectTerritoryAssignmentsView.Execute(null);
            return new TerritoryAssignmentViewModel(data, main);
        }

        // The path a control of the view binds: in MainWindow's template of the screen, or in a dialog's
        // window, the first element of that kind whose attribute's binding path holds the text.
        private static string Bound(string view, string element, string attribute, string pathPart)
        {
            XElement root = TestSetup.Xaml(view);
            if (view == "MainWindow")
                root = root.Descendants().Single(e => e.Name.LocalName == "DataTemplate" && (string)e.Attribute("DataType") == "{x:Type local:TerritoryAssignmentViewModel}");
            string path = root.Descendants().Where(e => e.Name.LocalName == element)
                .Select(e => ((string)e.Attribute(attribute) ?? "").Replace("{Binding ", "").Split(',', '}')[0])
                .FirstOrDefault(p => p.Contains(pathPart));
            Assert.True(path != null, $"{view} has no {element} whose {attribute} binds {pathPart}");
            return path;
        }

        // What WPF does with a binding: the value is set on the path's last property.
        private static void Set(object source, string path, object value)
        {
            string[] names = path.Split('.');
            foreach (string name in names.Take(names.Length - 1))
                source = source.GetType().GetProperty(name).GetValue(source);
            PropertyInfo property = source.GetType().GetProperty(names.Last());
            property.SetValue(source, Convert.ChangeType(value, property.PropertyType));
        }

        // What a binding reads: the path's properties one after another. A dialog's Owner is the main
        // window, whose data context's NWSDataObject is the data object.
        private static object Get(object source, string path)
        {
            foreach (string name in path.Replace("Owner.DataContext.NWSDataObject.", "").Split('.'))
                source = source.GetType().GetProperty(name).GetValue(source);
            return source;
        }

        private static void Run(object source, string commandPath) =>
            ((System.Windows.Input.ICommand)source.GetType().GetProperty(commandPath).GetValue(source)).Execute(null);

        [Fact]
        public async Task A_new_territory_is_numbered_and_typed_as_the_screen_binds_and_takes_an_address()
        {
            var data = Registered();
            var screen = TerritoryScreen(data);
            screen.NewTerritory.Execute(null);

            Set(screen, Bound("MainWindow", "TextBox", "Text", "TerritoryNumber"), "7");
            Set(screen, Bound("MainWindow", "ComboBox", "SelectedIndex", "TypeIndex"), (int)TerritoryTypes.LetterWriting);
            // A letter-writing territory needs no boundary: the address dialog opens.
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<InputDialog>(dialog);
                screen.SelectedTerritoryAddress.Number = "12";
                screen.SelectedTerritoryAddress.Street = "Main St";
                return true;
            };
            screen.NewTerritoryAddress.Execute(null);
            Assert.True(await data.SaveAsync());

            var territory = Assert.Single(data.FileReader.LoadTerritories(ProgramConstants.MY_DATA_FOLDER, false));
            Assert.Equal((7, TerritoryTypes.LetterWriting), (territory.Number, territory.Type));
            var address = Assert.Single(data.FileReader.LoadTerritoryAddresses(ProgramConstants.MY_DATA_FOLDER, false));
            Assert.Equal((territory.ID, "12", "Main St"), (address.TerritoryID, address.Number, address.Street));
        }

        [Fact]
        public async Task A_new_category_and_a_new_area_are_named_in_their_dialogs()
        {
            var data = Registered();
            var screen = TerritoryScreen(data);
            // Each dialog's New button, then its boxes, as the user types into them.
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<TextInputDialog2>(dialog);
                Run(screen, Bound("TextInputDialog2", "Button", "Command", "NewTerritoryCategory"));
                Set(screen, Bound("TextInputDialog2", "TextBox", "Text", ".Name"), "Town");
                Set(screen, Bound("TextInputDialog2", "TextBox", "Text", ".Code"), "T");
                return true;
            };
            screen.OpenTerritoryCategories.Execute(null);
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<TextInputDialog>(dialog);
                Run(screen, Bound("TextInputDialog", "Button", "Command", "NewTerritoryArea"));
                Set(screen, Bound("TextInputDialog", "TextBox", "Text", ".Name"), "North");
                return true;
            };
            screen.OpenTerritoryAreas.Execute(null);
            Assert.True(await data.SaveAsync());

            var category = Assert.Single(data.FileReader.LoadTerritoryCategories(ProgramConstants.MY_DATA_FOLDER, false), c => c.ID > 0);
            Assert.Equal(("Town", "T"), (category.Name, category.Code));
            Assert.Contains(data.FileReader.LoadTerritoryAreas(ProgramConstants.MY_DATA_FOLDER, false), a => a.Name == "North");
        }

        // The maintenance screen's Edit categories opens CategoryListDialog, whose New, Delete and OK show the program's texts.
        [Fact]
        public void The_category_dialogs_buttons_show_the_programs_texts()
        {
            var data = Registered();
            // A language file gives each label a text.
            foreach (var label in typeof(ProgramUI).GetProperties().Where(a => a.PropertyType == typeof(string) && a.CanWrite))
                label.SetValue(data.ProgramUI, label.Name);
            var shown = new List<object>();
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<CategoryListDialog>(dialog);
                shown.AddRange(new[] { "New", "Delete", "OK" }.Select(text => Get(data, Bound("CategoryListDialog", "Button", "Content", "ProgramUI." + text))));
                return true;
            };
            new MaintenanceScheduleViewModel(data).OpenMaintenanceTaskCategories.Execute(null);

            Assert.Equal(new[] { "New", "Delete", "OK" }, shown);
        }

        [Fact]
        public async Task Restoring_one_of_two_changed_persons_brings_back_only_that_person()
        {
            var data = TestSetup.Registered(new CongregationDataViewModel());
            data.Config.DATA_KEY = "data key";
            data.Config.ZIP_KEY = "zip key";
            data.Config.LOCAL_DATA_ENTROPY = "entropy";
            // A language file gives each label a text; the restore matches the chosen data types by label.
            foreach (var label in typeof(ProgramUI).GetProperties().Where(a => a.PropertyType == typeof(string) && a.CanWrite))
                label.SetValue(data.ProgramUI, label.Name);
            // The tests share one data folder: the backup is found by its congregation's own name.
            data.Congregation = new Congregation { ID = "C1", Name = "Lakeside" + Guid.NewGuid().ToString("N") };
            data.SavePerson(new Person { ID = 7, FirstName = "Anna", LastName = "Berg" }, false, false);
            data.SavePerson(new Person { ID = 8, FirstName = "Ben", LastName = "Dahl" }, false, false);
            data.FileWriter.WriteAutomaticBackup(false, throwOnError: true);
            string backupName = "_" + data.Congregation.Name + "_";
            var screen = new BackupRestoreViewModel(data);
            try
            {
                data.Persons.Single(p => p.ID == 7).FirstName = "Annie";
                data.Persons.Single(p => p.ID == 8).FirstName = "Benny";

                // The backup picked in the selector's list is loaded.
                System.Windows.Window.Answer = dialog =>
                {
                    Assert.IsType<MoreInformationNeeded_BackupSelector>(dialog);
                    Set(screen, Bound("MoreInformationNeeded_BackupSelector", "ListBox", "SelectedIndex", "Index"), screen.AutomaticBackups.FindIndex(a => a.FileName.Contains(backupName)));
                    return true;
                };
                screen.SelectAutomaticBackup.Execute(null);
                await CloudFunctionsTests.Until(() => screen.BackupLoaded, "the backup loaded");
                // Persons ticked as the one data type, Anna ticked; Restore confirmed.
                screen.CheckedDataTypesCanRestore = new ObservableCollection<object> { data.ProgramUI.Persons };
                screen.CheckedPersonsToRestore = new ObservableCollection<object>(screen.PersonsList.Where(a => a.ID == 7));
                System.Windows.Window.Answer = dialog => true;
                screen.RestoreData.Execute(null);
                await CloudFunctionsTests.Until(() => !screen.ProcessingBackupRestore, "the restore");
                Assert.True(await data.SaveAsync());

                Assert.Equal(new[] { "Anna", "Benny" }, data.FileReader.LoadPersons(ProgramConstants.MY_DATA_FOLDER, false).OrderBy(p => p.ID).Select(p => p.FirstName));
            }
            finally
            {
                data.LoadAutomaticBackups();
                File.Delete(data.AutomaticBackups.Single(a => a.FileName.Contains(backupName)).FilePath);
            }
        }

        // The Export persons dialog (MultiButtonDialog) lists the persons: two of three are ticked, with their
        // reports; its "to NWScheduler file" hands its export the persons ticked (its file picker can't open
        // here: the test hands the export's worker the file). The other congregation's persons import
        // ("import persons from NWScheduler file") reads the file chosen.
        [Fact]
        public async Task Two_of_three_persons_picked_for_export_are_imported_by_another_congregation_and_kept_at_its_next_start()
        {
            // The persons as the persons screen saves them.
            var source = Data("C1");
            foreach (var person in new[] { new Person { ID = 5, FirstName = "Anna", LastName = "Berg" }, new Person { ID = 6, FirstName = "Carl", LastName = "Dahl" }, new Person { ID = 7, FirstName = "Dora", LastName = "Ek" } })
                source.SavePerson(person, false, false);
            source.UserAccess.PersonInformationAccess = ViewAccessTypes.Edit;
            source.PublisherReports.Add(new PublisherReport { ID = 1, PersonID = 5, Date = new DateTime(2024, 3, 1), Hours = 12 });
            var target = Data("C2", new Person { ID = 5, FirstName = "Eva", LastName = "Falk" });
            string file = TempFile(".nwscongregation");
            var screen = new ImportExportViewModel(source, null);
            List<Person> picked = null;

            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<MultiButtonDialog>(dialog);
                // As WPF does, the buttons' parameter is read as the dialog opens and again when the data object says it changed.
                string parameter = Bound("MultiButtonDialog", "Button", "CommandParameter", "Persons");
                picked = (List<Person>)Get(source, parameter);
                source.PropertyChanged += (sender, e) => { if (string.IsNullOrEmpty(e.PropertyName) || parameter.EndsWith("." + e.PropertyName)) picked = (List<Person>)Get(source, parameter); };
                var listed = (IEnumerable<Person>)Get(source, Bound("MultiButtonDialog", "ListBox", "ItemsSource", "Persons"));
                foreach (Person person in listed.Where(p => p.FirstName != "Carl"))
                    Set(person, Bound("MultiButtonDialog", "CheckBox", "IsChecked", "IsSelected"), true);
                Set(screen, Bound("MultiButtonDialog", "CheckBox", "IsChecked", "IncludePublisherReports"), true);
                return true;
            };
            Assert.True(screen.ExportPersons.CanExecute(null));
            screen.ExportPersons.Execute(null);
            Assert.Equal(string.Empty, Call(screen, "WriteNWSchedulerFile", file, picked));
            Call(new ImportExportViewModel(target, null), "ImportKhsFile", file);
            Assert.True(await target.SaveAsync());
            // The next start loads the saved persons into an empty list; expired ones are left out.
            target.Persons.Clear();
            target.LoadPersons(false);

            Assert.Equal(new[] { "Anna", "Dora", "Eva" }, target.Persons.Select(p => p.FirstName).OrderBy(n => n));
            Assert.Equal(target.Persons.Single(p => p.FirstName == "Anna").ID, target.PublisherReports.Single().PersonID);
        }

        // A KHS member list read by the screen's "import congregation from KHS": its dialog offers the KHS
        // data types with persons, the schedule and reports ticked; the user leaves only persons ticked. OK
        // runs the import of the types ticked, whose log then asks for a file in a save dialog that can't
        // open here: the dialog is answered without OK, and the test hands the import's worker the file and
        // the types the dialog gives, mapped back by index as OK maps them. The persons come with the field
        // service groups they point at.
        [Fact]
        public void Persons_imported_from_a_khs_list_with_the_types_changed_keep_their_groups()
        {
            var target = Data("C2");
            // A language file gives each label a text; the types are told apart by theirs.
            foreach (var label in typeof(ProgramUI).GetProperties().Where(a => a.PropertyType == typeof(string) && a.CanWrite && a.GetValue(target.ProgramUI) == null))
                label.SetValue(target.ProgramUI, label.Name);
            string file = TempFile(".csv");
            File.WriteAllText(file, "firstlast,group_overseer\nDahl Carl,North\nBerg Anna,South\n");
            var screen = new ImportExportViewModel(target, null);
            var ticked = new List<string>();

            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<ImportDataTypesDialog>(dialog);
                Set(screen, Bound("ImportDataTypesDialog", "TextBox", "Text", "FileName"), file);
                var offered = (List<string>)Get(target, Bound("ImportDataTypesDialog", "ComboBoxAdv", "ItemsSource", "Types"));
                var selected = (ObservableCollection<string>)Get(screen, Bound("ImportDataTypesDialog", "ComboBoxAdv", "SelectedItems", "Types"));
                Assert.Contains(target.ProgramUI.PublisherReports, selected);
                selected.Clear();
                selected.Add(offered.Single(t => t == target.ProgramUI.Persons));
                ticked.AddRange(selected);
                return false;
            };
            screen.ImportPersonsFromKHS.Execute(null);
            Call(screen, "ImportKhsDataTypes", screen.SelectedKHSDataFileName, ticked.Select(t => (ImportDataType)target.ProgramUI.KHSDataToImportTypes.IndexOf(t)).ToList());

            Assert.Equal(new[] { ("Anna", "South"), ("Carl", "North") },
                target.Persons.OrderBy(p => p.FirstName).Select(p => (p.FirstName, target.FieldServiceGroups.SingleOrDefault(g => g.ID == p.FieldServiceGroupID)?.Name)));
        }

        // The territory screen's PDF of the ticked statuses' addresses: its button's command (DoUpdateLoad)
        // asks in the address types dialog (NoticeDialog2), where Not at home and Do not call are ticked,
        // then for the file in the save dialog. A PDF written is told as saved, with the question whether to
        // open it (No); a file that can't be written only sounds. Once the licence has lapsed, the exports are
        // refused.
        [Fact]
        public async Task The_ticked_statuses_addresses_are_written_to_a_pdf_and_the_exports_are_refused_once_expired()
        {
            var data = Registered();
            // A language file gives each label a text.
            foreach (var label in typeof(ProgramUI).GetProperties().Where(a => a.PropertyType == typeof(string) && a.CanWrite))
                label.SetValue(data.ProgramUI, label.Name);
            var screen = TerritoryScreen(data);
            var importExport = new ImportExportViewModel(data, null);
            var territory = new Territory { ID = 7, Number = 4, Type = TerritoryTypes.LetterWriting };
            data.Territories.Add(territory);
            foreach (var (id, street, status) in new[] { (101, "Elm", AddressVisitStatuses.NotHome), (102, "Oak", AddressVisitStatuses.DoNotCall), (103, "Ash", AddressVisitStatuses.Home) })
                data.TerritoryAddresses.Add(new TerritoryAddress { ID = id, TerritoryID = 7, Number = "1", Street = street, Status = (int)status });
            screen.SelectedTerritory = territory;
            // The buttons of the territory screen's template: its own commands and the import/export screen's.
            var exports = new[] { "ExportSelectedTerritory", "ExportAddresses", "ExportSelectedAddressTypesToPdf" }.Select(name =>
            {
                string path = Bound("MainWindow", "Button", "Command", name);
                return (System.Windows.Input.ICommand)(path.StartsWith("DataContext.") ? Get(importExport, path.Replace("DataContext.ImportExportViewModel.", "")) : Get(screen, path));
            }).ToList();
            Assert.All(exports, export => Assert.True(export.CanExecute(territory)));

            // What the user is told: a message's text and question, or the sound heard.
            var told = new List<object>();
            System.Windows.Window.Answer = dialog =>
            {
                if (dialog.GetType() == typeof(NoticeDialog2))
                {
                    Set(screen, Bound("NoticeDialog2", "CheckBox", "IsChecked", "NotHome"), true);
                    Set(screen, Bound("NoticeDialog2", "CheckBox", "IsChecked", "DoNotCall"), true);
                    return true;
                }
                Assert.IsType<MessageDialog4>(dialog);
                string Shown(string text) => ((System.Windows.Controls.TextBlock)typeof(MessageDialog7).GetField(text, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text;
                told.Add((Shown("txtMessage"), Shown("txtCaption")));
                return false;
            };
            System.Media.SystemSounds.Heard = told.Add;
            string written = TempFile(".pdf"), file = written;
            Microsoft.Win32.CommonDialog.Answer = dialog => { ((Microsoft.Win32.FileDialog)dialog).FileName = file; return true; };
            try
            {
                exports[2].Execute(territory);
                await CloudFunctionsTests.Until(() => told.Count == 1, "what the export tells");
                file = Path.Combine(TempFile(""), "addresses.pdf");
                exports[2].Execute(territory);
                await CloudFunctionsTests.Until(() => told.Count == 2, "what the export to a missing folder tells");
            }
            finally
            {
                Microsoft.Win32.CommonDialog.Answer = null;
                System.Media.SystemSounds.Heard = null;
            }

            Assert.Equal(new object[] { ("SavedSuccessfully", "OpenNow"), System.Media.SystemSounds.Asterisk }, told);
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(written))
            {
                string text = string.Concat(pdf.GetPages().Select(page => page.Text));
                Assert.Contains("Elm", text);
                Assert.Contains("Oak", text);
                Assert.DoesNotContain("Ash", text);
            }

            data.RegistrationProcessor.RegistrationExpiryDate = DateTime.Now.AddDays(-2);
            Assert.All(exports, export => Assert.False(export.CanExecute(territory)));
        }

        // Two territories exported from the territory screen (ExportTerritory, which its export buttons
        // hand the chosen file to); the other congregation reads the first with its territory import,
        // then both with its address import.
        [Fact]
        public void Territories_exported_are_imported_with_their_numbers_categories_and_types()
        {
            var source = Data("C1");
            source.TerritoryCategories.Add(new TerritoryCategory { ID = 1, Name = "Town", Code = "T" });
            var letters = new Territory { ID = 7, CategoryID = 1, Number = 4, Type = TerritoryTypes.LetterWriting };
            var shops = new Territory { ID = 8, CategoryID = 1, Number = 5, Type = TerritoryTypes.Business };
            source.Territories.Add(letters);
            source.Territories.Add(shops);
            source.TerritoryAddresses.Add(new TerritoryAddress { ID = 101, TerritoryID = 7, Number = "12", Street = "Main St" });
            source.TerritoryAddresses.Add(new TerritoryAddress { ID = 102, TerritoryID = 8, Number = "3", Street = "High St", AddressType = (int)TerritoryAddressTypes.Business });
            var target = Data("C2");
            string lettersFile = TempFile(".csv"), shopsFile = TempFile(".csv");

            var screen = new ImportExportViewModel(source, null);
            Assert.Equal(string.Empty, Call(screen, "ExportTerritory", letters, lettersFile));
            Assert.Equal(string.Empty, Call(screen, "ExportTerritory", shops, shopsFile));
            var importer = new TerritoryProcessor(target);
            importer.ImportTerritoriesByExcelFile(lettersFile, "", "", 0, false, false, false, false, false);
            importer.ImportTerritoryAddressesByExcelFile(lettersFile, "");
            importer.ImportTerritoryAddressesByExcelFile(shopsFile, "");

            var category = Assert.Single(target.TerritoryCategories);
            Assert.Equal(("Town", "T"), (category.Name, category.Code));
            Assert.Equal(new[] { (4, category.ID, TerritoryTypes.LetterWriting), (5, category.ID, TerritoryTypes.Business) },
                target.Territories.OrderBy(t => t.Number).Select(t => (t.Number, t.CategoryID, t.Type)));
            Assert.Equal(new[] { ("3", 5, TerritoryAddressTypes.Business), ("12", 4, TerritoryAddressTypes.House) },
                target.TerritoryAddresses.OrderBy(a => a.Street).Select(a => (a.Number, target.Territories.Single(t => t.ID == a.TerritoryID).Number, (TerritoryAddressTypes)a.AddressType)));
        }
    }
}
