/*
 * Lets the user build an outgoing speaker request by clicking buttons and checkboxes in grids of
 * weekend dates, speakers and outlines, and keeps each button's enabled, checked and dimmed look
 * in step with the request the view model is editing. On load it attaches to the view model's
 * PropertyChanged, to the current request's RequestedDates and RequestedSpeakersAndOutlines
 * collections, and to each speaker/outline pair. Every change in those sources ends in
 * SubscribeToPairs or UpdateButtonStates, which restyles only the buttons registered through
 * OnButtonLoaded. Click handlers set the view model's selection before running the matching
 * command, keep the grids' scroll offsets, and place an inline popup editor on the selected
 * speaker row. Unload detaches every handler and clears the registries, so a later load starts
 * from scratch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Linq;
using NWS_Desktop.Models;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Syncfusion.Windows.Tools.Controls;

namespace PublicSpeakerSharing
{
    public sealed partial class OutgoingSpeakerRequestView : UserControl
    {
        /// <summary>
        /// Set once on the first load; a non-null value also tells OnLoaded that handlers are
        /// already attached.
        /// </summary>
        private PublicSpeakerSharingViewModel2 _viewModel;
        /// <summary>
        /// The exact collection instance that has a handler attached, kept so the handler can be
        /// removed from that instance when the request is replaced.
        /// </summary>
        private ObservableCollection<DateTime> RequestedDates;
        private ObservableCollection<SpeakerOutlines> Pairs;
        /// <summary>
        /// Pairs whose PropertyChanged is attached; this stops a pair from getting a second handler
        /// and lets pairs that have left the request be detached.
        /// </summary>
        private readonly HashSet<SpeakerOutlines> PairsSubscribed = new HashSet<SpeakerOutlines>();
        /// <summary>
        /// Buttons whose templates are currently loaded; UpdateButtonStates touches only these.
        /// </summary>
        private readonly HashSet<ButtonBase> SubscribedButtons = new HashSet<ButtonBase>();

        public OutgoingSpeakerRequestView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Stops a repeated Loaded event, or a call from OnButtonLoaded, from attaching the
            // handlers a second time.
            if (_viewModel != null) return;
            // If the DataContext is not this view model nothing is attached; the next button load
            // tries again.
            if (!(this.DataContext is PublicSpeakerSharingViewModel2 viewModel))
                return;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += _viewModel_PropertyChanged;
            SubscribeToPairs();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            EditSpeakerPopup.IsOpen = false;
            if (_viewModel != null) _viewModel.PropertyChanged -= _viewModel_PropertyChanged;
            if (RequestedDates != null) RequestedDates.CollectionChanged -= OnSubscribedCollectionChanged;
            if (Pairs != null) Pairs.CollectionChanged -= OnSubscribedCollectionChanged;
            foreach (var pair in PairsSubscribed) pair.PropertyChanged -= Pair_PropertyChanged;
            PairsSubscribed.Clear();
            SubscribedButtons.Clear();
            // Setting these to null lets the next OnLoaded pass its guard, and makes
            // SubscribeToPairs treat every collection as new.
            RequestedDates = null;
            Pairs = null;
            _viewModel = null;
        }

        private void _viewModel_PropertyChanged(object n, PropertyChangedEventArgs m)
        {
            // Runs on any property change: the popup is closed whenever outline selection or
            // inline editing is turned off.
            if (!_viewModel.CanSelectOutline || !_viewModel.IsInlineOutgoingRequestEditor) EditSpeakerPopup.IsOpen = false;
            // A replaced request object means new collections, so the subscriptions are moved to
            // them.
            if (m.PropertyName == nameof(PublicSpeakerSharingViewModel2.NewEditOutgoingPublicSpeakerRequest))
            {
                SubscribeToPairs();
            }
            else if (m.PropertyName == nameof(PublicSpeakerSharingViewModel2.SelectedPublicSpeaker) || m.PropertyName == nameof(PublicSpeakerSharingViewModel2.SelectedRequestedSpeakerAndOutlinePair) || m.PropertyName == nameof(PublicSpeakerSharingViewModel2.NewEditOutgoingPublicSpeakerRequest))
            {
                // A change of speaker or selected pair changes which outline buttons are usable
                // and checked.
                UpdateButtonStates();
            }
        }

        private void SubscribeToPairs()
        {
            // Null when no request is being edited; both collections then become null and every
            // pair handler is removed.
            var requestToJoinWith = _viewModel?.NewEditOutgoingPublicSpeakerRequest;
            // Compares references, so the handler is moved only when a different instance arrives;
            // with the same instance, repeated calls do not stack handlers.
            if (!ReferenceEquals(RequestedDates, requestToJoinWith?.RequestedDates))
            {
                if (RequestedDates != null) RequestedDates.CollectionChanged -= OnSubscribedCollectionChanged;
                RequestedDates = requestToJoinWith?.RequestedDates;
                if (RequestedDates != null) RequestedDates.CollectionChanged += OnSubscribedCollectionChanged;
            }
            if (!ReferenceEquals(Pairs, requestToJoinWith?.RequestedSpeakersAndOutlines))
            {
                if (Pairs != null) Pairs.CollectionChanged -= OnSubscribedCollectionChanged;
                Pairs = requestToJoinWith?.RequestedSpeakersAndOutlines;
                if (Pairs != null) Pairs.CollectionChanged += OnSubscribedCollectionChanged;
            }
            // Loops over a copy because entries are removed from the set inside the loop.
            foreach (var pair in PairsSubscribed.ToList())
            {
                // Detaches pairs that were removed from the collection or that belong to a
                // previous request.
                if (Pairs == null || !Pairs.Contains(pair))
                {
                    pair.PropertyChanged -= Pair_PropertyChanged;
                    PairsSubscribed.Remove(pair);
                }
            }
            if (Pairs != null)
            {
                // CanSubscribeToPair skips pairs already in the set, so each pair has at most one
                // handler; with pairs A and B where A is already attached, only B gets one.
                foreach (var pair in Pairs.Where(CanSubscribeToPair))
                {
                    pair.PropertyChanged += Pair_PropertyChanged;
                    PairsSubscribed.Add(pair);
                }
            }
            UpdateButtonStates();
        }

        /// <summary>
        /// Any add, remove or reset in either collection reruns the full reconciliation; for dates
        /// this mainly refreshes the buttons.
        /// </summary>
        private void OnSubscribedCollectionChanged(object n, NotifyCollectionChangedEventArgs m)
        {
            SubscribeToPairs();
        }

        private void Pair_PropertyChanged(object n, PropertyChangedEventArgs m)
        {
            // Only the speaker ID and outline list of a pair affect how the buttons look.
            if (m.PropertyName == nameof(SpeakerOutlines.SpeakerID) || m.PropertyName == nameof(SpeakerOutlines.Outlines)) UpdateButtonStates();
        }

        private void OnButtonLoaded(object n, RoutedEventArgs m)
        {
            // A button inside a template can load before this control's own Loaded, or after an
            // unload reset, so the view model is attached here if needed.
            if (_viewModel == null) OnLoaded(this, m);
            // The sender is cast directly, so this handler must be wired only to ButtonBase
            // elements.
            SubscribedButtons.Add((ButtonBase)n);
            UpdateButtonStates();
        }

        private void OnButtonUnloaded(object n, RoutedEventArgs m)
        {
            // Keeps unloaded or recycled containers out of later restyling.
            SubscribedButtons.Remove((ButtonBase)n);
        }

        /// <summary>
        /// Grid virtualization can give a container a new item, so its state is worked out again.
        /// </summary>
        private void OnButtonDataContextChanged(object n, DependencyPropertyChangedEventArgs m)
        {
            UpdateButtonStates();
        }

        /// <summary>
        /// For each registered button, derives three flags from its DataContext: checked (the item
        /// is already in the request), interactable, and prohibited (an occupied date). These then
        /// set the button's enabled state, check state, opacity and the visibility of its inner
        /// icons.
        /// </summary>
        private void UpdateButtonStates()
        {
            var request = _viewModel?.NewEditOutgoingPublicSpeakerRequest;
            // Iterates a copy so the set can change during the loop without breaking the
            // enumeration.
            foreach (var button in SubscribedButtons.ToList())
            {
                var dateIsChecked = false;
                // By default a button is usable only while a request exists; a DataContext
                // matching no case below keeps this default.
                var contextIsInteractable = request != null;
                var dateChangeIsProhibited = false;
                switch (button.DataContext)
                {
                    case DisplayWeekendSchedule date:
                        // Compares calendar dates only, so differences in time of day do not
                        // matter.
                        dateIsChecked = request?.RequestedDates.Any(a => a.Date == date.Date.Date) ?? false;
                        dateChangeIsProhibited = _viewModel?.IsScheduleOccupied(date) ?? false;
                        contextIsInteractable &= !dateChangeIsProhibited;
                        break;

                    case Person person:
                        // A speaker counts as checked when any pair's SpeakerID matches by person
                        // ID or ID.
                        dateIsChecked = request?.RequestedSpeakersAndOutlines.Any(a => person.MatchesPersonIDOrID(a.SpeakerID)) ?? false;
                        break;

                    case Outline outline:
                        var speaker = _viewModel?.SelectedPublicSpeaker;
                        var pairForSpeaker = request?.RequestedSpeakersAndOutlines.FirstOrDefault(a => speaker != null && speaker.MatchesPersonIDOrID(a.SpeakerID));
                        // An outline button is usable only when the selected speaker has a pair in
                        // the request and that pair is also the selected row; otherwise it is
                        // disabled.
                        contextIsInteractable = pairForSpeaker != null && pairForSpeaker == _viewModel.SelectedRequestedSpeakerAndOutlinePair;
                        dateIsChecked = pairForSpeaker?.Outlines.Contains(outline.Number) ?? false;
                        break;
                }
                button.Visibility = Visibility.Visible;
                // A plain button adds its item, so it is disabled once the item is in the request;
                // a checkbox stays enabled while checked so it can be cleared. Example: for a
                // speaker already requested, the add button is disabled.
                button.IsEnabled = contextIsInteractable && (button is CheckBox || !dateIsChecked);
                if (button is CheckBox) (button as CheckBox).IsChecked = dateIsChecked;
                // Full opacity when prohibited, checked or usable, and 0.3 otherwise; for example,
                // outline buttons are dimmed while their speaker's pair is not the selected row.
                button.Opacity = (dateChangeIsProhibited || dateIsChecked || contextIsInteractable) ? 1 : 0.3;
                if (button.Content is Grid content)
                {
                    foreach (FrameworkElement element in content.Children)
                    {
                        // Parsed as (Name == "CheckedBox") == dateIsChecked. AddGrid shows only
                        // for a prohibited date; CheckedBox shows when not prohibited and checked;
                        // any other child shows when not prohibited and unchecked. An occupied
                        // date therefore shows only AddGrid.
                        element.Visibility = (element.Name == "AddGrid" ? dateChangeIsProhibited : (!dateChangeIsProhibited && element.Name == "CheckedBox" == dateIsChecked)) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }

        private void PreserveScroll()
        {
            // Records the vertical offset of each of the two grids' scroll viewers, found by
            // template part name; a grid without that part is skipped.
            var scrollPositions = new[] { ScheduleDataGrid, PublicSpeakersDataGrid }.Select(a => a.Template.FindName("DG_ScrollViewer", a) as ScrollViewer).Where(a => a != null).Select(a => new { Viewer = a, Offset = a.VerticalOffset }).ToList();
            // Restores the offsets at ContextIdle, after pending selection and collection changes
            // have been laid out, so the grids do not jump.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                UpdateLayout();
                foreach (var scrollPosition in scrollPositions)
                {
                    scrollPosition.Viewer.ScrollToVerticalOffset(scrollPosition.Offset);
                }
            }));
        }

        private void EditButtonClick(object n, RoutedEventArgs m)
        {
            if (!(this.DataContext is PublicSpeakerSharingViewModel2 viewModel))
            {
                return;
            }
            // Offsets are captured before the command changes any collection.
            PreserveScroll();
            var item = ((Button)n).DataContext;
            ICommand command;

            switch (item)
            {
                case DisplayWeekendSchedule date:
                    // Occupied dates are ignored without any message.
                    if (viewModel.IsScheduleOccupied(date)) return;
                    // The command works on the selected schedule index, so the selection must be
                    // set before it runs.
                    viewModel.SelectedPublicTalkIncomingScheduleIndex = viewModel.PublicTalkIncomingSchedule.IndexOf(date);
                    command = viewModel.AddRequestedDate;
                    break;

                case Person person:
                    // Changing speaker clears the outline, so the previous speaker's outline does
                    // not carry over to the new one.
                    if (viewModel.SelectedPublicSpeaker != person)
                    {
                        viewModel.SelectedOutline = null;
                    }
                    viewModel.SelectedPublicSpeaker = person;
                    command = viewModel.AddRequestedSpeaker;
                    break;

                case Outline outline:
                    viewModel.SelectedOutline = outline;
                    command = viewModel.AddRequestedOutline;
                    break;

                default:
                    return;
            }

            // When CanExecute is false nothing is added, but the buttons are still refreshed
            // below.
            if (command.CanExecute(null))
            {
                command.Execute(null);
                // Scrolls only if the date actually ended up in the requested list.
                if (item is DisplayWeekendSchedule dateObject && viewModel.NewEditOutgoingPublicSpeakerRequest.RequestedDates.Contains(dateObject.Date))
                {
                    RequestedDatesDataGrid.ScrollIntoView(dateObject.Date);
                }
                else if (item is Person personObject)
                {
                    var added = viewModel.NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.FirstOrDefault(a => personObject.MatchesPersonIDOrID(a.SpeakerID));
                    if (added != null)
                    {
                        SpeakersDataGrid.ScrollIntoView(added);
                        SpeakersDataGrid.SelectedItem = added;
                        // Deferred until layout settles so the row container exists when the popup
                        // is placed.
                        Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(ShowEditSpeakerPopup));
                    }
                }
            }
            UpdateButtonStates();
        }

        private void OnDataGridPreviewMouseLeftButtonDown(object n, MouseButtonEventArgs m)
        {
            var dataGrid = (DataGrid)n;
            // In CaseQueueDataGrid every press is swallowed unless it lands on a checkbox, so rows
            // there cannot be selected with the mouse.
            if (dataGrid == CaseQueueDataGrid)
            {
                // Walks visual parents, and logical parents for non-visual elements such as text
                // runs, up to the grid.
                for (var parent = m.OriginalSource as DependencyObject; parent != null && parent != dataGrid; parent = parent is Visual ? VisualTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent))
                {
                    if (parent is CheckBox) return;
                }
                m.Handled = true;
                return;
            }
            // In the other grids, clicking a row that is already selected deselects it, unless the
            // click was inside a button, combo box or text box.
            var row = ItemsControl.ContainerFromElement(dataGrid, m.OriginalSource as DependencyObject) as DataGridRow;
            if (row == null || row.IsSelected == false) return;
            for (var parent = m.OriginalSource as DependencyObject; parent != null && parent != row; parent = parent is Visual ? VisualTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent))
            {
                if (parent is ButtonBase || parent is System.Windows.Controls.ComboBox || parent is ComboBoxAdv || parent is TextBoxBase) return;
            }
            PreserveScroll();
            dataGrid.UnselectAll();
            // Deselecting in the speakers grid also clears the selected pair and outline in the
            // view model.
            if (dataGrid == PublicSpeakersDataGrid)
            {
                if (this.DataContext is PublicSpeakerSharingViewModel2 viewModel)
                {
                    viewModel.SelectedRequestedSpeakerAndOutlinePair = null;
                    viewModel.SelectedOutline = null;
                }
            }
            // Marked handled so the grid does not select the row again.
            m.Handled = true;
        }

        private void EditSpeakerPopup_PreviewMouseLeftButtonDown(object n, MouseButtonEventArgs m)
        {
            var popup = (Popup)n;
            var popupContent = popup.Child;
            // Presses inside the popup's own content are left alone.
            if (popupContent != null && popupContent.InputHitTest(m.GetPosition(popupContent)) != null) return;
            // Hit-tests the speakers grid at the press point, so pressing the selected row outside
            // the popup deselects it and closes the popup.
            var conflict = SpeakersDataGrid.InputHitTest(m.GetPosition(SpeakersDataGrid)) as DependencyObject;
            var row = ItemsControl.ContainerFromElement(SpeakersDataGrid, conflict) as DataGridRow;
            if (row == null || row.IsSelected == false) return;
            for (var parent = conflict; parent != null && parent != row; parent = parent is Visual ? VisualTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent))
            {
                if (parent is ButtonBase) return;
            }
            PreserveScroll();
            SpeakersDataGrid.UnselectAll();
            popup.IsOpen = false;
            m.Handled = true;
        }

        private void SpeakersDataGrid_SelectionChanged(object n, SelectionChangedEventArgs m)
        {
            // Ignores SelectionChanged events that bubble up from nested selectors such as combo
            // boxes.
            if (m.OriginalSource != n) return;
            if (!(this.DataContext is PublicSpeakerSharingViewModel2 viewModel)) return;
            viewModel.SelectedRequestedSpeakerAndOutlinePair = ((DataGrid)n).SelectedItem as SpeakerOutlines;
            var selectedPair = viewModel.SelectedRequestedSpeakerAndOutlinePair;
            if (selectedPair != null)
            {
                // Keeps the selected public speaker in step with the chosen pair, which drives the
                // outline buttons.
                var selectedSpeake = viewModel.PublicSpeakersCanRequest.FirstOrDefault(a => a.MatchesPersonIDOrID(selectedPair.SpeakerID));
                if (selectedSpeake != null)
                {
                    viewModel.SelectedPublicSpeaker = selectedSpeake;
                }
            }
            // With the mouse button still down the popup is not opened here;
            // SpeakersDataGrid_PreviewMouseLeftButtonUp opens it after release.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                ShowEditSpeakerPopup();
            }
            UpdateButtonStates();
        }

        private void SpeakersDataGrid_PreviewMouseLeftButtonUp(object n, MouseButtonEventArgs m)
        {
            var row = ItemsControl.ContainerFromElement(SpeakersDataGrid, m.OriginalSource as DependencyObject) as DataGridRow;
            if (row == null || row.IsSelected == false) return;
            for (var parent = m.OriginalSource as DependencyObject; parent != null && parent != row; parent = parent is Visual ? VisualTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent))
            {
                if (parent is ButtonBase) return;
            }
            // Deferred to ContextIdle so selection handling can finish; the row and the conditions
            // are checked again because they may have changed in the meantime.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                if (IsLoaded && row.IsSelected)
                {
                    var viewModel = this.DataContext as PublicSpeakerSharingViewModel2;
                    if (viewModel != null && SpeakersDataGrid.SelectedItem == viewModel.SelectedRequestedSpeakerAndOutlinePair && viewModel.CanSelectOutline && viewModel.IsInlineOutgoingRequestEditor)
                    {
                        ShowEditSpeakerPopup();
                    }
                }
            }));
        }

        private void ShowEditSpeakerPopup()
        {
            var viewModel = this.DataContext as PublicSpeakerSharingViewModel2;
            // Any failed condition closes the popup instead.
            if (viewModel == null || !viewModel.IsEditingOutgoingRequest || !viewModel.IsInlineOutgoingRequestEditor || !viewModel.CanSelectOutline || SpeakersDataGrid.SelectedItem == null)
            {
                EditSpeakerPopup.IsOpen = false;
                return;
            }
            // Forces layout so a container exists for the selected item.
            SpeakersDataGrid.UpdateLayout();
            var selectedRow = SpeakersDataGrid.ItemContainerGenerator.ContainerFromItem(SpeakersDataGrid.SelectedItem) as DataGridRow;
            // If no selected container is found, the popup is left as it is.
            if (selectedRow == null || selectedRow.IsSelected == false) return;
            EditSpeakerPopup.PlacementTarget = selectedRow;
            EditSpeakerPopup.IsOpen = true;
        }

        private void DataGrid_SelectionChanged(object n, SelectionChangedEventArgs m)
        {
            // Selecting an item in another grid clears the CaseQueueDataGrid selection and the
            // selected outline.
            if (m.OriginalSource != n || m.AddedItems.Count == 0) return;
            CaseQueueDataGrid.UnselectAll();
            if (this.DataContext is PublicSpeakerSharingViewModel2 viewModel)
            {
                viewModel.SelectedOutline = null;
            }
        }

        private void CheckBox_Click(object n, RoutedEventArgs m)
        {
            if (this.DataContext is PublicSpeakerSharingViewModel2 viewModel && viewModel.IsEditingOutgoingRequest)
            {
                // Toggles only for checkboxes bound to an Outline, and only while a request is
                // being edited.
                if (((CheckBox)n).DataContext is Outline outlineToToggle) viewModel.ToggleRequestedOutline(outlineToToggle.Number);
            }
            UpdateButtonStates();
            // Marked handled so the click does not travel further up the tree.
            m.Handled = true;
        }

        private void DeleteButtonClick(object n, RoutedEventArgs m)
        {
            if (!(this.DataContext is PublicSpeakerSharingViewModel2 viewModel))
            {
                return;
            }
            PreserveScroll();
            var item = ((Button)n).DataContext;
            ICommand command;

            switch (item)
            {
                // DateTime items come from rows of the requested-dates list; the item is selected
                // first because the delete commands act on the current selection.
                case DateTime dateTimeObject:
                    viewModel.SelectedRequestedDate = dateTimeObject;
                    command = viewModel.DeleteRequestedDate;
                    break;

                case SpeakerOutlines pair:
                    viewModel.SelectedRequestedSpeakerAndOutlinePair = pair;
                    command = viewModel.DeleteRequestedSpeaker;
                    break;

                default:
                    return;
            }

            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
            UpdateButtonStates();
        }

        private void GenericDataGrid_Loaded(object n, RoutedEventArgs m)
        {
            var dataGrid = (DataGrid)n;
            // Waits until the grid has loaded its rows, then brings any existing selection into
            // view.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                if (dataGrid.SelectedItem != null)
                {
                    dataGrid.ScrollIntoView(dataGrid.SelectedItem);
                }
            }));
        }

        private void GenericDataGrid_SelectionChanged(object n, SelectionChangedEventArgs m)
        {
            var dataGrid = (DataGrid)n;
            // Only the grid's own selection changes are acted on, not those from nested selectors.
            if (m.OriginalSource == dataGrid && dataGrid.SelectedItem != null)
            {
                dataGrid.ScrollIntoView(dataGrid.SelectedItem);
            }
        }

        private void OutlinesComboBoxAdv_DropDownOpened(object n, EventArgs m)
        {
            if (!(this.DataContext is PublicSpeakerSharingViewModel2 viewModel && ((ComboBoxAdv)n).DataContext is PublicSpeakerRequest2 request))
            {
                return;
            }
            // The request is made current first, so the permission check and outline list that
            // follow are read for it.
            viewModel.SelectedPublicSpeakerRequestApproval = request;
            var combo = (ComboBoxAdv)n;
            if (viewModel.CanChangeApprovedOutline == false)
            {
                // Closes the dropdown at once when the approved outline may not be changed.
                combo.IsDropDownOpen = false;
                return;
            }
            // The list of choices is filled only when the dropdown opens.
            combo.ItemsSource = viewModel.OutlinesNumbersSelectedApprovedPublicSpeakerCanGive;
            combo.SelectedValue = request.Outline;
        }

        private void OutlinesComboBoxAdv_DropDownClosed(object n, EventArgs m)
        {
            if (!(this.DataContext is PublicSpeakerSharingViewModel2 viewModel && ((ComboBoxAdv)n).DataContext is PublicSpeakerRequest2 request))
            {
                return;
            }
            var combo = (ComboBoxAdv)n;
            // The choice is applied only if the same request is still current and a change is
            // still allowed.
            if (viewModel.SelectedPublicSpeakerRequestApproval == request && viewModel.CanChangeApprovedOutline)
            {
                if (combo.SelectedValue is int selectedOutline)
                {
                    viewModel.SelectedApprovedOutlineNumber = selectedOutline;
                    viewModel.ChangeApprovedOutline();
                }
            }
            // Resets the display to the request's stored outline and refreshes the binding,
            // whether or not a change was applied.
            combo.SelectedValue = request.Outline;
            combo.GetBindingExpression(Selector.SelectedValueProperty)?.UpdateTarget();
        }

        private void PublicSpeakerApprovalComboBox_Loaded(object n, RoutedEventArgs m)
        {
            // Deferred to DataBind priority so that bindings are in place before the selection is
            // checked.
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => SelectFirstPendingPublicSpeakerRequest()));
        }

        private void CloseButtonsubscribed(object n, RoutedEventArgs m)
        {
            // Shown in its own window, the window is closed; embedded elsewhere, the outgoing
            // selection is cleared.
            var window = Window.GetWindow(this) as OutgoingPublicSpeakerRequestWindow;
            if (window != null)
            {
                window.Close();
            }
            else if (DataContext is PublicSpeakerSharingViewModel2 viewModel)
            {
                viewModel.ClearOutgoingSelection();
            }
        }

        private bool CanSubscribeToPair(SpeakerOutlines pair) { return PairsSubscribed.Contains(pair) == false; }

        private void SelectFirstPendingPublicSpeakerRequest()
        {
            // Clears the selected request only when it has no required action and
            // ConfirmDiscardChanges(false) returns true.
            if (DataContext is PublicSpeakerSharingViewModel2 viewModel && viewModel.SelectedPublicSpeakerRequest != null && viewModel.SelectedPublicSpeakerRequest.ActionRequired == false)
            {
                if (viewModel.ConfirmDiscardChanges(false)) viewModel.SelectedPublicSpeakerRequest = null;
            }
        }

        private void SaveChangesButton_Click(object n, RoutedEventArgs m)
        {
            if (!(DataContext is PublicSpeakerSharingViewModel2 viewModel)) return;
            // The selection is cleared only if ConfirmDiscardChanges(false) returns true.
            if (viewModel.ConfirmDiscardChanges(false)) viewModel.SelectedPublicSpeakerRequest = null;
        }
    }
}
