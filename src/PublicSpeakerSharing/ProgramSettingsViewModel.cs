/*
 * Holds WPF multi-value converters, small user controls and dialog windows, and two view models
 * built around a shared CongregationDataViewModel. The converters read their inputs from a
 * multi-binding, check the types of the first two values, and return a neutral result when the
 * types do not match. ProgramSettingsViewModel reads and writes settings stored on that shared
 * context. Its setters raise change notifications only when the value actually changes, and some
 * changes first need confirmation in modal dialogs. The controls and windows mostly call
 * InitializeComponent and handle selection scrolling, dragging or setting the dialog result.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Yields true when the person in the second binding value lists the talk number from the first
    /// value among the talks they can give.
    /// </summary>
    public sealed class PublicTalkNumberConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both type checks must pass before the casts below. If the values are unset or of
            // another type, the converter returns false instead of throwing.
            if (values[0] is int)
            {
                if (values[1] is NWS_Desktop.Models.Person)
                {
                    int talkNumber = (int)values[0];
                    NWS_Desktop.Models.Person person = (NWS_Desktop.Models.Person)values[1];
                    return person.PublicTalkNumbersCanGive.Contains(talkNumber);
                }
            }
            return false;
        }

        /// <summary>
        /// Only one-way bindings are supported, so converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public sealed partial class HeaderedContentView : UserControl
    {
        public HeaderedContentView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Builds the label showing who holds a territory assignment, testing the cases in a fixed
    /// priority order. For example, an assignment with AllowSelfAssign true and AssignedPublisherID
    /// 12 shows the AvailableToSelfAssign text, not person 12's name.
    /// </summary>
    public sealed class TerritoryAssignmentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is TerritoryAssignment)
            {
                if (values[1] is CongregationDataViewModel)
                {
                    TerritoryAssignment assignment = (TerritoryAssignment)values[0];
                    CongregationDataViewModel data = (CongregationDataViewModel)values[1];
                    if (assignment.AllowSelfAssign)
                    {
                        return data.ProgramUI.AvailableToSelfAssign;
                    }
                    // A publisher ID equal to the circuit overseer constant gets the program's
                    // circuit overseer text instead of a person lookup.
                    if (assignment.AssignedPublisherID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER)
                    {
                        return data.ProgramUI.CircuitOverseer;
                    }
                    if (assignment.AssignedPublisherID > 0)
                    {
                        return data.GetPersonLabel(assignment.AssignedPublisherID, NameFormat.FullName, false);
                    }
                    if (assignment.AssignedFieldServiceGroupID > 0)
                    {
                        return data.GetFieldServiceGroupName(assignment.AssignedFieldServiceGroupID);
                    }
                    // This is the fallback when neither the publisher ID nor the field service
                    // group ID is positive. The congregation lookup is given null as its second
                    // argument.
                    return data.GetCongregationNameForAssignment(assignment.AssignedPublicSpeakerCongregationID, null);
                }
            }
            // When the bound values are not an assignment and a congregation data view model, the
            // label is empty.
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public sealed partial class PublishersSortView : UserControl
    {
        public PublishersSortView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps the clicked column to a sort mode, depending on whether names are shown last name
        /// first. With DisplayLastNameFirstName true, clicking column 0 sets SortByFirstName to
        /// false and clicking column 1 sets it to true. With the setting false, the results swap.
        /// Other columns leave the sort unchanged.
        /// </summary>
        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel mainViewModel = (MainViewModel)base.DataContext;
            // Senders that are not column headers are ignored through the null check.
            DataGridColumnHeader header = sender as DataGridColumnHeader;
            if (header != null)
            {
                if (header.Column.DisplayIndex == 0)
                {
                    mainViewModel.CongregationFieldServiceReportPublishersViewModel.SortByFirstName = !mainViewModel.NWSDataObject.Settings.DisplayLastNameFirstName;
                }
                else
                {
                    if (header.Column.DisplayIndex == 1)
                    {
                        mainViewModel.CongregationFieldServiceReportPublishersViewModel.SortByFirstName = mainViewModel.NWSDataObject.Settings.DisplayLastNameFirstName;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The setters write straight into context.Settings or context.Congregation, so the change is
    /// visible to everything else sharing that context.
    /// </summary>
    internal sealed class ProgramSettingsViewModel : ObservableObject
    {
        private readonly CongregationDataViewModel context;

        /// <summary>
        /// Starts empty, so CanPasswordProtectJWScheduler stays false until the user types a
        /// password.
        /// </summary>
        private string newPassword = string.Empty;

        public ProgramSettingsViewModel(CongregationDataViewModel context)
        {
            this.context = context;
        }

        public string ProgramLanguageCode
        {
            get
            {
                return context.Settings.ProgramLanguageCode;
            }
            set
            {
                if (context.Settings.ProgramLanguageCode != value)
                {
                    context.Settings.ProgramLanguageCode = value;
                    // Raises two change notifications whose names come from StringResolver.
                    base.RaisePropertyChanged(StringResolver.GetString(-280842144));
                    base.RaisePropertyChanged(StringResolver.GetString(-280701419));
                }
            }
        }

        public bool ProgramLanguageChanged
        {
            get
            {
                // Compares the chosen code with the language the context has currently loaded. It
                // stays true after the user picks a different code until ProgramLanguage changes
                // to match.
                return context.Settings.ProgramLanguageCode != context.ProgramLanguage.Code;
            }
        }

        public bool PasswordProtect
        {
            get
            {
                return context.Settings.PasswordProtectProgram;
            }
            set
            {
                if (context.Settings.PasswordProtectProgram != value)
                {
                    // Turning protection off takes effect at once, with no confirmation.
                    if (!value)
                    {
                        context.Settings.PasswordProtectProgram = value;
                        base.RaisePropertyChanged(StringResolver.GetString(-280701336));
                        return;
                    }
                    // Turning protection on needs two dialogs in order: the warning confirmation,
                    // then DialogWindow4 bound to this view model. Because && short-circuits, the
                    // second dialog appears only if the first returns true. If either dialog is
                    // cancelled, the flag stays false and no notification is raised.
                    if (new MessageDialog5(context.ProgramUI.WarningPasswordProtectMessage, context.ProgramUI.AreYouSure)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog().GetValueOrDefault() && new DialogWindow4
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog().GetValueOrDefault())
                    {
                        // Stores the SHA-256 hex digest of NewPassword, not the password text. The
                        // digest is written before the flag, so on this path the flag never
                        // becomes true without a stored digest.
                        context.Settings.ProgramPassword = EncryptionHelper.Sha256Hex(NewPassword);
                        context.Settings.PasswordProtectProgram = value;
                        base.RaisePropertyChanged(StringResolver.GetString(-280701336));
                    }
                }
            }
        }

        public bool ReceiveBetaVersionUpdates
        {
            get
            {
                return context.Congregation.ReceiveBetaVersionUpdates;
            }
            set
            {
                // When congregation sharing is enabled, users without Edit access to congregation
                // administration get a message. The setter then returns before any change, in both
                // directions. With sharing disabled, no access check is made.
                if (context.Congregation.CongregationSharingEnabled)
                {
                    if (context.UserAccess.CongregationAdministration != ViewAccessTypes.Edit)
                    {
                        new MessageDialog2(context.ProgramUI.OnlyCongregationAdministratorsCanChangeThis)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                        return;
                    }
                }
                if (context.Congregation.ReceiveBetaVersionUpdates != value)
                {
                    // Turning beta updates off is immediate.
                    if (!value)
                    {
                        context.Congregation.ReceiveBetaVersionUpdates = value;
                        base.RaisePropertyChanged(StringResolver.GetString(-280762023));
                    }
                    else
                    {
                        // Turning beta updates on requires the AboutWindow, titled with the "are
                        // you sure" text, to return true. Closing it any other way leaves the
                        // value false.
                        if (new AboutWindow
                        {
                            Title = context.ProgramUI.AreYouSure,
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog().GetValueOrDefault())
                        {
                            context.Congregation.ReceiveBetaVersionUpdates = true;
                            base.RaisePropertyChanged(StringResolver.GetString(-280762023));
                        }
                    }
                }
            }
        }

        public string NewPassword
        {
            get
            {
                return newPassword;
            }
            set
            {
                // The equality guard stops redundant notifications. Every real change raises two
                // notifications whose names come from StringResolver.
                if (newPassword != value)
                {
                    newPassword = value;
                    base.RaisePropertyChanged(StringResolver.GetString(-280701370));
                    base.RaisePropertyChanged(StringResolver.GetString(-280701360));
                }
            }
        }

        public bool CanPasswordProtectJWScheduler
        {
            get
            {
                // A password made only of whitespace counts as empty.
                return !string.IsNullOrWhiteSpace(NewPassword);
            }
        }

        /// <summary>
        /// Reading this has a side effect: when it returns true, it resets LastBackupReminder to
        /// now, so it returns true at most once per interval. For example, with BackupReminderWeeks
        /// set to 2 and the last reminder 15 days ago, adding 14 days gives a time before now. The
        /// method therefore returns true and restarts the interval. With BackupReminderWeeks set to
        /// 0, it returns true whenever the stored time is in the past.
        /// </summary>
        public bool ShouldShowBackupReminder()
        {
            if (context.Settings.LastBackupReminder.AddDays(7 * context.Settings.BackupReminderWeeks) < DateTime.Now)
            {
                context.Settings.LastBackupReminder = DateTime.Now;
                return true;
            }
            return false;
        }
    }

    public sealed partial class SelectedItemScrollView : UserControl
    {
        public SelectedItemScrollView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the newly selected row visible. A null selection, such as after clearing, is
        /// skipped.
        /// </summary>
        private void ItemsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ItemsGrid.SelectedItem != null)
            {
                ItemsGrid.ScrollIntoView(ItemsGrid.SelectedItem);
            }
        }
    }

    public sealed partial class DialogWindow2 : Window
    {
        public DialogWindow2()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// The base handler runs first. DragMove then lets the user drag the borderless dialog by
        /// left-clicking anywhere on its surface.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }

    public sealed partial class PlaceholderView2 : UserControl
    {
        public PlaceholderView2()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Yields true when the help person's LanguageCodes contains the bound language code. The ==
    /// comparison is ordinal and case-sensitive, so the codes must match exactly.
    /// </summary>
    public sealed class HelpPersonLanguageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is HelpPerson)
            {
                if (values[1] is string)
                {
                    HelpPerson helpPerson = (HelpPerson)values[0];
                    string languageCode = (string)values[1];
                    return helpPerson.LanguageCodes.Any(code => code == languageCode);
                }
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Holds only a reference to the shared congregation context.
    /// </summary>
    public sealed class ProgramDataViewModel : ObservableObject
    {
        private readonly CongregationDataViewModel context;

        public ProgramDataViewModel(CongregationDataViewModel context)
        {
            this.context = context;
        }
    }

    public sealed partial class BlankView : UserControl
    {
        public BlankView()
        {
            InitializeComponent();
        }
    }

    public sealed partial class ScrollingGridView : UserControl
    {
        public ScrollingGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scrolls the selected row into view whenever the selection changes to a non-null item.
        /// </summary>
        private void ScrollGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ScrollGrid.SelectedItem != null)
            {
                ScrollGrid.ScrollIntoView(ScrollGrid.SelectedItem);
            }
        }
    }

    public sealed partial class ChoiceWindow : Window
    {
        public ChoiceWindow()
        {
            InitializeComponent();
        }

        private void ChoiceButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true for the
            // caller.
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
