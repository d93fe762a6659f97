/*
 * Shows a congregation's territory master map in a WPF control and exports it as a PNG sized to a
 * chosen paper format. On first load it takes three view models from the MainViewModel data
 * context and gives the master map view model Action callbacks that rebuild single layers. It then
 * adds a base map chosen by a settings index and builds one overlay: per-category territory layers
 * sit under fixed border, paper frame, label, kingdom hall and publisher address layers. Each
 * Refresh method takes an optional layer. Null means "look it up in the live overlay", while a
 * fresh layer lets GenerateMapForSave reuse the same styling to draw on an off-screen canvas.
 * Mouse and button handlers switch between drawing, editing and label modes and write the results
 * back to the congregation data, and redraws pass through RefreshMap, which keeps at most one
 * background refresh queued.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ThinkGeo.Core;
using ThinkGeo.UI.Wpf;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for TerritoryMapControl.xaml
    /// </summary>
    public sealed partial class TerritoryMapControl : UserControl
    {
        /// <summary>
        /// Set once in UserControl_Loaded from the MainViewModel data context. Most handlers below
        /// dereference ndo, tvm or tmmvm without a null check, so they assume Loaded has already
        /// run.
        /// </summary>
        private CongregationDataViewModel ndo = null;
        private TerritoryAssignmentViewModel tvm = null;
        private TerritoryMasterMapViewModel tmmvm = null;
        /// <summary>
        /// Point styles at three image scales, built once in the constructor. Each rebuild of the
        /// places and publisher address layers reuses them, one per zoom band, instead of
        /// allocating new styles.
        /// </summary>
        private readonly FilterStyle kingdomHallLargeMarkerFilterStyle = null, kingdomHallMediumMarkerFilterStyle = null, kingdomHallSmallMarkerFilterStyle = null,
            publisherAddressLargePointFilterStyle = null, publisherAddressMediumPointFilterStyle = null, publisherAddressSmallPointFilterStyle = null;
        /// <summary>
        /// Publisher name labels, one per zoom band. Each reads the feature column named "Text",
        /// which RefreshPublisherAddressesLayer fills with the person's last name.
        /// </summary>
        private readonly TextStyle publisherNameLargeTextStyle = null, publisherNameMediumTextStyle = null, publisherNameSmallTextStyle = null;
        /// <summary>
        /// The flags coordinate re-entrancy on the UI thread. mapRefreshPending collapses redraw
        /// requests, and loaded makes the Loaded setup run once. refreshingMap keeps at most one
        /// territory rebuild queued from the category box, and updatingTerritoryCategories mutes
        /// SelectionChanged while the code itself changes the selection or its binding.
        /// </summary>
        private bool mapRefreshPending = false, loaded = false, refreshingMap = false, updatingTerritoryCategories = false;
        /// <summary>
        /// The combo box's SelectedItems binding, captured on its first unload so
        /// ComboBoxAdv_Loaded can put it back after a placeholder binding was swapped in.
        /// </summary>
        private System.Windows.Data.BindingBase mySelectedItemsBinding;
        /// <summary>
        /// Generation counter bumped on each combo box unload. Queued selection callbacks compare
        /// it with the value they captured and drop themselves when an unload happened in between.
        /// </summary>
        private int territoryCategoriesSelectionRefreshCount = 0;

        /// <summary>
        /// Layer keys are read from ResourceStrings on every access. RefreshTerritoriesLayer treats
        /// every overlay key other than these five layer keys as a per-category territory layer, so
        /// a new fixed layer needs its key added to that filter too.
        /// </summary>
        private static string BorderLayerKey => ResourceStrings.GetString(-280748912);
        private static string PaperBoundaryLayerKey => ResourceStrings.GetString(-280748862);
        private static string LabelsLayerKey => ResourceStrings.GetString(-280748834);
        private static string KingdomHallLayerKey => ResourceStrings.GetString(-280748811);
        private static string PublisherAddressesLayerKey => ResourceStrings.GetString(-280749016);
        private static string BorderFeatureId => ResourceStrings.GetString(-280749582);
        private static string PaperDescriptionColumn => ResourceStrings.GetString(-280749624);
        /// <summary>
        /// Credentials passed to the ThinkGeo cloud overlay in AddBaseMapOverlay and to the raster
        /// layer in GenerateMapForSave.
        /// </summary>
        private static string ThinkGeoClientId => ResourceStrings.GetString(-280748069);
        private static string ThinkGeoClientSecret => ResourceStrings.GetString(-280748268);

        public TerritoryMapControl()
        {
            this.InitializeComponent();
            // The built-in pan and zoom bar is turned off.
            this.mapView.MapTools.PanZoomBar.IsEnabled = false;

            // The same GeoImage is shared by all three kingdom hall styles. Only the ImageScale
            // differs.
            var kingdomHallMarkerImage = new GeoImage(Application.GetResourceStream(new Uri("icons/kingdom_hall.png", UriKind.Relative)).Stream);
            // Scales 0.5, 0.7 and 1.5 are paired with zoom levels 1–14, 15–17 and 18–20 in
            // RefreshPlacesLayer, so the icon grows as the user zooms in.
            this.kingdomHallLargeMarkerFilterStyle = new FilterStyle() { Styles = { new PointStyle(kingdomHallMarkerImage) { ImageScale = 1.5 } } };
            this.kingdomHallMediumMarkerFilterStyle = new FilterStyle() { Styles = { new PointStyle(kingdomHallMarkerImage) { ImageScale = 0.7 } } };
            this.kingdomHallSmallMarkerFilterStyle = new FilterStyle() { Styles = { new PointStyle(kingdomHallMarkerImage) { ImageScale = 0.5 } } };

            var publisherAddressPointImage = new GeoImage(Application.GetResourceStream(new Uri("icons/circle_10.png", UriKind.Relative)).Stream);
            // Scales 0.4, 0.6 and 1.4 pair with the same three zoom bands in
            // RefreshPublisherAddressesLayer.
            this.publisherAddressLargePointFilterStyle = new FilterStyle() { Styles = { new PointStyle(publisherAddressPointImage) { ImageScale = 1.4 } } };
            this.publisherAddressMediumPointFilterStyle = new FilterStyle() { Styles = { new PointStyle(publisherAddressPointImage) { ImageScale = 0.6 } } };
            this.publisherAddressSmallPointFilterStyle = new FilterStyle() { Styles = { new PointStyle(publisherAddressPointImage) { ImageScale = 0.4 } } };

            // Font sizes 8, 12 and 18 go with the small, medium and large dot styles. The pixel
            // offsets 10, 18 and 36, with upper placement, lift each name clear of its dot, and
            // the label drawing level draws the text as labels.
            this.publisherNameLargeTextStyle = new TextStyle("Text", new GeoFont("Segoe UI", 18), GeoBrushes.Black)
            {
                YOffsetInPixel = 36
            };
            this.publisherNameLargeTextStyle.TextPlacement = TextPlacement.Upper;
            this.publisherNameLargeTextStyle.DrawingLevel = DrawingLevel.LabelLevel;

            this.publisherNameMediumTextStyle = new TextStyle("Text", new GeoFont("Segoe UI", 12), GeoBrushes.Black)
            {
                YOffsetInPixel = 18
            };
            this.publisherNameMediumTextStyle.TextPlacement = TextPlacement.Upper;
            this.publisherNameMediumTextStyle.DrawingLevel = DrawingLevel.LabelLevel;

            this.publisherNameSmallTextStyle = new TextStyle("Text", new GeoFont("Segoe UI", 8), GeoBrushes.Black)
            {
                YOffsetInPixel = 10
            };
            this.publisherNameSmallTextStyle.TextPlacement = TextPlacement.Upper;
            this.publisherNameSmallTextStyle.DrawingLevel = DrawingLevel.LabelLevel;
        }

        /// <summary>
        /// Wires the view model, builds the base map and every overlay layer, then sets the first
        /// extent and redraws once. The layers are built in this order because later steps read
        /// layers added by earlier ones.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF raises Loaded again when the control re-enters the visual tree. Without this
            // guard the event handlers would be subscribed twice and the overlays added under keys
            // that already exist.
            if (this.loaded)
                return;

            this.loaded = true;
            // The data context must be a MainViewModel; any other type makes these casts throw.
            this.ndo = ((MainViewModel)this.DataContext).NWSDataObject;
            this.tvm = ((MainViewModel)this.DataContext).TerritoriesViewModel;
            this.tmmvm = ((MainViewModel)this.DataContext).TerritoriesMasterMapViewModel;
            // Plain assignment, not +=, so each callback replaces whatever the view model held
            // before. Every target passes refresh true and defer false, so each call ends in
            // RefreshMap.
            this.tmmvm.MapLayoutChanged = new Action(this.Call_RefreshPaperBoundary_NonParam);
            this.tmmvm.TerritoryBoundaryChanged = new Action(this.Call_RefreshTerritoriesLayer_NonParam);
            this.tmmvm.BoundaryImported = new Action(this.Call_RefreshOverallBoundary_NonParam);
            this.tmmvm.OverallBoundaryChanged = new Action(this.Call_RefreshOverallBoundaryStyle_NonParam);
            this.tmmvm.BoundaryDeleted = new Action(this.Call_ClearOverallBoundary_NonParam);
            this.tmmvm.CreateLabelsLayer = new Action(this.Call_CreateLabelsLayer_NonParam);
            this.tmmvm.UpdateShowKingdomHall = new Action(this.Call_UpdateShowKingdomHall_NonParam);
            this.tmmvm.UpdateShowPublisherAddresses = new Action(this.Call_UpdateShowPublisherAddresses_NonParam);
            this.tmmvm.SaveFileSelected = new Action<string>(this.Call_SaveMap_OneParam);
            // A double left click zooms in by a fixed step.
            this.mapView.ExtentOverlay.DoubleLeftClickMode = MapDoubleClickMode.ZoomInFixedExtent;
            // Subscribed once thanks to the loaded guard. TrackEnded finishes polygon drawing, and
            // MapClick handles right and middle clicks.
            this.mapView.TrackOverlay.TrackEnded += TrackOverlay_TrackEnded;
            this.mapView.MapClick += MapView_Main_MapClick;
            // Awaited before the congregation overlays are added. The base overlay is inserted at
            // index 0, so it stays beneath everything added afterwards.
            await this.AddBaseMapOverlay();
            this.mapView.MaximumScale = 500000;
            LayerOverlay LayerOverlay_ThisCongregation = new LayerOverlay();
            // Every later lookup of the congregation layers goes through this overlay key.
            this.mapView.Overlays.Add(ProgramConstants.MAP_OVERLAY_KEY, LayerOverlay_ThisCongregation);
            MarkerOverlay MarkerOverlay_ThisCongregation = new SimpleMarkerOverlay();
            // SearchAddress casts this overlay back to SimpleMarkerOverlay, so the concrete type
            // must remain SimpleMarkerOverlay.
            this.mapView.Overlays.Add(ProgramConstants.MAP_OVERLAY_MARKER_KEY, MarkerOverlay_ThisCongregation);
            // With clearExisting true and no canvas, category layers are inserted at index 0 of
            // the congregation overlay. That places them under the fixed layers added below, and
            // defer true holds the redraw until the end of setup.
            this.RefreshTerritoriesLayer(null, true, true);
            InMemoryFeatureLayer OverallBorder_InMemoryFeatureLayer = new InMemoryFeatureLayer();
            // Runs before the border layer is added to the overlay. Its chained
            // RefreshPaperBoundary(null, ...) finds no paper layer yet and returns early, which is
            // why the paper layer is filled explicitly further down.
            this.RefreshOverallBoundary(OverallBorder_InMemoryFeatureLayer, true, true);
            // Add order is draw order: border, paper frame, labels, kingdom hall, then publisher
            // addresses on top.
            LayerOverlay_ThisCongregation.Layers.Add(BorderLayerKey, OverallBorder_InMemoryFeatureLayer);
            InMemoryFeatureLayer PaperBoundary_InMemoryFeatureLayer = new InMemoryFeatureLayer();
            // A 1000-pixel drawing margin lets the paper frame and its description render from
            // outside the visible area, so they are not clipped at tile edges.
            PaperBoundary_InMemoryFeatureLayer.DrawingMarginInPixel = 1000;
            LayerOverlay_ThisCongregation.Layers.Add(PaperBoundaryLayerKey, PaperBoundary_InMemoryFeatureLayer);
            // Filled after it is in the overlay. SetMapWindow reads this layer's first feature to
            // pick the initial extent.
            this.RefreshPaperBoundary(PaperBoundary_InMemoryFeatureLayer, true, true);
            InMemoryFeatureLayer Labels_InMemoryFeatureLayer = new InMemoryFeatureLayer();
            Labels_InMemoryFeatureLayer.DrawingMarginInPixel = 1000;
            this.RefreshLabelsLayer(Labels_InMemoryFeatureLayer, true, true);
            LayerOverlay_ThisCongregation.Layers.Add(LabelsLayerKey, Labels_InMemoryFeatureLayer);
            InMemoryFeatureLayer Places_InMemoryFeatureLayer = new InMemoryFeatureLayer();
            Places_InMemoryFeatureLayer.DrawingMarginInPixel = 500;
            this.RefreshPlacesLayer(Places_InMemoryFeatureLayer, true, true);
            LayerOverlay_ThisCongregation.Layers.Add(KingdomHallLayerKey, Places_InMemoryFeatureLayer);
            InMemoryFeatureLayer PublisherAddresses_InMemoryFeatureLayer = new InMemoryFeatureLayer();
            PublisherAddresses_InMemoryFeatureLayer.DrawingMarginInPixel = 500;
            this.RefreshPublisherAddressesLayer(PublisherAddresses_InMemoryFeatureLayer, true, true);
            LayerOverlay_ThisCongregation.Layers.Add(PublisherAddressesLayerKey, PublisherAddresses_InMemoryFeatureLayer);

            // Must follow the paper boundary refresh, since its first choice is the paper frame's
            // bounding box.
            this.SetMapWindow();
            // Each layer refresh above deferred its redraw, so one queued refresh paints the whole
            // setup.
            this.RefreshMap();
        }

        /// <summary>
        /// Picks the initial view in four tiers: the paper frame's box, the border polygon's box,
        /// the kingdom hall point, then a fixed rectangle. Each tier runs only while extentSet is
        /// still false, and each logs its own exception and lets the next tier try.
        /// </summary>
        private void SetMapWindow()
        {
            bool extentSet = false;

            // The paper frame is derived from the border polygon, so without a polygon there is no
            // frame to zoom to.
            if (!string.IsNullOrWhiteSpace(this.ndo.CongregationTerritory.CongregationBorderPolygon))
            {
                try
                {
                    LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
                    if (LayerOverlay_ThisCongregation.Layers.Contains(PaperBoundaryLayerKey))
                    {
                        InMemoryFeatureLayer paperBoundaryLayer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[PaperBoundaryLayerKey];
                        // When the paper size is zero the paper layer is empty. FirstOrDefault
                        // then gives null, the next line throws, and the catch logs the error
                        // before the border tier runs.
                        Feature paperFeature = paperBoundaryLayer.InternalFeatures.FirstOrDefault();
                        this.mapView.CurrentExtent = paperFeature.GetBoundingBox();
                        extentSet = true;
                    }
                }
                catch (Exception ex)
                {
                    DiagnosticLogger.WriteErrorLog(ex.ToString(), null, ResourceStrings.GetString(-280749672), false);
                }
            }

            if (!extentSet && !string.IsNullOrWhiteSpace(this.ndo.CongregationTerritory.CongregationBorderPolygon))
            {
                try
                {
                    // Parses the stored well-known text; malformed text throws here and falls
                    // through to the kingdom hall tier.
                    Feature borderFeature = new Feature(this.ndo.CongregationTerritory.CongregationBorderPolygon, BorderFeatureId);
                    this.mapView.CurrentExtent = borderFeature.GetBoundingBox();
                    extentSet = true;
                }
                catch (Exception ex)
                {
                    DiagnosticLogger.WriteErrorLog(ex.ToString(), null, ResourceStrings.GetString(-280749672), false);
                }
            }

            if (!extentSet && this.ndo.CongregationTerritory.KingdomHallLatitude.HasValue && this.ndo.CongregationTerritory.KingdomHallLongitude.HasValue)
            {
                try
                {
                    // Stored coordinates are latitude and longitude; longitude becomes X. The
                    // point is projected into map units before its box is used as the extent.
                    PointShape kingdomHallPoint = HelperMethods.ConvertPointToWebMercator(new PointShape(this.ndo.CongregationTerritory.KingdomHallLongitude.Value, this.ndo.CongregationTerritory.KingdomHallLatitude.Value));
                    if (kingdomHallPoint != null)
                    {
                        this.mapView.CurrentExtent = kingdomHallPoint.GetBoundingBox();
                        extentSet = true;
                    }
                }
                catch (Exception ex)
                {
                    DiagnosticLogger.WriteErrorLog(ex.ToString(), null, ResourceStrings.GetString(-280749672), false);
                }
            }

            // The arguments are upper-left X and Y, then lower-right X and Y, giving a 2000 by
            // 2000 map-unit square.
            if (!extentSet)
                this.mapView.CurrentExtent = new RectangleShape(-8234930.85851736, 4981148.11576236, -8232930.85851736, 4979148.11576236);
        }

        /// <summary>
        /// Restores the binding that ComboBoxAdv_Unloaded saved. Before the first unload nothing is
        /// saved, so the binding declared on the control stays untouched.
        /// </summary>
        private void ComboBoxAdv_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.mySelectedItemsBinding == null)
                return;

            // Rebinding can raise SelectionChanged. The flag keeps that event from being read as a
            // user change that queues a map rebuild.
            this.updatingTerritoryCategories = true;
            try
            {
                ((ComboBoxAdv)sender).SetBinding(ComboBoxAdv.SelectedItemsProperty, this.mySelectedItemsBinding);
            }
            finally
            {
                this.updatingTerritoryCategories = false;
            }
        }

        private void ComboBoxAdv_Unloaded(object sender, RoutedEventArgs e)
        {
            ComboBoxAdv comboBoxAdv = (ComboBoxAdv)sender;
            // Invalidates every selection callback still queued from before this unload.
            this.territoryCategoriesSelectionRefreshCount++;
            // Only the first unload captures the binding. Later unloads would find the empty
            // placeholder below, which must not overwrite the real binding.
            if (this.mySelectedItemsBinding == null)
            {
                this.mySelectedItemsBinding = BindingOperations.GetBindingBase(comboBoxAdv, ComboBoxAdv.SelectedItemsProperty);
            }
            // Temporarily remove the binding so we don't cause any exceptions or undesired effects while unloading.
            this.updatingTerritoryCategories = true;
            try
            {
                // A one-way binding to a fresh empty collection detaches SelectedItems from the
                // view model. Clearing the box during unload therefore cannot empty the view
                // model's selected categories.
                comboBoxAdv.SetBinding(ComboBoxAdv.SelectedItemsProperty, new Binding() { Source = new ObservableCollection<TerritoryCategory>(), BindsDirectlyToSource = true, Mode = BindingMode.OneWay });
            }
            finally
            {
                this.updatingTerritoryCategories = false;
            }
        }

        /// <summary>
        /// Defers work twice on the dispatcher. The first pass updates the view model's selection
        /// after the combo box has finished its own selection handling, and the second rebuilds the
        /// territory layers.
        /// </summary>
        private void ComboBoxAdv_TerritoryCategories_MultiSelectComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores events before Loaded wired the view model and events raised by this
            // control's own selection or binding changes.
            if (this.tmmvm == null || this.mapView == null || this.updatingTerritoryCategories)
                return;

            ComboBoxAdv comboBoxAdv = (ComboBoxAdv)sender;

            // An unloaded box raises selection changes while it is being torn down; these are not
            // user choices.
            if (!comboBoxAdv.IsLoaded)
                return;

            // Captured so the deferred callbacks can tell whether an unload happened after this
            // event.
            int refreshCount = this.territoryCategoriesSelectionRefreshCount;
            // The category with ID -1 is handled separately by the view model and is never drawn:
            // RefreshTerritoriesLayer filters it out. These three flags record whether it was
            // added or removed, and whether any other category was removed.
            bool userChangedAll = e.AddedItems.OfType<TerritoryCategory>().Any(i => i.ID == -1);
            bool allWasRemoved = e.RemovedItems.OfType<TerritoryCategory>().Any(i => i.ID == -1);
            bool resetWasRemoved = e.RemovedItems.OfType<TerritoryCategory>().Any(i => i.ID != -1);

            this.mapView.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Stale callbacks drop out here, either because the box is no longer loaded or
                // because an unload bumped the counter since the event.
                if (!comboBoxAdv.IsLoaded || refreshCount != this.territoryCategoriesSelectionRefreshCount)
                    return;

                try
                {
                    // UpdateSelectedCategories changes SelectedTerritoryCategories. The
                    // flag keeps the re-entrant SelectionChanged from queuing another round.
                    this.updatingTerritoryCategories = true;
                    // Passes the box's full item list along with the three flags, so the view
                    // model can work out the resulting selection.
                    this.tmmvm.UpdateSelectedCategories(this.tmmvm.SelectedTerritoryCategories, comboBoxAdv.Items, userChangedAll, allWasRemoved, resetWasRemoved);
                }
                finally
                {
                    this.updatingTerritoryCategories = false;
                }
                // While a rebuild is already queued, further selection changes add none. The
                // queued one reads SelectedTerritoryCategories when it runs, so it still sees the
                // latest selection.
                if (!this.refreshingMap)
                {
                    this.refreshingMap = true;
                    // Background priority lets the box repaint before the category layers are
                    // rebuilt.
                    this.mapView.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // Checks again, since the box may have unloaded between the two queued
                            // passes. TerritoryBoundaryChanged is set to
                            // Call_RefreshTerritoriesLayer_NonParam in UserControl_Loaded.
                            if (comboBoxAdv.IsLoaded && refreshCount == this.territoryCategoriesSelectionRefreshCount)
                                this.tmmvm.TerritoryBoundaryChanged?.Invoke();
                        }
                        catch (Exception ex)
                        {
                            DiagnosticLogger.WriteErrorLog(ex.ToString(), null, ResourceStrings.GetString(-280749042), false);
                        }
                        finally
                        {
                            // Cleared in finally, so a failed rebuild does not block later ones.
                            this.refreshingMap = false;
                        }
                    }), DispatcherPriority.Background);
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// While the border polygon is being drawn or edited, clicks belong to the track and edit
        /// overlays and are ignored here.
        /// </summary>
        private void MapView_Main_MapClick(object sender, MapClickMapViewEventArgs e)
        {
            if (this.tmmvm.IsDrawingShape || this.tmmvm.IsEditingShape)
                return;

            // Left clicks are not handled here; they stay with the map's own tools.
            if (e.MouseButton == MapMouseButton.Right)
                this.MapView_Main_MapRightClick_Main(e);
            else if (e.MouseButton == MapMouseButton.Middle)
                this.MapView_Main_MapMiddleClick_Main(e);
        }

        /// <summary>
        /// Right-click while in label mode finds the label nearest the click, within 500 m and at
        /// most one result, and removes it.
        /// </summary>
        private void MapView_Main_MapRightClick_Main(MapClickMapViewEventArgs e)
        {
            // CanEditMap gates every label change made from the map.
            if (!this.tmmvm.CanEditMap)
                return;

            if (this.tmmvm.IsAddingEditingLabels)
            {
                LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
                InMemoryFeatureLayer Labels_InMemoryFeatureLayer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[LabelsLayerKey];

                // The layer's query tools need it open. It may still be closed if it has not been
                // drawn yet.
                if (!Labels_InMemoryFeatureLayer.IsOpen)
                    Labels_InMemoryFeatureLayer.Open();

                // Returns at most one feature, the nearest within 500 m of the click. An empty
                // column list means no column values are fetched, which is fine because only the
                // Id, the label ID string set in RefreshLabelsLayer, is used.
                Collection<Feature> nearestLabels = Labels_InMemoryFeatureLayer.QueryTools.GetFeaturesNearestTo(e.WorldLocation, GeographyUnit.Meter, 1, new Collection<string>(), 500, DistanceUnit.Meter);

                if (nearestLabels.Count > 0)
                {
                    Feature nearestLabel = nearestLabels.FirstOrDefault();

                    if (nearestLabel != null)
                        this.tmmvm.RemoveLabel(nearestLabel.Id);
                }
            }
        }

        private void MapView_Main_MapMiddleClick_Main(MapClickMapViewEventArgs e)
        {
            // WorldX and WorldY are map-unit coordinates, the same units RefreshLabelsLayer reads
            // back from each label's stored position.
            if (this.tmmvm.CanEditMap && this.tmmvm.IsAddingEditingLabels)
                this.tmmvm.AddLabel(e.WorldX, e.WorldY);
        }

        /// <summary>
        /// Maps SelectedMapOverlayIndex to a base map: 3 is OpenStreetMap, 6 and 7 are Mapbox and
        /// TomTom vector tiles, 4 and 5 are Mapbox streets and satellite images, 2 is ThinkGeo
        /// hybrid raster, and 1 or any other value is a ThinkGeo vector map. Each base map gets a
        /// file tile cache and is inserted at index 0.
        /// </summary>
        private async Task AddBaseMapOverlay()
        {
            try
            {
                if (this.ndo.Settings.SelectedMapOverlayIndex == 3)
                {
                    OpenStreetMapOverlay openStreetMapOverlay = new OpenStreetMapOverlay();
                    // Tile errors are set to be thrown by the overlay rather than handled quietly.
                    openStreetMapOverlay.ThrowingExceptionMode = ThrowingExceptionMode.ThrowException;
                    openStreetMapOverlay.TileCache = new FileRasterTileCache(ProgramConstants.MAP_CACHE_FOLDER, ProgramConstants.MAP_CACHE_OSM, GeoImageFormat.Png);
                    this.mapView.Overlays.Insert(0, ResourceStrings.GetString(-280748203), openStreetMapOverlay);
                }
                else if (this.ndo.Settings.SelectedMapOverlayIndex == 6 || this.ndo.Settings.SelectedMapOverlayIndex == 7)
                {
                    // Index 6 picks the Mapbox style URI and key, and 7 the TomTom ones. The
                    // escaped key is appended to the style URI, and each provider caches to its
                    // own subfolder.
                    bool mapbox_vector = this.ndo.Settings.SelectedMapOverlayIndex == 6;
                    var vectorTilesLayer = new MvtTilesAsyncLayer(mapbox_vector
                        ? ProgramConstants.MAPBOX_VECTOR_STYLE_URI + Uri.EscapeDataString(this.ndo.Config.mapbox_api_key)
                        : ProgramConstants.TOMTOM_VECTOR_STYLE_URI + Uri.EscapeDataString(this.ndo.Config.tomtom_api_key))
                    {
                        VectorTileCache = new FileTileCache(Path.Combine(ProgramConstants.MAP_CACHE_FOLDER, mapbox_vector ? ProgramConstants.MAP_CACHE_MAPBOX_VECTOR : ProgramConstants.MAP_CACHE_TOMTOM_VECTOR))
                    };
                    LayerOverlay vectorTilesOverlay = new LayerOverlay();
                    // The vector tiles are drawn as one image for the whole view instead of a grid
                    // of tiles.
                    vectorTilesOverlay.TileType = TileType.SingleTile;
                    vectorTilesOverlay.ThrowingExceptionMode = ThrowingExceptionMode.ThrowException;
                    vectorTilesOverlay.Layers.Add(vectorTilesLayer);
                    this.mapView.Overlays.Insert(0, ProgramConstants.MAP_OVERLAY_MAPBOX_VECTOR, vectorTilesOverlay);
                }
                else if (this.ndo.Settings.SelectedMapOverlayIndex == 4)
                {
                    MapBoxStaticTilesOverlay mapBoxStaticTilesOverlay = new MapBoxStaticTilesOverlay(this.ndo.Config.mapbox_api_key, MapBoxStyleId.MapBoxStreets);
                    mapBoxStaticTilesOverlay.TileCache = new FileRasterTileCache(ProgramConstants.MAP_CACHE_FOLDER, ProgramConstants.MAP_CACHE_MAPBOX_LIGHT, GeoImageFormat.Png);
                    mapBoxStaticTilesOverlay.ThrowingExceptionMode = ThrowingExceptionMode.ThrowException;
                    this.mapView.Overlays.Insert(0, ResourceStrings.GetString(-280748384), mapBoxStaticTilesOverlay);
                }
                else if (this.ndo.Settings.SelectedMapOverlayIndex == 5)
                {
                    MapBoxStaticTilesOverlay mapBoxStaticTilesOverlay = new MapBoxStaticTilesOverlay(this.ndo.Config.mapbox_api_key, MapBoxStyleId.Satellite);
                    mapBoxStaticTilesOverlay.TileCache = new FileRasterTileCache(ProgramConstants.MAP_CACHE_FOLDER, ProgramConstants.MAP_CACHE_MAPBOX_SATELLITE, GeoImageFormat.Png);
                    mapBoxStaticTilesOverlay.ThrowingExceptionMode = ThrowingExceptionMode.ThrowException;
                    this.mapView.Overlays.Insert(0, ResourceStrings.GetString(-280748415), mapBoxStaticTilesOverlay);
                }
                else if (this.ndo.Settings.SelectedMapOverlayIndex == 2)
                {
                    // Hybrid uses the raster overlay; light and dark in the else branch use the
                    // vector overlay.
                    string cacheId = ProgramConstants.MAP_CACHE_THINKGEO_HYBRID;
                    ThinkGeoCloudRasterMapsOverlay rasterMapsOverlay = new ThinkGeoCloudRasterMapsOverlay()
                    {
                        ClientId = ThinkGeoClientId,
                        ClientSecret = ThinkGeoClientSecret,
                        MapType = ThinkGeoCloudRasterMapsMapType.Hybrid_V2_X2
                    };
                    rasterMapsOverlay.ThrowingExceptionMode = ThrowingExceptionMode.ThrowException;
                    rasterMapsOverlay.TileCache = new FileRasterTileCache(ProgramConstants.MAP_CACHE_FOLDER, cacheId, GeoImageFormat.Png);
                    this.mapView.Overlays.Insert(0, ResourceStrings.GetString(-280748311), rasterMapsOverlay);
                }
                else
                {
                    // Light is the default, so index 0 and any index not listed above show the
                    // light map.
                    string cacheId = ProgramConstants.MAP_CACHE_THINKGEO_LIGHT;
                    ThinkGeoCloudVectorMapsMapType mapType = ThinkGeoCloudVectorMapsMapType.Light;
                    if (this.ndo.Settings.SelectedMapOverlayIndex == 1)
                    {
                        cacheId = ProgramConstants.MAP_CACHE_THINKGEO_DARK;
                        mapType = ThinkGeoCloudVectorMapsMapType.Dark;
                    }
                    ThinkGeoCloudVectorMapsOverlay vectorMapsOverlay = new ThinkGeoCloudVectorMapsOverlay(ThinkGeoClientId, ThinkGeoClientSecret, mapType);
                    vectorMapsOverlay.ThrowingExceptionMode = ThrowingExceptionMode.ThrowException;
                    vectorMapsOverlay.TileCache = new FileRasterTileCache(ProgramConstants.MAP_CACHE_FOLDER, cacheId, GeoImageFormat.Png);
                    this.mapView.Overlays.Insert(0, ResourceStrings.GetString(-280748332), vectorMapsOverlay);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the base map is only logged. The map then loads
                // without a base layer and the congregation overlays still appear.
                DiagnosticLogger.WriteErrorLog(ResourceStrings.GetString(-280748493) + Environment.NewLine + ex.ToString(), null, ResourceStrings.GetString(-280748515), false);
            }
        }

        /// <summary>
        /// Rebuilds the labels layer from MasterMapLabels. Each label gets a point feature and
        /// three text styles, one per zoom band, at half, full and 1.5 times its font size.
        /// </summary>
        private void RefreshLabelsLayer(InMemoryFeatureLayer layer, bool refresh, bool deferRefresh)
        {
            if (layer == null)
            {
                LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
                layer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[LabelsLayerKey];
            }

            // An open layer is cleared through Clear(); a closed one has its feature collection
            // emptied directly.
            if (layer.IsOpen)
                layer.Clear();
            else
                layer.InternalFeatures.Clear();

            // Styles are per label, so the old label styles must go or deleted labels would keep
            // styles in the layer.
            layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Clear();
            layer.ZoomLevelSet.ZoomLevel14.CustomStyles.Clear();
            layer.ZoomLevelSet.ZoomLevel17.CustomStyles.Clear();

            foreach (TerritoryLabel label in this.ndo.CongregationTerritory.MasterMapLabels)
            {
                // The label's stored meter values are used as the point's coordinates with no
                // projection. The feature Id is the label ID, which right-click removal passes to
                // RemoveLabel.
                Feature labelFeature = new Feature(label.LatitudeMeters, label.LongitudeMeters, label.ID.ToString());
                // The column is named after the label ID, and the text styles below read that same
                // column. Each style therefore draws only its own label; other features lack that
                // column.
                labelFeature.ColumnValues.Add(label.ID.ToString(), label.Text);
                layer.InternalFeatures.Add(labelFeature);

                // Label colors are stored as strings that WPF's BrushConverter parses into a solid
                // brush.
                System.Windows.Media.SolidColorBrush textBrush = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(label.ColorString);
                // Only RGB is copied, so the text is drawn opaque even when the stored color has
                // alpha. The halo below keeps alpha.
                GeoSolidBrush labelBrush = new GeoSolidBrush(new GeoColor(textBrush.Color.R, textBrush.Color.G, textBrush.Color.B));
                System.Windows.Media.SolidColorBrush outlineBrush = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(label.OutlineColorString);
                GeoPen haloPen = new GeoPen(new GeoColor(outlineBrush.Color.A, outlineBrush.Color.R, outlineBrush.Color.G, outlineBrush.Color.B), 3);

                // A FontSize of 20 gives 10 pt here, 20 pt at levels 14–16 and 30 pt at levels
                // 17–20.
                TextStyle smallTextStyle = new TextStyle(label.ID.ToString(), new GeoFont("Segoe UI", (float)(label.FontSize * 0.5), DrawingFontStyles.Italic), labelBrush)
                {
                    HaloPen = haloPen,
                    RotationAngle = HelperMethods.AdjustAngleOver90(label.Angle),
                    YOffsetInPixel = 12
                };
                smallTextStyle.TextPlacement = TextPlacement.Center;
                smallTextStyle.DrawingLevel = DrawingLevel.LabelLevel;
                layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(smallTextStyle);

                TextStyle mediumTextStyle = new TextStyle(label.ID.ToString(), new GeoFont("Segoe UI", (float)label.FontSize, DrawingFontStyles.Italic), labelBrush)
                {
                    HaloPen = haloPen,
                    RotationAngle = HelperMethods.AdjustAngleOver90(label.Angle),
                    YOffsetInPixel = 12
                };
                mediumTextStyle.TextPlacement = TextPlacement.Center;
                mediumTextStyle.DrawingLevel = DrawingLevel.LabelLevel;
                layer.ZoomLevelSet.ZoomLevel14.CustomStyles.Add(mediumTextStyle);

                TextStyle largeTextStyle = new TextStyle(label.ID.ToString(), new GeoFont("Segoe UI", (float)(label.FontSize * 1.5), DrawingFontStyles.Italic), labelBrush)
                {
                    HaloPen = haloPen,
                    RotationAngle = HelperMethods.AdjustAngleOver90(label.Angle),
                    YOffsetInPixel = 12
                };
                largeTextStyle.TextPlacement = TextPlacement.Center;
                largeTextStyle.DrawingLevel = DrawingLevel.LabelLevel;
                layer.ZoomLevelSet.ZoomLevel17.CustomStyles.Add(largeTextStyle);
            }

            // Bands: levels 1–13 use the small style, 14–16 the medium and 17–20 the large.
            layer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level13;
            layer.ZoomLevelSet.ZoomLevel14.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level16;
            layer.ZoomLevelSet.ZoomLevel17.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;

            // defer lets a caller batch several layer rebuilds into one RefreshMap.
            if (refresh && !deferRefresh)
                this.RefreshMap();
        }

        /// <summary>
        /// Rebuilds the kingdom hall marker from the stored latitude and longitude. If the marker
        /// is hidden or coordinates are missing, the layer is left with no feature and no styles.
        /// </summary>
        private void RefreshPlacesLayer(InMemoryFeatureLayer layer, bool refresh, bool deferRefresh)
        {
            if (layer == null)
            {
                LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
                layer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[KingdomHallLayerKey];
            }

            if (layer.IsOpen)
                layer.Clear();
            else
                layer.InternalFeatures.Clear();

            layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Clear();
            layer.ZoomLevelSet.ZoomLevel15.CustomStyles.Clear();
            layer.ZoomLevelSet.ZoomLevel18.CustomStyles.Clear();

            // Both coordinates must be present; one alone draws nothing.
            if (this.tmmvm.ShowKingdomHall && this.ndo.CongregationTerritory.KingdomHallLatitude.HasValue && this.ndo.CongregationTerritory.KingdomHallLongitude.HasValue)
            {
                PointShape gpsLocation = new PointShape(this.ndo.CongregationTerritory.KingdomHallLongitude.Value, this.ndo.CongregationTerritory.KingdomHallLatitude.Value);
                PointShape gpsProjected = HelperMethods.ConvertPointToWebMercator(gpsLocation);
                // When projection returns null the styles are still set but there is no feature to
                // draw.
                if (gpsProjected != null)
                    layer.InternalFeatures.Add(new Feature(gpsProjected.X, gpsProjected.Y));

                // Bands: levels 1–14 small, 15–17 medium, 18–20 large.
                layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(this.kingdomHallSmallMarkerFilterStyle);
                layer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level14;
                layer.ZoomLevelSet.ZoomLevel15.CustomStyles.Add(this.kingdomHallMediumMarkerFilterStyle);
                layer.ZoomLevelSet.ZoomLevel15.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level17;
                layer.ZoomLevelSet.ZoomLevel18.CustomStyles.Add(this.kingdomHallLargeMarkerFilterStyle);
                layer.ZoomLevelSet.ZoomLevel18.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;
            }

            if (refresh && !deferRefresh)
                this.RefreshMap();
        }

        /// <summary>
        /// Rebuilds one dot plus last name per person with address coordinates, when
        /// ShowPublisherAddresses is on; otherwise the layer ends empty and unstyled.
        /// </summary>
        private void RefreshPublisherAddressesLayer(InMemoryFeatureLayer layer, bool refresh, bool deferRefresh)
        {
            if (layer == null)
            {
                LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
                layer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[PublisherAddressesLayerKey];
            }

            if (layer.IsOpen)
                layer.Clear();
            else
                layer.InternalFeatures.Clear();

            layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Clear();
            layer.ZoomLevelSet.ZoomLevel15.CustomStyles.Clear();
            layer.ZoomLevelSet.ZoomLevel18.CustomStyles.Clear();

            if (this.tmmvm.ShowPublisherAddresses)
            {
                // HasAddressCoordinates guards the .Value reads on the nullable latitude and
                // longitude below.
                foreach (Person person in this.ndo.PersonsListHere.Where(i => i.HasAddressCoordinates))
                {
                    PointShape gpsLocation = new PointShape(person.AddressLongitude.Value, person.AddressLatitude.Value);
                    PointShape gpsProjected = HelperMethods.ConvertPointToWebMercator(gpsLocation);
                    if (gpsProjected != null)
                    {
                        Feature addressFeature = new Feature(gpsProjected.X, gpsProjected.Y);
                        // "Text" is the column that the publisherName text styles read.
                        addressFeature.ColumnValues.Add("Text", person.LastName);
                        layer.InternalFeatures.Add(addressFeature);
                    }
                }

                // Each band gets a dot style and a name style. Both use the bands 1–14, 15–17 and
                // 18–20, so dot size and font grow together.
                layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(this.publisherAddressSmallPointFilterStyle);
                layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(this.publisherNameSmallTextStyle);
                layer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level14;
                layer.ZoomLevelSet.ZoomLevel15.CustomStyles.Add(this.publisherAddressMediumPointFilterStyle);
                layer.ZoomLevelSet.ZoomLevel15.CustomStyles.Add(this.publisherNameMediumTextStyle);
                layer.ZoomLevelSet.ZoomLevel15.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level17;
                layer.ZoomLevelSet.ZoomLevel18.CustomStyles.Add(this.publisherAddressLargePointFilterStyle);
                layer.ZoomLevelSet.ZoomLevel18.CustomStyles.Add(this.publisherNameLargeTextStyle);
                layer.ZoomLevelSet.ZoomLevel18.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;
            }

            if (refresh && !deferRefresh)
                this.RefreshMap();
        }

        /// <summary>
        /// Works in two modes. With clearExisting true it replaces the per-category layers in the
        /// live overlay. With it false it builds the same layers and draws them straight onto
        /// canvas, which is how GenerateMapForSave includes territories in the image.
        /// </summary>
        private void RefreshTerritoriesLayer(GeoCanvas canvas, bool clearExisting, bool deferRefresh)
        {
            // View model callbacks may arrive off the UI thread. The live overlay may only be
            // changed on the map's dispatcher, so the call is replayed there synchronously.
            if (clearExisting && this.mapView != null && !this.mapView.Dispatcher.CheckAccess())
            {
                this.mapView.Dispatcher.Invoke(new Action(() => this.RefreshTerritoriesLayer(canvas, clearExisting, deferRefresh)));
                return;
            }

            LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];

            // Opacity is clamped into the byte range before use as alpha: 300 becomes 255 and -5
            // becomes 0.
            int opacity = this.tmmvm.TerritoryBoundaryOpacity;
            if (opacity < 0)
                opacity = 0;
            else if (opacity > 255)
                opacity = 255;
            byte boundaryAlpha = (byte)opacity;

            // Removes every layer whose key is not one of the five fixed keys. That removes
            // exactly the category layers, including those of categories no longer selected.
            if (clearExisting)
            {
                List<string> territoryLayerKeys = LayerOverlay_ThisCongregation.Layers.GetKeys()
                    .Where(key => key != BorderLayerKey && key != KingdomHallLayerKey && key != PaperBoundaryLayerKey && key != LabelsLayerKey && key != PublisherAddressesLayerKey)
                    .ToList();
                foreach (string territoryLayerKey in territoryLayerKeys)
                    LayerOverlay_ThisCongregation.Layers.Remove(territoryLayerKey);
            }

            // The ID -1 entry is a selection control, not a real category, so it gets no layer.
            List<TerritoryCategory> selectedCategories = this.tmmvm.SelectedTerritoryCategories.Where(i => i.ID != -1).ToList();

            foreach (TerritoryCategory category in selectedCategories)
            {
                InMemoryFeatureLayer categoryLayer = new InMemoryFeatureLayer();
                System.Windows.Media.SolidColorBrush categoryBrush = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(category.ColorString);
                GeoColor outlineColor = new GeoColor(boundaryAlpha, categoryBrush.Color.R, categoryBrush.Color.G, categoryBrush.Color.B);
                // Territory outlines use the category color's RGB with the clamped alpha and a
                // transparent fill, so the base map shows through.
                categoryLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(AreaStyle.CreateSimpleAreaStyle(GeoColors.Transparent, outlineColor, (float)this.tmmvm.TerritoryBoundaryThickness));
                // The centered label reads the "Text" column set on each territory feature below.
                // Font size and line thickness come from the view model.
                TextStyle territoryTextStyle = new TextStyle("Text", new GeoFont("Segoe UI", (float)this.tmmvm.TerritoryFontSize, DrawingFontStyles.Italic), GeoBrushes.Black);
                territoryTextStyle.TextPlacement = TextPlacement.Center;
                territoryTextStyle.DrawingLevel = DrawingLevel.LabelLevel;
                categoryLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(territoryTextStyle);
                categoryLayer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;

                // Only territories of this category with a polygon are kept.
                List<Territory> territories = this.ndo.TerritoriesList.Where(t => t.CategoryID == category.ID && !string.IsNullOrWhiteSpace(t.MapPolygon)).ToList();
                foreach (Territory territory in territories)
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(territory.MapPolygon))
                        {
                            // The label text comes from GetTerritoryCodeAndName called with 0.
                            string territoryLabel = this.ndo.GetTerritoryCodeAndName(0, territory);
                            Feature territoryFeature = new Feature(territory.MapPolygon, territory.ID.ToString());
                            territoryFeature.ColumnValues["Text"] = territoryLabel;
                            // Feature ids are territory IDs; a repeated ID would clash in the
                            // keyed feature collection, so later duplicates are skipped.
                            if (!categoryLayer.InternalFeatures.Any(f => f.Id == territoryFeature.Id))
                                categoryLayer.InternalFeatures.Add(territoryFeature.Id, territoryFeature);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Each category layer is keyed by its category ID. An existing layer with that key
                // is removed first, because the key must be unique.
                if (clearExisting)
                {
                    string categoryLayerKey = category.ID.ToString();
                    if (LayerOverlay_ThisCongregation.Layers.Contains(categoryLayerKey))
                        LayerOverlay_ThisCongregation.Layers.Remove(categoryLayerKey);
                    // Inserting at index 0 keeps territories under the fixed layers. Each later
                    // category lands beneath the earlier ones, so the first selected category
                    // draws on top.
                    LayerOverlay_ThisCongregation.Layers.Insert(0, categoryLayerKey, categoryLayer);
                }
                else
                {
                    // Canvas mode: the layer must be open before Draw, and it is drawn at once
                    // rather than added to the overlay.
                    categoryLayer.Open();
                    categoryLayer.Draw(canvas, new Collection<SimpleCandidate>());
                }
            }

            if (clearExisting && !deferRefresh)
                this.RefreshMap();
        }

        /// <summary>
        /// Moves the first tracked shape into the congregation as well-known text, then empties the
        /// track layer and stops tracking. Without this step the drawn polygon would stay in the
        /// track layer.
        /// </summary>
        private void UpdateBorderPolygon_Main()
        {
            Feature trackedFeature = this.mapView.TrackOverlay.TrackShapeLayer.InternalFeatures.FirstOrDefault();
            if (trackedFeature != null)
            {
                this.ndo.CongregationTerritory.CongregationBorderPolygon = trackedFeature.GetWellKnownText();
                this.mapView.TrackOverlay.TrackShapeLayer.InternalFeatures.Clear();
                this.mapView.TrackOverlay.TrackMode = TrackMode.None;
            }
        }

        /// <summary>
        /// Replaces the border layer's feature with the stored polygon and restyles it. With
        /// refresh true it also rebuilds the paper frame, which is sized from this polygon.
        /// </summary>
        private void RefreshOverallBoundary(InMemoryFeatureLayer layer, bool refresh, bool deferRefresh)
        {
            // With no stored polygon, the layer's existing features and styles are left as they
            // were.
            if (!string.IsNullOrWhiteSpace(this.ndo.CongregationTerritory.CongregationBorderPolygon))
            {
                if (layer == null)
                {
                    LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
                    layer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[BorderLayerKey];
                }
                // The border layer always holds at most one feature, keyed by BorderFeatureId.
                layer.InternalFeatures.Clear();
                Feature borderFeature = new Feature(this.ndo.CongregationTerritory.CongregationBorderPolygon, BorderFeatureId);
                layer.InternalFeatures.Add(borderFeature.Id, borderFeature);
                this.RefreshOverallBoundaryStyle(layer, refresh, deferRefresh);
            }

            // GenerateMapForSave passes refresh false, so building an export layer never touches
            // the live paper frame.
            if (refresh)
                this.RefreshPaperBoundary(null, true, deferRefresh);
        }

        /// <summary>
        /// Gives the border a black outline with a transparent fill, at the view model's thickness,
        /// on all zoom levels 1–20.
        /// </summary>
        private void RefreshOverallBoundaryStyle(InMemoryFeatureLayer layer, bool refresh, bool deferRefresh)
        {
            if (layer == null)
            {
                LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
                layer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[BorderLayerKey];
            }

            // The style is rebuilt each time so a thickness change from OverallBoundaryChanged
            // takes effect.
            AreaStyle borderStyle = AreaStyle.CreateSimpleAreaStyle(GeoColors.Transparent, GeoColors.Black, (float)this.tmmvm.OverallBoundaryThickness);
            layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Clear();
            layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(borderStyle);
            layer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;

            if (refresh && !deferRefresh)
                this.RefreshMap();
        }

        /// <summary>
        /// Empties only the drawn border. The stored polygon string is not changed here, and the
        /// paper frame is recomputed from whatever polygon the congregation still holds.
        /// </summary>
        private void ClearOverallBoundary()
        {
            LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
            InMemoryFeatureLayer borderLayer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[BorderLayerKey];
            borderLayer.InternalFeatures.Clear();
            // This call already queues a redraw. The RefreshMap after it finds mapRefreshPending
            // set and returns, so only one refresh runs.
            this.RefreshPaperBoundary(null, true, false);
            this.RefreshMap();
        }

        /// <summary>
        /// Draws the printable area as a dark gray frame sized from the border polygon and paper
        /// size, with the paper description as text above its top-left corner.
        /// </summary>
        private void RefreshPaperBoundary(InMemoryFeatureLayer layer, bool refresh, bool deferRefresh)
        {
            if (layer == null)
            {
                LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
                // The paper layer is absent while UserControl_Loaded is still running; calls
                // arriving then return silently.
                if (LayerOverlay_ThisCongregation.Layers.Contains(PaperBoundaryLayerKey))
                    layer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[PaperBoundaryLayerKey];
                else
                    return;
            }

            // Cleared before the size check, so a missing paper size or border leaves an empty
            // layer instead of a stale frame.
            layer.InternalFeatures.Clear();
            layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Clear();
            layer.ZoomLevelSet.ZoomLevel14.CustomStyles.Clear();

            (int Width, int Height) mapSize = this.GetPaperSize();
            int width = mapSize.Width;
            int height = mapSize.Height;
            // With no paper size selected, GetPaperSize returns zero for both sides. A redraw is
            // still queued so the cleared frame disappears from the map.
            if (width == 0 || height == 0)
            {
                if (refresh && !deferRefresh)
                    this.RefreshMap();
                return;
            }

            RectangleShape paperExtent = this.GetPaperExtent(width, height);
            if (paperExtent == null)
            {
                if (refresh && !deferRefresh)
                    this.RefreshMap();
                return;
            }

            // The frame's Id is generated by the feature, not fixed, since the layer is cleared
            // each time.
            Feature paperFeature = new Feature(paperExtent);
            layer.InternalFeatures.Add(paperFeature.Id, paperFeature);
            // A point 100 map units above the frame's top-left corner anchors the description
            // text, which is placed to the right of it.
            Feature paperDescriptionFeature = new Feature(paperExtent.MinX, paperExtent.MaxY + 100);
            paperDescriptionFeature.ColumnValues.Add(PaperDescriptionColumn, this.tmmvm.PaperDescription);
            layer.InternalFeatures.Add(paperDescriptionFeature.Id, paperDescriptionFeature);

            // The same frame style is added to both bands so the outline shows at every zoom
            // level.
            AreaStyle paperStyle = AreaStyle.CreateSimpleAreaStyle(GeoColors.Transparent, GeoColors.DarkGray, 5);
            layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(paperStyle);
            layer.ZoomLevelSet.ZoomLevel14.CustomStyles.Add(paperStyle);

            TextStyle largeDescriptionStyle = new TextStyle()
            {
                TextColumnName = PaperDescriptionColumn,
                Font = new GeoFont("Segoe UI", 16, DrawingFontStyles.Italic),
                TextBrush = GeoBrushes.DarkGray
            };
            largeDescriptionStyle.TextPlacement = TextPlacement.Right;
            largeDescriptionStyle.DrawingLevel = DrawingLevel.LabelLevel;

            TextStyle smallDescriptionStyle = new TextStyle()
            {
                TextColumnName = PaperDescriptionColumn,
                Font = new GeoFont("Segoe UI", 12, DrawingFontStyles.Italic),
                TextBrush = GeoBrushes.DarkGray
            };
            smallDescriptionStyle.TextPlacement = TextPlacement.Right;
            smallDescriptionStyle.DrawingLevel = DrawingLevel.LabelLevel;

            // The description is 12 pt for levels 1–13 and 16 pt for 14–20. The frame itself looks
            // the same in both bands.
            layer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(smallDescriptionStyle);
            layer.ZoomLevelSet.ZoomLevel14.CustomStyles.Add(largeDescriptionStyle);
            layer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level13;
            layer.ZoomLevelSet.ZoomLevel14.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;

            if (refresh && !deferRefresh)
                this.RefreshMap();
        }

        /// <summary>
        /// Grows the border polygon's box to the paper's width-to-height ratio, centered on the
        /// polygon, then adds SpaceAroundBoundary percent on each side. Returns null when there is
        /// no polygon.
        /// </summary>
        private RectangleShape GetPaperExtent(int width, int height)
        {
            if (!string.IsNullOrWhiteSpace(this.ndo.CongregationTerritory.CongregationBorderPolygon))
            {
                Feature borderFeature = new Feature(this.ndo.CongregationTerritory.CongregationBorderPolygon, BorderFeatureId);
                if (borderFeature != null)
                {
                    RectangleShape borderExtent = borderFeature.GetBoundingBox();
                    double maxX = borderExtent.MaxX;
                    double minX = borderExtent.MinX;
                    double maxY = borderExtent.MaxY;
                    double minY = borderExtent.MinY;
                    double extentWidth = maxX - minX;
                    double extentHeight = maxY - minY;
                    // Example: a 1000 wide by 2000 high border on 800 by 1000 paper gives
                    // paperRatio 0.8 and extentRatio 0.5, so the width is padded. The padding is
                    // (2000 × 0.8 − 1000) / 2 = 300 per side, making the box 1600 by 2000.
                    double paperRatio = (double)width / height;
                    double extentRatio = extentWidth / extentHeight;

                    // Portrait and landscape run the same arithmetic. The orientation already
                    // shaped width and height through GetPaperSize.
                    if (this.tmmvm.SelectedTerritoryMasterMapPaperOrientation == MapPaperOrientation.Portrait)
                    {
                        if (extentRatio < paperRatio)
                        {
                            double padding = (extentHeight * paperRatio - extentWidth) / 2d;
                            maxX += padding;
                            minX -= padding;
                        }
                        else if (extentRatio > paperRatio)
                        {
                            double padding = (extentWidth / paperRatio - extentHeight) / 2d;
                            maxY += padding;
                            minY -= padding;
                        }
                    }
                    else if (extentRatio < paperRatio)
                    {
                        double padding = (extentHeight * paperRatio - extentWidth) / 2d;
                        maxX += padding;
                        minX -= padding;
                    }
                    else if (extentRatio > paperRatio)
                    {
                        double padding = (extentWidth / paperRatio - extentHeight) / 2d;
                        maxY += padding;
                        minY -= padding;
                    }

                    // Continuing the example with SpaceAroundBoundary 10: the margins are 160
                    // horizontally and 200 vertically, for a final box of 1920 by 2400, still 0.8.
                    extentWidth = maxX - minX;
                    extentHeight = maxY - minY;
                    double marginX = extentWidth * (this.tmmvm.SpaceAroundBoundary / 100d);
                    double marginY = extentHeight * (this.tmmvm.SpaceAroundBoundary / 100d);
                    // RectangleShape takes upper-left X and Y, then lower-right X and Y, hence
                    // maxY before minY.
                    return new RectangleShape(minX - marginX, maxY + marginY, maxX + marginX, minY - marginY);
                }
            }
            return null;
        }

        /// <summary>
        /// Portrait uses the paper size's width and height as they are; landscape swaps them, so
        /// 800 by 1000 portrait becomes 1000 by 800. With no paper size selected it returns (0, 0),
        /// which callers treat as "nothing to draw".
        /// </summary>
        private (int Width, int Height) GetPaperSize()
        {
            int width = 0;
            int height = 0;
            if (this.tmmvm.SelectedTerritoryMasterMapPaperSize != null)
            {
                if (this.tmmvm.SelectedTerritoryMasterMapPaperOrientation == MapPaperOrientation.Portrait)
                {
                    width = this.tmmvm.SelectedTerritoryMasterMapPaperSize.WidthPixels;
                    height = this.tmmvm.SelectedTerritoryMasterMapPaperSize.HeightPixels;
                }
                else
                {
                    width = this.tmmvm.SelectedTerritoryMasterMapPaperSize.HeightPixels;
                    height = this.tmmvm.SelectedTerritoryMasterMapPaperSize.WidthPixels;
                }
            }
            return (width, height);
        }

        /// <summary>
        /// Geocodes free text, marks the result with a single marker and zooms to it. It does not
        /// change any stored congregation data.
        /// </summary>
        private async void SearchAddress(string searchText)
        {
            // The congregation's country name is appended unless the text already contains it, to
            // narrow the geocoder's search.
            string countryName = this.ndo.UI.Countries.FirstOrDefault(i => i.Key == this.ndo.Congregation.CountryCode).Value;
            if (countryName != null && !searchText.Contains(countryName))
            {
                searchText = $"{searchText} {countryName}";
            }

            string address, error;
            address = error = string.Empty;
            PointShape gpsLoc = null;

            (address, error, gpsLoc) = await HelperMethods.GetTerritoryPointAsync(this.ndo, searchText);
            // A non-empty address is passed with the error to tvm.ShowLocateAddressDialog, and the
            // search result is not drawn.
            if (!string.IsNullOrWhiteSpace(address))
            {
                this.tvm.ShowLocateAddressDialog(address, error);
            }
            else if (gpsLoc != null)
            {
                // The marker overlay holds only the latest search result; older markers are
                // cleared first.
                SimpleMarkerOverlay searchMarkerOverlay = (SimpleMarkerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_MARKER_KEY];
                searchMarkerOverlay.Markers.Clear();
                searchMarkerOverlay.Markers.Add(new Marker(gpsLoc));
                // The returned point is already in map units and is used without projection.
                // MasterMapLocate_Click converts the same kind of point to geographic coordinates
                // before storing it.
                this.mapView.CurrentExtent = gpsLoc.GetBoundingBox();
                ZoomLevelSet zoomLevelSet = new ZoomLevelSet();
                // A fresh ZoomLevelSet supplies the standard scale for level 18. The zoom is
                // started without waiting for it to finish.
                this.mapView.ZoomToAsync(zoomLevelSet.ZoomLevel18.Scale);
                this.RefreshMap();
            }
        }

        /// <summary>
        /// Swaps in an empty edit overlay and disposes the old one. Callers must take any edited
        /// feature out of the old overlay before calling this, or the feature is lost.
        /// </summary>
        private void CancelEditingInteractiveOverlay()
        {
            EditInteractiveOverlay editOverlay = this.mapView.EditOverlay;
            this.mapView.EditOverlay = new EditInteractiveOverlay();
            editOverlay.Dispose();
        }

        /// <summary>
        /// One button cycles through the border states. With no polygon it starts drawing, and a
        /// second press cancels drawing. With a polygon it first moves the border into the edit
        /// overlay, and the next press saves the edit.
        /// </summary>
        private void DrawingMasterMapButton_Click(object sender, RoutedEventArgs e)
        {
            if (!this.tmmvm.CanEditBoundary)
                return;

            // Drawing starts only when no border exists yet; an existing border is edited instead.
            if (!this.tmmvm.IsDrawingShape && string.IsNullOrWhiteSpace(this.ndo.CongregationTerritory.CongregationBorderPolygon))
            {
                this.tmmvm.IsDrawingShape = true;
                this.tmmvm.IsEditingShape = false;
                this.mapView.TrackOverlay.TrackShapeLayer.InternalFeatures.Clear();
                this.mapView.TrackOverlay.TrackMode = TrackMode.Polygon;
            }
            else if (this.tmmvm.IsDrawingShape)
            {
                // Cancelling leaves no polygon, since TrackEnded is what saves a drawn shape.
                this.tmmvm.IsDrawingShape = false;
                this.mapView.TrackOverlay.TrackMode = TrackMode.None;
            }
            else if (!this.tmmvm.IsEditingShape && !String.IsNullOrWhiteSpace(this.ndo.CongregationTerritory.CongregationBorderPolygon))
            {
                LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
                InMemoryFeatureLayer MasterMapOverallBorderPolygon_InMemoryFeatureLayer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[BorderLayerKey];
                this.tmmvm.IsDrawingShape = false;
                this.tmmvm.IsEditingShape = true;
                this.CancelEditingInteractiveOverlay();
                Feature borderPolygonFeature = MasterMapOverallBorderPolygon_InMemoryFeatureLayer.InternalFeatures.FirstOrDefault();
                if (borderPolygonFeature != null)
                    this.mapView.EditOverlay.EditShapesLayer.InternalFeatures.Add(BorderFeatureId, borderPolygonFeature);
                // The border feature now lives in the edit overlay. The border layer is emptied so
                // the polygon is not drawn twice.
                MasterMapOverallBorderPolygon_InMemoryFeatureLayer.InternalFeatures.Clear();
                this.mapView.EditOverlay.CalculateAllControlPoints();
                this.RefreshMap();
            }
            else
            {
                LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
                InMemoryFeatureLayer MasterMapOverallBorderPolygon_InMemoryFeatureLayer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[BorderLayerKey];
                this.tmmvm.IsDrawingShape = false;
                this.tmmvm.IsEditingShape = false;
                // Read before CancelEditingInteractiveOverlay disposes the edit overlay holding
                // it.
                Feature borderPolygonFeature = this.mapView.EditOverlay.EditShapesLayer.InternalFeatures.FirstOrDefault();
                if (borderPolygonFeature != null)
                {
                    MasterMapOverallBorderPolygon_InMemoryFeatureLayer.InternalFeatures.Add(borderPolygonFeature.Id, borderPolygonFeature);
                    // The edited shape is stored as well-known text, the form SetMapWindow,
                    // GetPaperExtent and RefreshOverallBoundary parse.
                    this.ndo.CongregationTerritory.CongregationBorderPolygon = borderPolygonFeature.GetWellKnownText();
                }
                this.CancelEditingInteractiveOverlay();
                // The paper frame is sized from the border, so it is rebuilt after the border
                // changes. RefreshMap then coalesces with the redraw this call queues.
                this.RefreshPaperBoundary(null, true, false);
                this.RefreshMap();
            }
        }

        /// <summary>
        /// Accepts the finished shape only in polygon mode while drawing is active. It saves the
        /// polygon, redraws the border and rebuilds the paper frame.
        /// </summary>
        private void TrackOverlay_TrackEnded(object sender, TrackEndedTrackInteractiveOverlayEventArgs e)
        {
            if (this.mapView.TrackOverlay.TrackMode == TrackMode.Polygon && this.tmmvm.IsDrawingShape)
            {
                this.tmmvm.IsDrawingShape = false;
                this.UpdateBorderPolygon_Main();
                this.RefreshOverallBoundary(null, true, false);
            }
        }

        /// <summary>
        /// Toggles moving the kingdom hall marker. Pressing it again writes the moved point back as
        /// latitude and longitude.
        /// </summary>
        private void MasterMapMarkerButton_Click(object sender, RoutedEventArgs e)
        {
            // Blocked during border drawing or editing and in label mode, since those modes use
            // the same map overlays.
            if (!this.tmmvm.CanEditMap || this.tmmvm.IsDrawingNewOrEditingShape || this.tmmvm.IsAddingEditingLabels)
                return;

            LayerOverlay LayerOverlay_ThisCongregation = (LayerOverlay)this.mapView.Overlays[ProgramConstants.MAP_OVERLAY_KEY];
            InMemoryFeatureLayer MasterMapKingdomHallMarker_InMemoryFeatureLayer = (InMemoryFeatureLayer)LayerOverlay_ThisCongregation.Layers[KingdomHallLayerKey];
            Feature masterMapKHFeature = MasterMapKingdomHallMarker_InMemoryFeatureLayer.InternalFeatures.FirstOrDefault();
            // Editing starts only when a marker exists; with no marker the else branch runs and
            // simply resets the edit overlay.
            if (!this.tmmvm.IsEditingKingdomHallMarker && masterMapKHFeature != null)
            {
                this.tmmvm.IsEditingKingdomHallMarker = true;
                this.CancelEditingInteractiveOverlay();
                this.mapView.EditOverlay.EditShapesLayer.InternalFeatures.Add(masterMapKHFeature.Id, masterMapKHFeature);
                // Removed from the places layer while it is being moved, so the old and new
                // positions are not both drawn.
                MasterMapKingdomHallMarker_InMemoryFeatureLayer.InternalFeatures.Remove(masterMapKHFeature);
                this.mapView.EditOverlay.CalculateAllControlPoints();
                this.RefreshMap();
            }
            else
            {
                this.tmmvm.IsEditingKingdomHallMarker = false;
                // Read before CancelEditingInteractiveOverlay disposes the overlay that holds it.
                Feature kingdomHallFeature = this.mapView.EditOverlay.EditShapesLayer.InternalFeatures.FirstOrDefault();
                if (kingdomHallFeature != null)
                {
                    MasterMapKingdomHallMarker_InMemoryFeatureLayer.InternalFeatures.Add(kingdomHallFeature.Id, kingdomHallFeature);
                    // The center is in map units and is converted back to geographic coordinates;
                    // X becomes longitude and Y latitude.
                    PointShape gpsLocation = new PointShape(kingdomHallFeature.GetShape().GetCenterPoint().X, kingdomHallFeature.GetShape().GetCenterPoint().Y);
                    PointShape gpsProjected = HelperMethods.ConvertPointToGeographic(gpsLocation);
                    if (gpsProjected != null)
                    {
                        this.ndo.CongregationTerritory.KingdomHallLatitude = gpsProjected.Y;
                        this.ndo.CongregationTerritory.KingdomHallLongitude = gpsProjected.X;
                    }
                }
                this.CancelEditingInteractiveOverlay();
                this.RefreshMap();
            }
        }

        /// <summary>
        /// Ignored while IsPerformingMapFunctions is true or the box holds only whitespace. The
        /// text is trimmed before searching.
        /// </summary>
        private void Button_MasterKingdomHallFromAddress_Click(object sender, RoutedEventArgs e)
        {
            if (!this.tmmvm.IsPerformingMapFunctions && !String.IsNullOrWhiteSpace(this.searchBox.Text))
            {
                this.SearchAddress(this.searchBox.Text.Trim());
            }
        }

        private void TextBox_Address_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // WPF defines Key.Return and Key.Enter as the same value, so either test matches the
            // Enter key.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                if (!this.tmmvm.IsPerformingMapFunctions && !String.IsNullOrWhiteSpace(this.searchBox.Text))
                {
                    this.SearchAddress(this.searchBox.Text.Trim());
                }
            }
        }

        /// <summary>
        /// Geocodes the congregation's stored kingdom hall address, saves the point and zooms to
        /// it. With no address, the view model shows its message instead.
        /// </summary>
        private async void MasterMapLocate_Click(object sender, RoutedEventArgs e)
        {
            if (this.tmmvm.CanLocateKingdomHall)
            {
                // With no stored address there is nothing to geocode. ShowMessageOnUiThread is
                // called and the method returns before IsMapLoading is set.
                if (string.IsNullOrWhiteSpace(this.ndo.Congregation.KingdomHallAddress))
                {
                    this.tmmvm.ShowMessageOnUiThread();
                    return;
                }

                // The finally block always clears IsMapLoading, including when the geocoding call
                // throws.
                this.tmmvm.IsMapLoading = true;
                try
                {
                    // Comma-space pairs, line breaks and tabs become single spaces, turning a
                    // multi-line stored address into one search string.
                    var addressToSearch = this.ndo.Congregation.KingdomHallAddress.Replace(", ", " ").Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ');
                    string countryName = this.ndo.UI.Countries.FirstOrDefault(i => i.Key == this.ndo.Congregation.CountryCode).Value;
                    if (countryName != null && !addressToSearch.Contains(countryName))
                    {
                        addressToSearch = $"{addressToSearch} {countryName}";
                    }

                    string address, error;
                    address = error = string.Empty;
                    PointShape gpsLoc = null;

                    (address, error, gpsLoc) = await HelperMethods.GetTerritoryPointAsync(this.ndo, addressToSearch);
                    if (!string.IsNullOrWhiteSpace(address))
                    {
                        this.tvm.ShowLocateAddressDialog(address, error);
                    }
                    else if (gpsLoc != null)
                    {
                        // The geocoder's point is in map units and is converted to latitude and
                        // longitude for storage. RefreshPlacesLayer projects those stored values
                        // back when it draws the marker.
                        PointShape gpsProjected = HelperMethods.ConvertPointToGeographic(gpsLoc);
                        if (gpsProjected != null)
                        {
                            this.ndo.CongregationTerritory.KingdomHallLatitude = gpsProjected.Y;
                            this.ndo.CongregationTerritory.KingdomHallLongitude = gpsProjected.X;
                        }
                        // Redraws the marker at the new coordinates, provided ShowKingdomHall is
                        // on.
                        this.RefreshPlacesLayer(null, true, false);
                        this.mapView.CurrentExtent = gpsLoc.GetBoundingBox();
                        ZoomLevelSet zoomLevelSet = new ZoomLevelSet();
                        // Zooms to level 16 scale, a wider view than the level 18 used by
                        // SearchAddress.
                        this.mapView.ZoomToAsync(zoomLevelSet.ZoomLevel16.Scale);
                        this.RefreshMap();
                    }
                }
                finally
                {
                    this.tmmvm.IsMapLoading = false;
                }
            }
        }

        /// <summary>
        /// Runs GenerateMapForSave for the file chosen through SaveFileSelected, then shows a
        /// success or error dialog. An exception from the generator becomes the error text.
        /// </summary>
        private async void SaveMap(string filePath)
        {
            this.tmmvm.IsMapLoading = true;
            bool saved = false;
            string errorMessage = string.Empty;
            // IsMapLoading is cleared in finally, before any dialog opens.
            try
            {
                (saved, errorMessage) = await this.GenerateMapForSave(filePath);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            finally
            {
                this.tmmvm.IsMapLoading = false;
            }

            // saved stays false both when the generator returns a failure message and when it
            // throws.
            if (!saved)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    new MessageDialog(this.ndo.ProgramUI.TerritoryMasterMapSaveError, errorMessage)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    new MessageDialog2(this.ndo.ProgramUI.SavedSuccessfully)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }));
            }
        }

        /// <summary>
        /// Renders the map at paper size into a PNG. The base map is drawn first, then territories,
        /// border, labels, kingdom hall and publisher addresses, each later layer on top. The paper
        /// frame is not drawn. Returns false with a message when the paper size or border extent is
        /// missing.
        /// </summary>
        private async Task<(bool, string)> GenerateMapForSave(string imagePath)
        {
            (int Width, int Height) mapSize = this.GetPaperSize();
            int width = mapSize.Width;
            int height = mapSize.Height;
            if (width == 0 || height == 0)
                return (false, ResourceStrings.GetString(-280748115));

            RectangleShape paperExtent = this.GetPaperExtent(width, height);
            if (paperExtent == null)
                return (false, ResourceStrings.GetString(-280748141));

            // The image has the paper's pixel size, and the canvas maps the padded border extent
            // onto it in meters.
            GeoImage geoImage = new GeoImage(width, height);
            SkiaGeoCanvas geoCanvas = new SkiaGeoCanvas();
            // Base map tiles are drawn at the view model's MapScale. The ScaleFactor is changed
            // again before the overlay layers.
            geoCanvas.ScaleFactor = (float)this.tmmvm.MapScale;
            geoCanvas.BeginDrawing(geoImage, paperExtent, GeographyUnit.Meter);

            // The base map index is handled in the same way as AddBaseMapOverlay. The exception is
            // indexes 0 and 1, which use ThinkGeo raster maps here where the live map uses vector
            // maps.
            if (this.ndo.Settings.SelectedMapOverlayIndex == 3) // osm
            {
                OpenStreetMapAsyncLayer openStreetMapLayer = new OpenStreetMapAsyncLayer(ResourceStrings.GetString(-280748085));
                await openStreetMapLayer.OpenAsync();
                await openStreetMapLayer.DrawAsync(geoCanvas, new Collection<SimpleCandidate>());
                openStreetMapLayer = null;
            }
            else if (this.ndo.Settings.SelectedMapOverlayIndex == 6 || this.ndo.Settings.SelectedMapOverlayIndex == 7)
            {
                bool mapbox_vector = this.ndo.Settings.SelectedMapOverlayIndex == 6;
                var vectorTilesLayer = new MvtTilesAsyncLayer(mapbox_vector
                    ? $"{ProgramConstants.MAPBOX_VECTOR_STYLE_URI}{Uri.EscapeDataString(this.ndo.Config.mapbox_api_key)}"
                    : $"{ProgramConstants.TOMTOM_VECTOR_STYLE_URI}{Uri.EscapeDataString(this.ndo.Config.tomtom_api_key)}");
                vectorTilesLayer.VectorTileCache = new FileTileCache(Path.Combine(ProgramConstants.MAP_CACHE_FOLDER, mapbox_vector ? ProgramConstants.MAP_CACHE_MAPBOX_VECTOR : ProgramConstants.MAP_CACHE_TOMTOM_VECTOR));

                // CloseAsync runs in finally, so the vector tile layer is closed even when drawing
                // throws.
                try
                {
                    await vectorTilesLayer.OpenAsync();
                    await vectorTilesLayer.DrawAsync(geoCanvas, new Collection<SimpleCandidate>());
                }
                finally
                {
                    await vectorTilesLayer.CloseAsync();
                }

                vectorTilesLayer = null;
            }
            else if (this.ndo.Settings.SelectedMapOverlayIndex == 4 || this.ndo.Settings.SelectedMapOverlayIndex == 5)
            {
                bool mapbox_satellite = this.ndo.Settings.SelectedMapOverlayIndex == 5;
                var mapBoxStaticTileLayer = new MapBoxStaticTilesAsyncLayer(this.ndo.Config.mapbox_api_key, mapbox_satellite ? MapBoxStyleId.Satellite : MapBoxStyleId.MapBoxStreets)
                {
                    TileCache = new FileRasterTileCache(ProgramConstants.MAP_CACHE_FOLDER, mapbox_satellite
                        ? ProgramConstants.MAP_CACHE_MAPBOX_SATELLITE
                        : ProgramConstants.MAP_CACHE_MAPBOX_LIGHT, GeoImageFormat.Png)
                };

                try
                {
                    await mapBoxStaticTileLayer.OpenAsync();
                    await mapBoxStaticTileLayer.DrawAsync(geoCanvas, new Collection<SimpleCandidate>());
                }
                finally
                {
                    await mapBoxStaticTileLayer.CloseAsync();
                }

                mapBoxStaticTileLayer = null;
            }
            else
            {
                // Light is the default, so index 0 and any unlisted index export the light raster
                // map.
                var thinkGeoCloudRasterMapsMapType = ThinkGeoCloudRasterMapsMapType.Light_V2_X2;

                if (this.ndo.Settings.SelectedMapOverlayIndex == 1)
                    thinkGeoCloudRasterMapsMapType = ThinkGeoCloudRasterMapsMapType.Dark_V2_X2;
                else if (this.ndo.Settings.SelectedMapOverlayIndex == 2)
                    thinkGeoCloudRasterMapsMapType = ThinkGeoCloudRasterMapsMapType.Hybrid_V2_X2;

                var thinkGeoRasterMapsAsyncLayer = new ThinkGeoRasterMapsAsyncLayer(ThinkGeoClientId, ThinkGeoClientSecret, thinkGeoCloudRasterMapsMapType);

                await thinkGeoRasterMapsAsyncLayer.OpenAsync();
                await thinkGeoRasterMapsAsyncLayer.DrawAsync(geoCanvas, new Collection<SimpleCandidate>());
                thinkGeoRasterMapsAsyncLayer = null;
            }

            // Territories, border, labels and markers are drawn at GetMapScale, so their lines and
            // fonts grow with the selected paper size.
            geoCanvas.ScaleFactor = this.GetMapScale();
            // canvas mode: the category layers are drawn straight onto the export canvas, and the
            // live overlay is not modified.
            this.RefreshTerritoriesLayer(geoCanvas, false, false);

            InMemoryFeatureLayer OverallBorder_InMemoryFeatureLayer = new InMemoryFeatureLayer();
            // With refresh false, the border is built on this fresh layer without touching the
            // live paper frame or triggering a redraw.
            this.RefreshOverallBoundary(OverallBorder_InMemoryFeatureLayer, false, false);
            OverallBorder_InMemoryFeatureLayer.Open();
            OverallBorder_InMemoryFeatureLayer.Draw(geoCanvas, new Collection<SimpleCandidate>());

            InMemoryFeatureLayer Labels_InMemoryFeatureLayer = new InMemoryFeatureLayer();
            this.RefreshLabelsLayer(Labels_InMemoryFeatureLayer, false, false);
            Labels_InMemoryFeatureLayer.Open();
            Labels_InMemoryFeatureLayer.Draw(geoCanvas, new Collection<SimpleCandidate>());

            InMemoryFeatureLayer Places_InMemoryFeatureLayer = new InMemoryFeatureLayer();
            this.RefreshPlacesLayer(Places_InMemoryFeatureLayer, false, false);
            Places_InMemoryFeatureLayer.Open();
            Places_InMemoryFeatureLayer.Draw(geoCanvas, new Collection<SimpleCandidate>());

            InMemoryFeatureLayer PublisherAddresses_InMemoryFeatureLayer = new InMemoryFeatureLayer();
            this.RefreshPublisherAddressesLayer(PublisherAddresses_InMemoryFeatureLayer, false, false);
            PublisherAddresses_InMemoryFeatureLayer.Open();
            PublisherAddresses_InMemoryFeatureLayer.Draw(geoCanvas, new Collection<SimpleCandidate>());

            // Drawing must end before the image is saved, so the canvas output reaches the image.
            geoCanvas.EndDrawing();

            // Saves as PNG with quality 100, writing to the path chosen by the user.
            geoImage.Save(imagePath, GeoImageFormat.Png, 100);

            return (true, string.Empty);
        }

        /// <summary>
        /// Derives the overlay scale factor from the selected paper size. Example: if
        /// SelectedPaperSizePixels is ten times FixedKey, 10 / 2 = 5 plus 2.5 gives 7.5, and
        /// Math.Round's default round-half-to-even turns that into 8. A ratio of 9 gives 7.0 and so
        /// 7.
        /// </summary>
        private int GetMapScale()
        {
            double scale = (double)this.tmmvm.SelectedPaperSizePixels / (double)LookupViewModel.FixedKey / 2d;
            scale += 2.5;
            return (int)Math.Round(scale);
        }

        /// <summary>
        /// Coalesces redraw requests. Any number of calls before the queued refresh runs produce a
        /// single RefreshAsync.
        /// </summary>
        private void RefreshMap()
        {
            if (this.mapView == null || this.mapRefreshPending)
                return;

            // Set before queuing, so calls made while the refresh is waiting or running return
            // early.
            this.mapRefreshPending = true;
            this.mapView.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    await this.mapView.RefreshAsync(OverlayRefreshType.Redraw);
                }
                catch (Exception ex)
                {
                    DiagnosticLogger.WriteErrorLog(ex.ToString(), null, ResourceStrings.GetString(-280748870), false);
                }
                finally
                {
                    // Cleared in finally, so a failed refresh still allows later redraws.
                    this.mapRefreshPending = false;
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Disposes the map view; the control is not meant to draw again after this.
        /// </summary>
        public void ReleaseMap()
        {
            this.mapView.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each Call_ method adapts a Refresh method to the parameterless Action the view model
        /// invokes. Each looks up its layer in the live overlay and redraws immediately.
        /// </summary>
        private void Call_RefreshPaperBoundary_NonParam()
        {
            this.RefreshPaperBoundary(null, true, false);
        }

        private void Call_RefreshTerritoriesLayer_NonParam()
        {
            this.RefreshTerritoriesLayer(null, true, false);
        }

        private void Call_RefreshOverallBoundary_NonParam()
        {
            this.RefreshOverallBoundary(null, true, false);
        }

        private void Call_RefreshOverallBoundaryStyle_NonParam()
        {
            this.RefreshOverallBoundaryStyle(null, true, false);
        }

        private void Call_ClearOverallBoundary_NonParam()
        {
            this.ClearOverallBoundary();
        }

        private void Call_CreateLabelsLayer_NonParam()
        {
            this.RefreshLabelsLayer(null, true, false);
        }

        private void Call_UpdateShowKingdomHall_NonParam()
        {
            this.RefreshPlacesLayer(null, true, false);
        }

        private void Call_UpdateShowPublisherAddresses_NonParam()
        {
            this.RefreshPublisherAddressesLayer(null, true, false);
        }

        /// <summary>
        /// Adapts SaveMap to the Action&lt;string&gt; that the view model calls with the chosen
        /// file path; the save runs asynchronously.
        /// </summary>
        private void Call_SaveMap_OneParam(string filePath)
        {
            this.SaveMap(filePath);
        }
    }
}
