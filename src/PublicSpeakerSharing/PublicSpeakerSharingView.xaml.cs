/*
 * Shows circuits, public speaker congregations, their speakers and congregation details from a
 * MainViewModel, and lets the user edit a congregation's notes or Kingdom Hall address in a popup.
 * Loaded attaches to the view model and its data object, and Unloaded detaches them again; the
 * PropertyChanged handlers route each change to a grid refresh, RefreshSelection, UpdateDetails, a
 * circuit join or a contact update. RefreshSelection re-reads the grids' bindings and puts back
 * the congregation selection. The edit popup shares editedCongregation and isEditingAddress
 * between the opening, saving, cancelling and closing handlers.
 */
#pragma warning disable CS0168, IDE0059

using FontAwesome5;
using NWS_Desktop;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for PublicSpeakerSharingView.xaml
    /// </summary>
    public sealed partial class PublicSpeakerSharingView : UserControl
    {
        /// <summary>
        /// Set on the first Loaded whose DataContext is a MainViewModel and reset to null on
        /// Unloaded; every handler that needs it returns early while it is null.
        /// </summary>
        private MainViewModel? viewModel = null;

        /// <summary>
        /// Congregation captured when the edit popup opens; SaveButton_Click saves into it and
        /// EditPopup_Closed clears it.
        /// </summary>
        private PublicSpeakerCongregation? editedCongregation = null;
        /// <summary>
        /// True when the popup edits the Kingdom Hall address and false for notes; it also picks
        /// which edit button gets focus back after the popup closes.
        /// </summary>
        private bool isEditingAddress = false;

        public PublicSpeakerSharingView()
        {
            InitializeComponent();

            // The last trailing line in a non-empty text box has an additional extra height.

            NotesTextBlock.LineHeight = (NotesTextBlock.FontFamily.LineSpacing * NotesTextBlock.FontSize);
            // Limits the visible notes to two lines. For example, a line spacing of 1.2 at font
            // size 12 gives a line height of 14.4 and a maximum height of 28.8.
            NotesScrollViewer.MaxHeight = (2 * NotesTextBlock.LineHeight);
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised again while the control is still attached, so a non-null
            // viewModel means the handlers are already hooked.
            if ((viewModel != null) || !(DataContext is MainViewModel dataContext)) return;
            viewModel = dataContext;

            viewModel.PublicSpeakerSharingViewModel1.PropertyChanged += SharingViewModel_PropertyChanged;
            viewModel.NWSDataObject.PropertyChanged += DataObject_PropertyChanged;
            CircuitsGrid.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget();
            // The circuit is read before MyCircuitsSelected and RefreshSelection run, because they
            // can change the selection; the join below only happens if the same circuit is still
            // selected afterwards.
            var selectedCircuit = viewModel.PublicSpeakerSharingViewModel1.SelectedCircuit;

            // The my-circuits mode starts on only when that list has elements.
            viewModel.PublicSpeakerSharingViewModel1.MyCircuitsSelected = CollectionHelpers.HasElements(viewModel.PublicSpeakerSharingViewModel1.MyCircuitsList);

            RefreshSelection();

            if ((selectedCircuit != null) && (selectedCircuit == viewModel.PublicSpeakerSharingViewModel1.SelectedCircuit))
            {
                await viewModel.PublicSpeakerSharingViewModel1.JoinCircuitAsync(selectedCircuit);
            }

            // viewModel is checked again because Unloaded can set it to null while the join above
            // is awaited.
            if (viewModel != null) await viewModel.PublicSpeakerSharingViewModel1.UpdateContactInformation();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (viewModel == null) return;
            // The popup is closed before detaching, so EditPopup_Closed resets the buttons and the
            // edit state.
            EditPopup.IsOpen = false;

            viewModel.PublicSpeakerSharingViewModel1.PropertyChanged -= SharingViewModel_PropertyChanged;
            viewModel.NWSDataObject.PropertyChanged -= DataObject_PropertyChanged;
            // Resetting to null lets the next Loaded attach again.
            viewModel = null;
        }

        public void RefreshSelection()
        {
            if (viewModel == null) return;

            // Refreshes the circuit actions first; the selection is read afterwards and
            // reapplied by identity after the ItemsSource refresh, which would otherwise drop it.
            viewModel.PublicSpeakerSharingViewModel1.NotifyAdministrationChanged();

            var selectedCongregation = viewModel.PublicSpeakerSharingViewModel1.SelectedPublicSpeakerCongregation;

            CongregationsGrid.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget();

            if (selectedCongregation != null)
            {
                // Matches by reference on the Key of each pair, since the refreshed items are new
                // pairs. If no item has that key, FirstOrDefault yields a default pair.
                CongregationsGrid.SelectedItem = CongregationsGrid.Items
                                    .Cast<KeyValuePair<PublicSpeakerCongregation, Tuple<int, int, DateTime?>>>()
                                    .FirstOrDefault(item => item.Key == selectedCongregation);
            }

            // Writes the restored grid selection back into the view model's bound property.
            CongregationsGrid.GetBindingExpression(Selector.SelectedValueProperty)?.UpdateSource();
            // The speakers grid is refreshed after the selection is restored, so it follows the
            // congregation now selected.
            SpeakersGrid.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget();

            UpdateDetails();
        }

        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = (DataGrid)sender;
            // A click on the selected row deselects it, as in the request grids of the sharing page.
            if (ItemsControl.ContainerFromElement(grid, e.OriginalSource as DependencyObject) is DataGridRow row && row.IsSelected)
            {
                grid.UnselectAll();
                // Marking the event handled keeps the grid from selecting the row again on the
                // same click.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Recomputes the content column widths whenever the viewport changes, growing or shrinking
        /// them around fixed base widths.
        /// </summary>
        private void CongregationsGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = (e.OriginalSource as ScrollViewer);
            if (scrollViewer == null || scrollViewer.ViewportWidth <= 0) return;

            // Below 650 pixels the narrow layout is used, and the grid's Tag stores that flag.
            var isNarrow = (scrollViewer.ViewportWidth < 650);
            CongregationsGrid.Tag = isNarrow;

            // The base widths add up to 479 in the wide layout and 381 in the narrow one; the
            // factors add up to 4.7 and 3.0, and they share out any surplus width.
            var columns = new[]
                      {
                          (Column: CongregationColumn as DataGridColumn, Width: 97, Factor: (isNarrow ? 1.0 : 2.0)),
                          (Column: FirstValueColumn as DataGridColumn, Width: 60, Factor: (isNarrow ? 0.6 : 0.5)),
                          (Column: SecondValueColumn as DataGridColumn, Width: 40, Factor: (isNarrow ? 0.0 : 0.2)),
                          (Column: ThirdValueColumn as DataGridColumn, Width: 40, Factor: (isNarrow ? 0.0 : 0.2)),
                          (Column: StateColumn as DataGridColumn, Width: (isNarrow ? 34 : 132), Factor: (isNarrow ? 0.0 : 0.8)),
                          (Column: ActionsColumn as DataGridColumn, Width: 110, Factor: (isNarrow ? 1.4 : 1.0)),
                      };

            var minimumWidth = 0.0;
            var availableWidth = scrollViewer.ViewportWidth;
            // The first and last grid columns keep their own widths and are subtracted as fixed
            // amounts.
            availableWidth -= CongregationsGrid.Columns[0].Width.Value;
            availableWidth -= CongregationsGrid.Columns.Last().Width.Value;

            // One pixel is held back, and the usable width never drops below zero.
            var usableWidth = Math.Max(minimumWidth, availableWidth - 1);

            // When space is short, every base width is scaled down alike; otherwise the surplus is
            // shared by factor. For example, a wide usable width of 759 leaves 280 spare and the
            // congregation column gets 97 + 280 × 2 / 4.7 ≈ 216.1, while a narrow usable width of
            // 359 gives a scale of about 0.942 and that column gets about 91.4.
            var scale = Math.Min(1, usableWidth / columns.Sum(item => item.Width));
            var extraWidth = Math.Max(0, usableWidth - columns.Sum(item => item.Width));
            var factorSum = columns.Sum(item => item.Factor);

            foreach (var entry in columns)
            {
                var width = (entry.Width * scale) + (extraWidth * entry.Factor / factorSum);
                // Widths within 0.1 of the current absolute width are left alone, so repeated
                // scroll events with the same viewport don't reassign them.
                if (entry.Column.Width.IsAbsolute && (Math.Abs(entry.Column.Width.Value - width) <= 0.1)) continue;

                entry.Column.Width = new DataGridLength(width);
            }
        }

        private void UpdateDetails()
        {
            if (viewModel == null) return;

            // The PTC and COBE texts are turned into icon lines for their items controls in the
            // same way.
            foreach (var information in new[] { (ItemsControl: PtcInformationItems, Info: viewModel.PublicSpeakerSharingViewModel1.SelectedPublicSpeakerCongregationPTCInformation),
                                      (ItemsControl: CobeInformationItems, Info: viewModel.PublicSpeakerSharingViewModel1.SelectedPublicSpeakerCongregationCOBEInformation) })
            {
                // The first line is dropped, the second gets the map-marker icon and the rest get
                // the user-friends icon. Icons follow the original line index, and blank lines are
                // only removed afterwards: "A\nB\n\nC" gives B with the marker and C with
                // user-friends. Null text becomes an empty list.
                information.ItemsControl.ItemsSource = (information.Info ?? string.Empty)
                                               .Replace("\r\n", "\n")
                                               .Split('\n')
                                               .Select((line, index) => new KeyValuePair<EFontAwesomeIcon, string>(index == 1 ? EFontAwesomeIcon.Solid_MapMarkerAlt : EFontAwesomeIcon.Solid_UserFriends, line.Trim()))
                                               .Skip(1).Where(entry => !string.IsNullOrWhiteSpace(entry.Value)).ToList();
            }

            {
                var notes = viewModel.PublicSpeakerSharingViewModel1.SelectedSharingCongregationDetails?.Notes;
                // Blank or missing notes show the program's localized None text.
                NotesTextBlock.Text = string.IsNullOrWhiteSpace(notes) ? viewModel.NWSDataObject.ProgramUI.None : notes;
            }
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // The address button also needs the separate address-edit permission.
            if ((viewModel == null) || !viewModel.PublicSpeakerSharingViewModel1.CanEditSelectedSharingCongregationDetails
                || ((sender == EditAddressButton) && !viewModel.PublicSpeakerSharingViewModel1.CanEditSelectedSharingCongregationAddress)) return;

            // Activating the button of the mode that is already open closes the popup instead.
            // This matters for keyboard activation, because IsHitTestVisible only stops mouse
            // hits.
            if (EditPopup.IsOpen && (isEditingAddress == (sender == EditAddressButton)))
            {
                EditPopup.IsOpen = false;
                (sender as Button)?.Focus();
                return;
            }

            editedCongregation = viewModel.PublicSpeakerSharingViewModel1.SelectedSharingCongregationDetails;
            isEditingAddress = (sender == EditAddressButton);

            EditCaptionTextBlock.Text = isEditingAddress ? viewModel.NWSDataObject.ProgramUI.KingdomHallAddress : viewModel.NWSDataObject.ProgramUI.Notes;
            EditTextBox.Text = isEditingAddress ? editedCongregation.KingdomHallAddress : editedCongregation.Notes;

            EditPopup.PlacementTarget = isEditingAddress ? AddressBorder : NotesBorder;
            // The button that opened the popup stops taking mouse hits while the other one stays
            // clickable, so it can switch the popup to the other field; EditPopup_Closed restores
            // both.
            EditAddressButton.IsHitTestVisible = (sender != EditAddressButton);
            EditNotesButton.IsHitTestVisible = (sender != EditNotesButton);
            EditPopup.IsOpen = true;
            EditTextBox.Focus();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The captured congregation and mode are passed with the typed text. The popup closes
            // whatever TrySaveCongregationDetail returns.
            if (viewModel != null) viewModel.PublicSpeakerSharingViewModel1.TrySaveCongregationDetail(editedCongregation!, isEditingAddress, EditTextBox.Text);
            EditPopup.IsOpen = false;
            (isEditingAddress ? EditAddressButton : EditNotesButton).Focus();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            EditPopup.IsOpen = false;
            (isEditingAddress ? EditAddressButton : EditNotesButton).Focus();
        }

        private void EditPopupBorder_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape is handled here and it acts like Cancel; other keys reach the text box.
            if (e.Key != Key.Escape) return;

            EditPopup.IsOpen = false;
            (isEditingAddress ? EditAddressButton : EditNotesButton).Focus();

            e.Handled = true;
        }

        private void EditPopup_Closed(object sender, EventArgs e)
        {
            // Nothing is reset if the popup is open again by the time this runs.
            if (EditPopup.IsOpen) return;

            EditAddressButton.IsHitTestVisible = true;
            EditNotesButton.IsHitTestVisible = true;

            editedCongregation = null;
            EditTextBox.Text = string.Empty;
        }

        /// <summary>
        /// A single property change can match several of the checks below, and they run in this
        /// order. Checks after the awaited join only run once the join has finished.
        /// </summary>
        private async void SharingViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (viewModel == null) return;

            if ((e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.MyCircuitsList))
                || (e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.ShowNoMyCircuits)))
            {
                CircuitsGrid.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget();

                // An empty my-circuits list forces the all-circuits mode.
                if (viewModel.PublicSpeakerSharingViewModel1.ShowNoMyCircuits)
                {
                    viewModel.PublicSpeakerSharingViewModel1.MyCircuitsSelected = false;
                }
            }

            if ((e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.MyCircuitsSelected))
                || (e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.SelectedCircuit)))
            {
                viewModel.PublicSpeakerSharingViewModel1.NotifyAdministrationChanged();
            }

            // A new circuit is joined only while sharing is connected and a circuit is actually
            // selected.
            if ((e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.SelectedCircuit))
                && (viewModel.PublicSpeakerSharingViewModel1.SharingStatus == SharingRequestStates.Connected)
                && (viewModel.PublicSpeakerSharingViewModel1.SelectedCircuit != null))
            {
                await viewModel.PublicSpeakerSharingViewModel1.JoinCircuitAsync(viewModel.PublicSpeakerSharingViewModel1.SelectedCircuit);
            }

            if ((e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.SelectedPublicSpeakerCongregation))
                || (e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.SelectedPublicSpeakerCongregationPTCInformation))
                || (e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.SelectedPublicSpeakerCongregationCOBEInformation)))
            {
                UpdateDetails();
            }

            if ((e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.MyCircuitsList))
                || (e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.MyCircuitsSelected)))
            {
                // Any open edit popup is closed when the circuit list or the my-circuits mode
                // changes.
                EditPopup.IsOpen = false;
            }

            if ((e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.PublicSpeakerCongregationsWithRequestCounts)))
            {
                // New request counts rebuild the congregation list, so the selection has to be
                // restored.
                RefreshSelection();
            }

            if ((e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.MyCircuitsList))
                || (e.PropertyName == nameof(viewModel.PublicSpeakerSharingViewModel1.MyCircuitsSelected)))
            {
                await viewModel.PublicSpeakerSharingViewModel1.UpdateContactInformation();
            }
        }

        private void DataObject_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A language change refreshes the circuits grid's items source.
            if (e.PropertyName == nameof(CongregationDataViewModel.ProgramLanguage))
            {
                CircuitsGrid.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget();
            }

            // These lists change the congregations, circuits and request counts shown, so the list and
            // selection are rebuilt.
            if ((e.PropertyName == nameof(CongregationDataViewModel.CircuitsList))
                || (e.PropertyName == nameof(CongregationDataViewModel.PublicSpeakerCongregationsList))
                || (e.PropertyName == nameof(CongregationDataViewModel.PublicSpeakerRequestsList)))
            {
                RefreshSelection();
            }
        }
    }
}
