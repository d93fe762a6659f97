using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Xunit;

namespace NWS_Desktop.Tests
{
    // Windows the program opens load their compiled layout, and notices under hidden names reach the
    // view's bindings.
    public class ViewsAndNoticesTests : IDisposable
    {
        public void Dispose() => Window.Answer = null;

        // The jobs stand behind the licence gate: the data object is registered (Gold, a month ahead)
        // and its user may edit everything.
        private static CongregationDataViewModel Data()
        {
            var data = new CongregationDataViewModel();
            data.Congregation.ID = "C1";
            data.ProgramUI = new ProgramUI();
            TestSetup.Registered(data);
            return data;
        }

        [Fact]
        public void Family_remove_asks_in_its_notice_dialog_and_removes_the_person_only_on_OK()
        {
            var data = Data();
            data.ProgramUI.AreYouSure = "Are you sure?";
            var person = new Person { ID = 1, FirstName = "Anna", LastName = "Berg" };
            data.SavePerson(person, false, false);
            var family = new Family { ID = data.GenerateFamilyId(), Name = "Berg" };
            data.SaveFamily(family, false);
            var screen = new FamilyViewModel(data) { SelectedFamily = family, SelectedPerson = person };
            screen.AddPersonToFamily.Execute(null);
            screen.SelectedPersonInFamily = screen.PersonsInFamily.Single();
            var dialogs = new List<Window>();

            Window.Answer = dialog => { dialogs.Add(dialog); return false; };
            screen.RemovePersonFromFamily.Execute(null);
            Assert.Equal(family.ID, person.FamilyID);

            Window.Answer = dialog => { dialogs.Add(dialog); return true; };
            Assert.True(screen.RemovePersonFromFamily.CanExecute(null));
            screen.RemovePersonFromFamily.Execute(null);

            Assert.Equal(0, person.FamilyID);
            Assert.Empty(screen.PersonsInFamily);
            Assert.Equal(2, dialogs.Count);
            // Each asks the program's question, which the dialog's XAML shows (its title).
            Assert.All(dialogs, dialog => { Assert.IsType<NoticeDialog>(dialog); Assert.Same(screen, dialog.DataContext); Assert.Equal("Are you sure?", dialog.Title); });
        }

        [Fact]
        public void Maintenance_screens_bound_task_list_is_read_again_after_New()
        {
            var screen = new MaintenanceScheduleViewModel(Data());
            // What the view's task list shows: its binding reads the list again on a notice of the
            // list's name or of all properties (an empty name), as WPF's bindings do.
            List<MaintenanceTask> shown = screen.MaintenanceTaskListByCategory;
            screen.PropertyChanged += (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(MaintenanceScheduleViewModel.MaintenanceTaskListByCategory))
                    shown = screen.MaintenanceTaskListByCategory;
            };

            Assert.True(screen.NewMaintenanceTask.CanExecute(null));
            screen.NewMaintenanceTask.Execute(null);

            Assert.Contains(screen.SelectedMaintenanceTask, shown);
        }
    }
}
