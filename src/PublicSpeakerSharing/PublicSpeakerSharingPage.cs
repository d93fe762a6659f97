/*
 * Keeps a tabbed set of request grids and their slide-in details panels in step with the shared
 * sharing view model, for incoming (tab 0), outgoing (tab 1) and circuit (tab 2) views. Loading
 * the page subscribes to the data object, the view model, the request collection and each request
 * item. Their change notifications are merged into one dispatcher-queued Refresh. Refresh re-reads
 * the grids, restores the selected request, updates the tab counts and badges, and resubscribes to
 * items that were added or removed. Each grid's Tag holds its details panel. The
 * suppressSelectionEvents flag stops the selection handlers from reacting while this code sets
 * selections itself.
 */
using NWS_Desktop;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PublicSpeakerSharing
{
    public sealed partial class PublicSpeakerSharingPage : UserControl
    {
        /// <summary>
        /// Set only between the page's Loaded and Unloaded. Every handler returns early while it is
        /// null.
        /// </summary>
        MainViewModel ? mainViewModel;
        /// <summary>
        /// The request collection instance currently subscribed for CollectionChanged. Refresh
        /// swaps the subscription when the data object exposes a different instance.
        /// </summary>
        ObservableCollection<PublicSpeakerRequestItem> ? observedRequests;
        /// <summary>
        /// True while a Refresh is queued on the dispatcher, so further notifications do not queue
        /// another.
        /// </summary>
        bool refreshPending;
        /// <summary>
        /// The request whose details are shown. It is compared by ID, so a re-created item with the
        /// same ID does not reopen the panel.
        /// </summary>
        PublicSpeakerRequestItem ? displayedRequest;
        bool suppressSelectionEvents;
        /// <summary>
        /// The last accepted tab index. A tab change is reverted to it when the user refuses to
        /// discard changes.
        /// </summary>
        int selectedTabIndex;
        /// <summary>
        /// Non-null only while a details panel is sliding out showing a snapshot image.
        /// closingDetailsChild holds the real content that is detached meanwhile.
        /// </summary>
        Border ? closingDetailsPanel;
        UIElement ? closingDetailsChild;
        /// <summary>
        /// Incremented by every CancelDetailsClose call. A slide-out completion acts only if the
        /// version it captured is still current.
        /// </summary>
        int closeAnimationVersion;
        readonly HashSet<PublicSpeakerRequestItem> observedRequestItems = new HashSet<PublicSpeakerRequestItem>();
        /// <summary>
        /// One remembered selection per request tab, indexed by tab: 0 is incoming and 1 is
        /// outgoing.
        /// </summary>
        readonly PublicSpeakerRequestItem ?[] rememberedSelections = new PublicSpeakerRequestItem ?[2];
        readonly HashSet<DataGrid> loadedGrids = new HashSet<DataGrid>();

        public PublicSpeakerSharingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shared by the page and every request grid. The sender tells which one loaded.
        /// </summary>
        void OnLoaded(object a, RoutedEventArgs d)
        {
            if (a is DataGrid grid)
            {
                loadedGrids.Add(grid);
                ScheduleRefresh();
                return;
            }
            // A repeated page Loaded while already attached is ignored, so handlers are not
            // subscribed twice.
            if (mainViewModel != null || DataContext is not MainViewModel viewModel)
                return;
            mainViewModel = viewModel;
            mainViewModel.NWSDataObject.PropertyChanged += OnDataObjectPropertyChanged;
            mainViewModel.PublicSpeakerSharingViewModel1.PropertyChanged += OnSharingViewModelPropertyChanged;
            suppressSelectionEvents = true;
            // Example: no request is selected, edit access is granted and MyCircuitsList is empty,
            // so tab 2 opens. With a request selected, the tab follows OutgoingRequestsSelected (1
            // or 0).
            selectedTabIndex = mainViewModel.PublicSpeakerSharingViewModel1.IsPublicSpeakerRequestSelected
                ? (mainViewModel.PublicSpeakerSharingViewModel1.OutgoingRequestsSelected ? 1 : 0)
                : mainViewModel.PublicSpeakerSharingViewModel1.HasPublicSpeakerSharingEditAccess &&
                  !CollectionHelpers.HasElements<Circuit>(mainViewModel.PublicSpeakerSharingViewModel1.MyCircuitsList)
                    ? 2 : (mainViewModel.PublicSpeakerSharingViewModel1.OutgoingRequestsSelected ? 1 : 0);
            requestTabs.SelectedIndex = selectedTabIndex;
            suppressSelectionEvents = false;
            Refresh();
        }

        void OnUnloaded(object a, RoutedEventArgs d)
        {
            if (a is DataGrid grid)
            {
                // A grid leaving the tree hides its panel and stops being refreshed.
                if (grid.Tag is Border detailsPanel)
                    detailsPanel.Visibility = Visibility.Collapsed;
                loadedGrids.Remove(grid);
                return;
            }
            if (mainViewModel == null)
                return;
            CancelDetailsClose();
            suppressSelectionEvents = true;
            // The view model is told to drop its selection only when ConfirmDiscardChanges(true)
            // returns true.
            if (mainViewModel.PublicSpeakerSharingViewModel1.ConfirmDiscardChanges(true))
                mainViewModel.PublicSpeakerSharingViewModel1.SelectedPublicSpeakerRequest = null;
            Array.Clear(rememberedSelections, 0, rememberedSelections.Length);
            foreach (var loadedGrid in loadedGrids)
            {
                if (loadedGrid.Tag is Border detailsPanel)
                    detailsPanel.Visibility = Visibility.Collapsed;
            }
            suppressSelectionEvents = false;
            // Every subscription made while attached is removed here, and mainViewModel is cleared
            // last. The handlers are therefore inert until the next Loaded.
            mainViewModel.NWSDataObject.PropertyChanged -= OnDataObjectPropertyChanged;
            mainViewModel.PublicSpeakerSharingViewModel1.PropertyChanged -= OnSharingViewModelPropertyChanged;
            if (observedRequests != null)
                observedRequests.CollectionChanged -= OnRequestsCollectionChanged;
            foreach (var request in observedRequestItems)
                request.PropertyChanged -= OnRequestItemPropertyChanged;
            observedRequestItems.Clear();
            loadedGrids.Clear();
            observedRequests = null;
            displayedRequest = null;
            mainViewModel = null;
        }

        void OnTabSelectionChanged(object a, SelectionChangedEventArgs d)
        {
            // SelectionChanged bubbles up from the grids inside the tabs. Only events raised by
            // the tab control itself are handled.
            if (d.OriginalSource != requestTabs || mainViewModel == null || suppressSelectionEvents)
                return;
            var sharingViewModel = mainViewModel.PublicSpeakerSharingViewModel1;
            // A panel that was mid-slide-out means the user had deselected. Null is remembered for
            // the tab being left instead of the selection that was about to be cleared.
            var wasClosing = closingDetailsPanel != null;
            CancelDetailsClose();
            suppressSelectionEvents = true;
            if (!sharingViewModel.ConfirmDiscardChanges(false))
            {
                // The user kept unsaved changes, so the tab control is put back on the previous
                // tab.
                requestTabs.SelectedIndex = selectedTabIndex;
            }
            else
            {
                if (selectedTabIndex >= 0 && selectedTabIndex < rememberedSelections.Length)
                    rememberedSelections[selectedTabIndex] = wasClosing ? null : sharingViewModel.SelectedPublicSpeakerRequest;
                sharingViewModel.SelectedPublicSpeakerRequest = null;
                displayedRequest = null;
                selectedTabIndex = requestTabs.SelectedIndex;
                // Only tabs 0 and 1 have request lists. Switching to tab 2 leaves
                // OutgoingRequestsSelected and the selection untouched.
                if (selectedTabIndex >= 0 && selectedTabIndex < rememberedSelections.Length)
                {
                    sharingViewModel.OutgoingRequestsSelected = selectedTabIndex == 1;
                    var remembered = rememberedSelections[selectedTabIndex];
                    // The remembered item is matched by ID in FilteredInlineRequests. A refresh
                    // may have replaced the instance, or filtering may have removed it, in which
                    // case nothing is selected.
                    if (remembered != null)
                        sharingViewModel.SelectedPublicSpeakerRequest = sharingViewModel.FilteredInlineRequests
                            .FirstOrDefault(request => request.ID == remembered.ID);
                }
            }
            suppressSelectionEvents = false;
            Refresh();
        }

        void OnMyCircuitsTabPreviewMouseLeftButtonDown(object a, MouseButtonEventArgs d)
        {
            // Acts only when the already-selected My Circuits tab's "cte" header border, or
            // something inside it, is clicked. MyCircuitsSelected becomes true only if the list
            // has elements.
            if (mainViewModel != null && myCircuitsTab.IsSelected && d.OriginalSource is Visual source &&
                myCircuitsTab.Template.FindName("cte", myCircuitsTab) is Border headerBorder &&
                (source == headerBorder || headerBorder.IsAncestorOf(source)))
            {
                mainViewModel.PublicSpeakerSharingViewModel1.MyCircuitsSelected =
                    CollectionHelpers.HasElements<Circuit>(mainViewModel.PublicSpeakerSharingViewModel1.MyCircuitsList);
            }
        }

        void OnRequestGridSizeChanged(object a, SizeChangedEventArgs d)
        {
            var grid = (DataGrid)a;
            // The compact layout applies below 720 device-independent pixels of grid width.
            var compact = grid.ActualWidth < 720;
            var visibility = compact ? Visibility.Collapsed : Visibility.Visible;
            // Returns early when the grid is already in the requested mode, so column widths are
            // not reset on every resize.
            if (grid.Resources["hiddenWhenCompact"] is Visibility current && current == visibility)
                return;
            grid.Resources["hiddenWhenCompact"] = visibility;
            grid.Resources["collapsedWhenCompact"] = compact ? Visibility.Visible : Visibility.Collapsed;
            grid.Resources["mobileContentAlignment"] = compact ? HorizontalAlignment.Center : HorizontalAlignment.Left;
            grid.Resources["mobileHorizontalPadding"] = compact ? new Thickness(2, 0, 2, 0) : new Thickness(6, 3, 6, 3);
            double[] starWidths = { 1.5, .65, 1.1, 2.1, 1.4, 1 };
            // Both the index loop and these arrays expect the grid to have at least six columns.
            // Example: in compact mode, column 2 gets MinWidth 30 and an Auto width. Otherwise it
            // gets MinWidth 132 and a width of 1.1*.
            int[] minWidths = compact ? new[] { 112, 62, 30, 30, 34, 86 } : new[] { 112, 62, 132, 96, 150, 100 };
            for (var index = 0; index < minWidths.Length; index++)
            {
                var column = grid.Columns[index];
                column.MinWidth = minWidths[index];
                if (compact)
                {
                    // The column is first set to a pixel width equal to its minimum and only then
                    // switched to Auto.
                    column.Width = new DataGridLength(column.MinWidth);
                    column.Width = DataGridLength.Auto;
                }
                else
                {
                    column.Width = new DataGridLength(starWidths[index], DataGridLengthUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Clicking a row toggles it: a selected row is deselected and any other row is selected.
        /// </summary>
        void OnRequestGridPreviewMouseLeftButtonDown(object a, MouseButtonEventArgs d)
        {
            var grid = (DataGrid)a;
            if (ItemsControl.ContainerFromElement(grid, d.OriginalSource as DependencyObject) is not DataGridRow row ||
                mainViewModel == null)
                return;
            // Marking the event handled stops the DataGrid's own click selection. A double click
            // changes nothing at all.
            d.Handled = true;
            if (d.ClickCount == 1)
                grid.SetCurrentValue(Selector.SelectedItemProperty, row.IsSelected ? null : row.Item);
        }

        void ShowDetails(Border a)
        {
            // An already visible panel is left alone, so its slide-in does not restart.
            if (a.Visibility == Visibility.Visible)
                return;
            a.Visibility = Visibility.Visible;
            // A fresh transform is created on each show. The panel slides from 48 px right to 0
            // over 180 ms.
            a.RenderTransform = new TranslateTransform();
            ((TranslateTransform)a.RenderTransform).BeginAnimation(TranslateTransform.XProperty,
                new DoubleAnimation(48, 0, TimeSpan.FromMilliseconds(180))
                {
                    EasingFunction = new CubicEase
                    {
                        EasingMode = EasingMode.EaseOut
                    }
                });
        }

        void CancelDetailsClose()
        {
            // The version is incremented even when nothing is closing, so any pending completion
            // callback is invalidated.
            closeAnimationVersion++;
            if (closingDetailsPanel == null)
                return;
            ((TranslateTransform)closingDetailsPanel.RenderTransform).BeginAnimation(TranslateTransform.XProperty, null);
            closingDetailsPanel.Child = closingDetailsChild;
            closingDetailsPanel = null;
            closingDetailsChild = null;
        }

        void OnRequestGridSelectionChanged(object a, SelectionChangedEventArgs d)
        {
            if (d.OriginalSource != a || mainViewModel == null || suppressSelectionEvents)
                return;
            var grid = (DataGrid)a;
            var tabContent = requestTabs.SelectedIndex == 0 ? incomingContent : outgoingContent;
            // Ignores grids that are not inside the content of the currently selected request tab.
            if (requestTabs.SelectedIndex < 0 || requestTabs.SelectedIndex > 1 || !tabContent.IsAncestorOf(grid))
                return;
            var selected = grid.SelectedItem as PublicSpeakerRequestItem;
            var wasClosing = closingDetailsPanel != null;
            CancelDetailsClose();
            // The same request, possibly as a re-created instance, is already shown, so only the
            // reference is refreshed.
            if (selected != null && selected.ID == displayedRequest?.ID && !wasClosing)
            {
                displayedRequest = selected;
                return;
            }
            var sharingViewModel = mainViewModel.PublicSpeakerSharingViewModel1;
            var detailsPanel = grid.Tag as Border;
            // The view model already holds this request, so no discard prompt is needed. The
            // details are loaded and shown.
            if (selected != null && selected == sharingViewModel.SelectedPublicSpeakerRequest)
            {
                displayedRequest = selected;
                sharingViewModel.LoadSelectedOutgoingRequest();
                if (detailsPanel != null)
                    ShowDetails(detailsPanel);
                return;
            }
            // When a visible panel is being deselected, its content is captured as a bitmap. The
            // slide-out then animates this frozen image while the view model selection is still
            // held.
            Image? snapshot = null;
            if (selected == null && detailsPanel?.Visibility == Visibility.Visible &&
                detailsPanel.Child is FrameworkElement content && content.ActualWidth > 0 && content.ActualHeight > 0)
            {
                // Render at the window's monitor DPI so the snapshot stays sharp instead of being
                // captured at 96 DPI and then physically stretched to the header's larger bounds.
                var dpi = VisualTreeHelper.GetDpi(content);
                // Example: 400×300 DIP content at 150% scaling gives a 600×450 pixel bitmap at 144
                // DPI.
                var bitmap = new RenderTargetBitmap((int)Math.Ceiling(content.ActualWidth * dpi.DpiScaleX),
                    (int)Math.Ceiling(content.ActualHeight * dpi.DpiScaleY), 96 * dpi.DpiScaleX,
                    96 * dpi.DpiScaleY, PixelFormats.Pbgra32);
                var visual = new DrawingVisual();
                using (var drawingContext = visual.RenderOpen())
                    drawingContext.DrawRectangle(new VisualBrush(content), null,
                        new Rect(0, 0, content.ActualWidth, content.ActualHeight));
                bitmap.Render(visual);
                bitmap.Freeze();
                snapshot = new Image
                {
                    Source = bitmap,
                    Stretch = Stretch.Fill,
                    Margin = content.Margin
                };
            }
            suppressSelectionEvents = true;
            // The user refused to discard changes, so the grid and the view model return to the
            // request still on display.
            if (!sharingViewModel.ConfirmDiscardChanges(false))
            {
                grid.SetCurrentValue(Selector.SelectedItemProperty, displayedRequest);
                sharingViewModel.SelectedPublicSpeakerRequest = displayedRequest;
            }
            else if (selected == null && snapshot != null)
            {
                // The real child is parked and the snapshot takes its place until the animation
                // completes or CancelDetailsClose restores it.
                closingDetailsPanel = detailsPanel;
                closingDetailsChild = detailsPanel.Child;
                detailsPanel.Child = snapshot;
                var version = closeAnimationVersion;
                var slideOut = new DoubleAnimation(0, 48, TimeSpan.FromMilliseconds(180))
                {
                    EasingFunction = new CubicEase
                    {
                        EasingMode = EasingMode.EaseIn
                    }
                };
                slideOut.Completed += (sender, args) =>
                {
                    // A newer selection or tab change since the animation started makes this
                    // completion stale, and it does nothing.
                    if (closeAnimationVersion != version || closingDetailsPanel != detailsPanel)
                        return;
                    suppressSelectionEvents = true;
                    displayedRequest = null;
                    // The view model selection is cleared only after the slide-out ends.
                    sharingViewModel.SelectedPublicSpeakerRequest = null;
                    detailsPanel.Visibility = Visibility.Collapsed;
                    CancelDetailsClose();
                    suppressSelectionEvents = false;
                };
                ((TranslateTransform)detailsPanel.RenderTransform).BeginAnimation(TranslateTransform.XProperty, slideOut);
            }
            else
            {
                // Covers a switch to another request, and also a deselection with no visible panel
                // to snapshot.
                displayedRequest = selected;
                sharingViewModel.SelectedPublicSpeakerRequest = selected;
                sharingViewModel.LoadSelectedOutgoingRequest();
                if (detailsPanel != null)
                {
                    if (selected == null)
                        detailsPanel.Visibility = Visibility.Collapsed;
                    else
                        ShowDetails(detailsPanel);
                }
            }
            suppressSelectionEvents = false;
        }

        void ScheduleRefresh()
        {
            // Merges bursts of notifications into one Refresh. Nothing is queued while the page is
            // detached.
            if (refreshPending || mainViewModel == null)
                return;
            refreshPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                // The flag is reset before Refresh runs. mainViewModel is checked again because
                // the page may have unloaded while the call was queued.
                refreshPending = false;
                if (mainViewModel != null)
                    Refresh();
            }));
        }

        void OnDataObjectPropertyChanged(object a, PropertyChangedEventArgs d)
        {
            if (d.PropertyName == "NWSData")
                ScheduleRefresh();
        }

        /// <summary>
        /// Subscribed only while attached, so mainViewModel is non-null here.
        /// </summary>
        void OnSharingViewModelPropertyChanged(object a, PropertyChangedEventArgs d)
        {
            // Moves the tab control to match the view model, unless this code is itself changing
            // the selection.
            if (d.PropertyName == "OutgoingRequestsSelected" && !suppressSelectionEvents)
            {
                suppressSelectionEvents = true;
                requestTabs.SelectedIndex = mainViewModel.PublicSpeakerSharingViewModel1.OutgoingRequestsSelected ? 1 : 0;
                selectedTabIndex = requestTabs.SelectedIndex;
                suppressSelectionEvents = false;
            }
            // Without edit access the My Circuits tab cannot stay selected. The tab control falls
            // back to the incoming or outgoing tab.
            if (d.PropertyName == "MyCircuitsSelected" &&
                !mainViewModel.PublicSpeakerSharingViewModel1.HasPublicSpeakerSharingEditAccess &&
                requestTabs.SelectedIndex >= 2)
            {
                suppressSelectionEvents = true;
                requestTabs.SelectedIndex = mainViewModel.PublicSpeakerSharingViewModel1.OutgoingRequestsSelected ? 1 : 0;
                selectedTabIndex = requestTabs.SelectedIndex;
                suppressSelectionEvents = false;
            }
            if (d.PropertyName == "PublicSpeakerRequests" || d.PropertyName == "FilteredRequests" ||
                d.PropertyName == "MyCircuitsList")
                ScheduleRefresh();
        }

        void OnRequestsCollectionChanged(object a, NotifyCollectionChangedEventArgs d) => ScheduleRefresh();

        void OnRequestItemPropertyChanged(object a, PropertyChangedEventArgs d)
        {
            // Only these item properties change the counts or the grid contents, so other property
            // changes do not trigger a refresh.
            if (d.PropertyName == "RequestStatus" || d.PropertyName == "ActionRequired" ||
                d.PropertyName == "RequestedCongregationID" || d.PropertyName == "CircuitID")
                ScheduleRefresh();
        }

        void Refresh()
        {
            // Callers check first that the page is attached.
            var sharingViewModel = mainViewModel!.PublicSpeakerSharingViewModel1;
            var tabContent = requestTabs.SelectedIndex == 0 ? incomingContent : outgoingContent;
            suppressSelectionEvents = true;
            // Copied to a list because the loop can trigger Loaded or Unloaded on grids, which
            // changes loadedGrids.
            foreach (var grid in loadedGrids.ToList())
            {
                if (grid.Tag is not Border detailsPanel)
                    continue;
                // A panel that is sliding out is skipped, so the animation and its snapshot are
                // not interrupted.
                if (detailsPanel == closingDetailsPanel)
                    continue;
                if (requestTabs.SelectedIndex < 0 || (requestTabs.SelectedIndex != 0 && requestTabs.SelectedIndex != 1) ||
                    !tabContent.IsAncestorOf(grid))
                {
                    detailsPanel.Visibility = Visibility.Collapsed;
                    continue;
                }
                // Forces the grid to re-read its ItemsSource, so it reflects any filtered list the
                // view model has rebuilt.
                grid.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget();
                var selected = sharingViewModel.SelectedPublicSpeakerRequest;
                // The view model's selection is kept in the grid only if the grid still contains
                // it. Otherwise the grid is cleared and the panel is hidden.
                grid.SetCurrentValue(Selector.SelectedItemProperty, grid.Items.Contains(selected) ? selected : null);
                if (selected == null || !grid.Items.Contains(selected))
                {
                    detailsPanel.Visibility = Visibility.Collapsed;
                    continue;
                }
                displayedRequest = selected;
                sharingViewModel.LoadSelectedOutgoingRequest();
                ShowDetails(detailsPanel);
            }
            suppressSelectionEvents = false;

            // When the data object exposes a new collection instance, the subscription moves to
            // it.
            var requests = mainViewModel.NWSDataObject.PublicSpeakerRequests1;
            if (observedRequests != requests)
            {
                if (observedRequests != null)
                    observedRequests.CollectionChanged -= OnRequestsCollectionChanged;
                observedRequests = requests;
                observedRequests.CollectionChanged += OnRequestsCollectionChanged;
            }
            // Item subscriptions are kept equal to the current contents. Example: observed {A,B}
            // and current {B,C} means A is unsubscribed and C is subscribed, while B is untouched.
            var currentRequests = new HashSet<PublicSpeakerRequestItem>(observedRequests);
            foreach (var removed in observedRequestItems.Except(currentRequests).ToList())
            {
                removed.PropertyChanged -= OnRequestItemPropertyChanged;
                observedRequestItems.Remove(removed);
            }
            foreach (var added in currentRequests.Except(observedRequestItems).ToList())
            {
                added.PropertyChanged += OnRequestItemPropertyChanged;
                observedRequestItems.Add(added);
            }
            var incomingActionRequired = sharingViewModel.IncomingActionRequiredCount;
            var outgoingActionRequired = sharingViewModel.OutgoingActionRequiredCount;
            incomingCountText.Text = sharingViewModel.IncomingRequestCount.ToString();
            outgoingCountText.Text = sharingViewModel.OutgoingRequestCount.ToString();
            myCircuitsCountText.Text = sharingViewModel.MyCircuitsList.Count.ToString();
            sharingView.RefreshSelection();
            // Each badge is shown only when at least one request on its tab needs action.
            incomingActionBadge.Visibility = incomingActionRequired > 0 ? Visibility.Visible : Visibility.Collapsed;
            outgoingActionBadge.Visibility = outgoingActionRequired > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
