/*
 * Hosts the congregation calendar view and two helpers bound from it. The view sizes the calendar
 * from its own height and from the number of week rows the displayed month needs. It writes that
 * height into the calendar view model reached through a MainViewModel DataContext, and it redraws
 * the month's days shortly after mouse capture, selection changes or other routed events. A
 * converter maps a campaign ID to its name. A view model backs editing of automatic tasks: it
 * tracks the selected task, offers create and delete commands gated by program status and task
 * access, and adds or removes tasks through the congregation view model.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for CongregationCalendarView.xaml
    /// </summary>
    public sealed partial class CongregationCalendarView : UserControl
    {
        public CongregationCalendarView()
        {
            InitializeComponent();
            Loaded += HomePageCalendar_Loaded;
        }

        private void HomePageCalendar_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching makes this setup run once, even if the control is loaded again, so the
            // size and mouse handlers are not attached twice.
            Loaded -= HomePageCalendar_Loaded;
            SetCalendarHeight();
            SizeChanged += HomePageCalendar_SizeChanged;

            CalendarMonth.GotMouseCapture += CalendarMonth_GotMouseCapture;
        }

        private void HomePageCalendar_SizeChanged(object sender, RoutedEventArgs e)
        {
            SetCalendarHeight();
        }

        private async void CalendarMonth_GotMouseCapture(object sender, EventArgs e)
        {
            // The short wait lets the triggering event finish before the days are drawn, and the
            // continuation resumes on the UI thread, where DrawDays runs.
            await Task.Delay(100);
            CalendarMonth.DrawDays();
        }

        private void SetCalendarHeight()
        {
            int weeks = GetWeekCountForMonth(CalendarMonth.CurrentDate.Year, CalendarMonth.CurrentDate.Month);
            // Five-row months get a height above the control's own height and six-row months
            // slightly less; for example, an ActualHeight of 500 gives 577 or 490. DataContext
            // must be a MainViewModel or the cast throws.
            if (weeks <= 5)
            {
                ((MainViewModel)DataContext).CongregationCalendarViewModel.CalendarHeight = (int)(ActualHeight * 1.154);
            }
            else
            {
                ((MainViewModel)DataContext).CongregationCalendarViewModel.CalendarHeight = (int)ActualHeight - 10;
            }
        }

        /// <summary>
        /// Counts the week rows a month spans, using Monday-start weeks. For example, March 2021
        /// starts on a Monday and has 31 days, so (0 + 31 + 6) / 7 = 5.
        /// </summary>
        public int GetWeekCountForMonth(int myYear, int myMonth)
        {
            // Sunday maps to 6 in the Monday-based offset, so a 31-day month starting on a Sunday
            // needs (6 + 31 + 6) / 7 = 6 rows.
            DateTime FirstDay = new DateTime(myYear, myMonth, 1);
            // Adding a month to the first day and stepping back one day gives the month's last
            // day, whose Day is the month length.
            DateTime LastDay = new DateTime(myYear, myMonth, 1);
            LastDay = LastDay.AddMonths(1);
            LastDay = LastDay.AddDays(-1);
            // The row count comes from the first day's weekday (Monday 0) and the month length.
            return (((int)FirstDay.DayOfWeek + 6) % 7 + LastDay.Day + 6) / 7;
        }

        private async void RedrawCalendar(object sender, RoutedEventArgs e)
        {
            await Task.Delay(100);
            CalendarMonth.DrawDays();
        }

        private async void FilterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await Task.Delay(100);
            CalendarMonth.DrawDays();
        }
    }

    public sealed class AssignedTerritoryNameConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects the campaign ID in the first value and the congregation view model in the
            // second; any other shape, or an ID with no matching campaign, yields an empty string.
            if (value[0] is int && value[1] is CongregationDataViewModel)
            {
                int tcid = (int)value[0];
                CongregationDataViewModel programVM = (CongregationDataViewModel)value[1];
                TerritoryCampaign campaign = programVM.TerritoryCampaigns.FirstOrDefault(x => tcid == x.ID);
                if (campaign != null)
                {
                    return campaign.Name;
                }
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    internal sealed class AutomaticTaskViewModel : ObservableObject
    {
        private readonly CongregationDataViewModel _programVM;

        public AutomaticTaskViewModel(CongregationDataViewModel programVM)
        {
            _programVM = programVM;
        }

        private TaskAutomatic _SelectedTask;
        public TaskAutomatic SelectedTask
        {
            get { return _SelectedTask; }
            set
            {
                // Changing the task also notifies the three properties derived from it, so bound
                // controls refresh.
                if (_SelectedTask != value)
                {
                    _SelectedTask = value;
                    RaisePropertyChanged(nameof(SelectedTask));
                    RaisePropertyChanged(nameof(IsTaskSelected));
                    RaisePropertyChanged(nameof(UserCreatedTaskSelected));
                    RaisePropertyChanged(nameof(SelectedTaskRoles));
                }
            }
        }

        public bool IsTaskSelected
        {
            get { return SelectedTask != null; }
        }

        public bool UserCreatedTaskSelected
        {
            get { return SelectedTask != null && SelectedTask.UserCreated == true; }
        }

        public string SelectedTaskRoles
        {
            get
            {
                // Each role's enum value indexes RolesList, and each entry is followed by ", ";
                // trimming the trailing space and comma turns two roles into, for example, "A, B".
                string roles = string.Empty;
                if (SelectedTask != null)
                {
                    foreach (Roles role in SelectedTask.TargetRoles)
                    {
                        roles += _programVM.ProgramUI.RolesList.ElementAtOrDefault((int)role) + ", ";
                    }
                }
                return roles.TrimEnd(' ').TrimEnd(',');
            }
        }

        public System.Windows.Input.ICommand NewAutomaticTask
        {
            get
            {
                // A new RelayCommand is built on every read, pairing the action with its
                // can-execute check.
                return new RelayCommand(CreateAutomaticTask, AddNewAutomaticTask_CanExec);
            }
        }

        private bool AddNewAutomaticTask_CanExec()
        {
            // Adding is blocked while the program is on free trial and for users without Edit
            // access to tasks.
            return _programVM.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial
                && _programVM.UserAccess.TasksAccess == ViewAccessTypes.Edit;
        }

        public void CreateAutomaticTask()
        {
            // The new task becomes the selection before it is handed to the view model, so it is
            // shown for editing; it starts enabled and user-created, in month 1, repeating every
            // month.
            SelectedTask = new TaskAutomatic
            {
                ID = _programVM.GenerateUniqueAutomaticTaskId(),
                Name = "New " + _programVM.ProgramUI.Task,
                UserCreated = true,
                Enabled = true,
                StartMonth = 1,
                RepeatMonths = 1
            };
            _programVM.AddAutomaticTask(SelectedTask);
        }

        public System.Windows.Input.ICommand DeleteAutomaticTask
        {
            get
            {
                return new RelayCommand(DeleteAutomaticTaskExec, DeleteAutomaticTask_CanExec);
            }
        }

        private bool DeleteAutomaticTask_CanExec()
        {
            // Only user-created tasks can be deleted, and the same trial and access rules as for
            // adding apply.
            return SelectedTask != null && SelectedTask.UserCreated == true
                && _programVM.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial
                && _programVM.UserAccess.TasksAccess == ViewAccessTypes.Edit;
        }

        private void DeleteAutomaticTaskExec()
        {
            // The confirmation dialog is owned by the main window and bound to this view model,
            // and the task is removed by ID only when the dialog returns true.
            MessageDialog5 dialog = new(_programVM.ProgramUI.WarningPermanentlyDeleteData, _programVM.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            if (dialog.ShowDialog() == true)
            {
                _programVM.RemoveAutomaticTask(SelectedTask.ID);
            }
        }
    }
}
