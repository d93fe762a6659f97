/*
 * Hosts the territories master map: a ThinkGeo map view that shows congregation data over a chosen
 * base map and can export the same content as a PNG sized to a paper format. On load it reads
 * three view models from the MainViewModel data context and registers callbacks, so changes made
 * in the view model rebuild the matching map layer. It then creates one shared LayerOverlay whose
 * named layers hold the overall boundary, page-size box, labels, Kingdom Hall marker, publisher
 * addresses and one layer per territory category. Each Create… method either rebuilds a live map
 * layer or fills a fresh layer drawn onto an export canvas, chosen by its isMapView flag.
 * Refreshes go through QueueMapRefresh, which merges bursts of requests into one background
 * refresh.
 */
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.ViewModels;
using NWS_Desktop.ViewModels.TerritoriesViewModels;
using NWS_Desktop.Views.OtherViews;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Threading;
using ThinkGeo.Core;
using ThinkGeo.UI.Wpf;

namespace NWS_Desktop.Views.TerritoriesViews
{
    /// <summary>
    /// Interaction logic for TerritoriesMasterMapView.xaml
    /// </summary>
    public partial class TerritoriesMasterMapView : UserControl
    {
        /// <summary>
        /// Shared data model set in MapView_Loaded; every handler and layer builder reads it, so
        /// none of them may run before the control has loaded.
        /// </summary>
        private NWSDataObject _nwsDataObject;
        /// <summary>
        /// Used only to show geocoding error dialogs for address searches and Kingdom Hall lookups.
        /// </summary>
        private TerritoryAssignmentViewModel _territoriesViewModel;
        /// <summary>
        /// Holds the map's UI state (drawing/editing flags, paper size and orientation, opacity,
        /// thicknesses, font size, visibility toggles) and receives the callbacks wired in
        /// MapView_Loaded.
        /// </summary>
        private TerritoryMasterMapViewModel _territoriesMasterMapViewModel;

        /// <summary>
        /// Kingdom Hall marker styles for three zoom bands; the same three instances are attached
        /// to the kingdom hall layer on every rebuild, for the live map and for the export.
        /// </summary>
        private readonly FilterStyle _kingdomHallFilterStyleLarge;
        private readonly FilterStyle _kingdomHallFilterStyleMedium;
        private readonly FilterStyle _kingdomHallFilterStyleSmall;
        /// <summary>
        /// Publisher house-marker styles for the same three zoom bands, paired with the text styles
        /// below.
        /// </summary>
        private readonly FilterStyle _publisherAddressesFilterStyleLarge;
        private readonly FilterStyle _publisherAddressesFilterStyleMedium;
        private readonly FilterStyle _publisherAddressesFilterStyleSmall;
        /// <summary>
        /// The "TextStyle" column name must match the column that CreatePublisherAddressesLayer
        /// writes each person's last name into, or no name is drawn under the house icon.
        /// </summary>
        private readonly TextStyle _publisherAddressesTextStyleLarge;
        private readonly TextStyle _publisherAddressesTextStyleMedium;
        private readonly TextStyle _publisherAddressesTextStyleSmall;

        /// <summary>
        /// True from the moment a refresh is posted until it completes; QueueMapRefresh uses it to
        /// drop duplicate requests.
        /// </summary>
        private bool _mapRefreshQueued;

        /// <summary>
        /// Builds the fixed marker and text styles once, so layer rebuilds reuse them instead of
        /// reloading images.
        /// </summary>
        public TerritoriesMasterMapView()
        {
            // Must run first because mapView and the other named XAML elements exist only after
            // InitializeComponent.
            InitializeComponent();

            // Permanently disable the ready-made PanZoomBar
            mapView.MapTools.PanZoomBar.IsEnabled = false;

            // Create Filter Styles
            GeoImage kingdomHallImage = new GeoImage(Application.GetResourceStream(new Uri("Resources/MapGraphics/KingdomHall2.png", UriKind.Relative)).Stream);
            // All three Kingdom Hall styles share one GeoImage and differ only by ImageScale, 1.5
            // for the closest zoom band down to 0.5 for the farthest.
            _kingdomHallFilterStyleLarge = new FilterStyle()
            {
                Styles = { new PointStyle(kingdomHallImage) { ImageScale = 1.5 } }
            };
            _kingdomHallFilterStyleMedium = new FilterStyle()
            {
                Styles = { new PointStyle(kingdomHallImage) { ImageScale = 0.7 } }
            };
            _kingdomHallFilterStyleSmall = new FilterStyle()
            {
                Styles = { new PointStyle(kingdomHallImage) { ImageScale = 0.5 } }
            };
            // The house icon is loaded from the application's resources; GetResourceStream returns
            // a stream for a packed resource, so the file must be built into the application.
            GeoImage publisherAddressImage = new GeoImage(Application.GetResourceStream(new Uri("Resources/MapGraphics/House.png", UriKind.Relative)).Stream);
            // Publisher house icons scale 1.4, 0.6 and 0.4 from close to far zoom, slightly
            // smaller than the Kingdom Hall icon in each band.
            _publisherAddressesFilterStyleLarge = new FilterStyle()
            {
                Styles = { new PointStyle(publisherAddressImage) { ImageScale = 1.4 } }
            };
            _publisherAddressesFilterStyleMedium = new FilterStyle()
            {
                Styles = { new PointStyle(publisherAddressImage) { ImageScale = 0.6 } }
            };
            _publisherAddressesFilterStyleSmall = new FilterStyle()
            {
                Styles = { new PointStyle(publisherAddressImage) { ImageScale = 0.4 } }
            };
            // The Y offset grows with the font size (36, 18, 10 pixels for 18, 12, 8 point) so the
            // last name stays clear of the icon at each zoom band.
            _publisherAddressesTextStyleLarge = new TextStyle("TextStyle", new GeoFont("Calibri", 18), GeoBrushes.Black)
            {
                YOffsetInPixel = 36,
                TextPlacement = TextPlacement.Center,
                DrawingLevel = DrawingLevel.LabelsLevel,
            };
            _publisherAddressesTextStyleMedium = new TextStyle("TextStyle", new GeoFont("Calibri", 12), GeoBrushes.Black)
            {
                YOffsetInPixel = 18,
                TextPlacement = TextPlacement.Center,
                DrawingLevel = DrawingLevel.LabelsLevel,
            };
            _publisherAddressesTextStyleSmall = new TextStyle("TextStyle", new GeoFont("Calibri", 8), GeoBrushes.Black)
            {
                YOffsetInPixel = 10,
                TextPlacement = TextPlacement.Center,
                DrawingLevel = DrawingLevel.LabelsLevel,
            };
        }

        #region Events

        /// <summary>
        /// Runs once the control is in the visual tree, when DataContext is available. The order
        /// matters: data objects and callbacks first, then base map, then the layer overlay, then
        /// the layers, then the extent, then a single refresh.
        /// </summary>
        private void MapView_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must be a MainViewModel; any other type throws an InvalidCastException
            // here and the map never builds.
            _nwsDataObject = ((MainViewModel)DataContext).NWSDataObject;
            _territoriesViewModel = ((MainViewModel)DataContext).TerritoriesViewModel;
            _territoriesMasterMapViewModel = ((MainViewModel)DataContext).TerritoriesMasterMapViewModel;

            // Add Action for creating page size box
            _territoriesMasterMapViewModel.MapLayoutChanged = () =>
            {
                // Passing null makes each Create… method look its layer up by name in
                // "layerOverlay"; true/false means live map, not initial load, so the method
                // queues a refresh itself.
                CreatePageSizeBox(null, true, false);
            };

            // Add Action for adding/updating territory category layers
            _territoriesMasterMapViewModel.TerritoryBoundaryChanged = () =>
            {
                CreateTerritoryCategoryLayers(null, true, false);
            };

            // Add Action for importing shape file Overall Boundary (non-GIS) and setting the Completed Action
            _territoriesMasterMapViewModel.BoundaryImported = () =>
            {
                CreateOverallBoundaryLayer(null, true, false);
            };

            // Add Action for updating Overall Boundary Thickness
            _territoriesMasterMapViewModel.OverallBoundaryChanged = () =>
            {
                SetOverallBoundaryThickness(null, true, false);
            };

            // Add Action for deleting Congregation Boundary
            _territoriesMasterMapViewModel.BoundaryDeleted = () =>
            {
                DeleteCongregationBoundary();
            };

            // Add Action for updating Labels
            _territoriesMasterMapViewModel.CreateLabelsLayer = () =>
            {
                CreateLabelsLayer(null, true, false);
            };

            // Add Action for adding or deleting Kingdom Hall Latitude and Longitude. Refreshes the Kingdom Hall Marker.
            _territoriesMasterMapViewModel.UpdateShowKingdomHall = () =>
            {
                CreateKingdomHallLayer(null, true, false);
            };

            // Add Action for showing or hiding the Publisher Addresses. Refreshes the Publisher Address Markers.
            _territoriesMasterMapViewModel.UpdateShowPublisherAddresses = () =>
            {
                CreatePublisherAddressesLayer(null, true, false);
            };

            // Add Action for saving Master Map
            _territoriesMasterMapViewModel.SaveFileSelected = (fileName) =>
            {
                // Fire-and-forget: ProcessSaveMasterMapAsync is async void and reports its own
                // success or failure through dialogs.
                ProcessSaveMasterMapAsync(fileName);
            };

            // Double clicks no longer zoom the map; a double click instead ends polygon tracking,
            // handled through TrackEnded below.
            mapView.ExtentOverlay.DoubleLeftClickMode = MapDoubleClickMode.Disabled;

            // Handle end tracking on double click
            mapView.TrackOverlay.TrackEnded += TrackOverlay_DoubleClick;

            // Handle map clicks
            mapView.MapClick += MapView_MapClick;

            // Add map overlay
            SetMapOverlay();

            // Set maximum zoom level
            mapView.MaximumScale = 500000;

            // Add layer overlay
            LayerOverlay layerOverlay = new LayerOverlay();
            // The key "layerOverlay" is used to find this overlay from every other method;
            // renaming it breaks all those lookups.
            mapView.Overlays.Add("layerOverlay", layerOverlay);

            // Add Search Locations overlay for the Find Address search fuction
            MarkerOverlay searchLocationOverlay = new SimpleMarkerOverlay();
            // Stored as MarkerOverlay but created as SimpleMarkerOverlay, which is the type
            // FindAddress casts to.
            mapView.Overlays.Add("Search Locations Overlay", searchLocationOverlay);

            // If Congregation.TerritoryTerritoryCategories are not null, add them.
            CreateTerritoryCategoryLayers(null, true, true);

            // If Congregation.CongregationBoundaryBorder is not null, add it
            InMemoryFeatureLayer overallBoundaryLayer = new InMemoryFeatureLayer();
            // pageSizeLayer is not in the overlay yet, so the CreatePageSizeBox call inside this
            // method finds no layer and returns; the box is built explicitly a few lines below.
            CreateOverallBoundaryLayer(overallBoundaryLayer, true, true);
            layerOverlay.Layers.Add("overallBoundaryLayer", overallBoundaryLayer);

            // Add the page size layer
            InMemoryFeatureLayer pageSizeLayer = new InMemoryFeatureLayer();
            // A large drawing margin makes the layer also draw features that lie beyond the
            // visible tiles, so the box edges and title are not cut off at tile borders.
            pageSizeLayer.DrawingMarginInPixel = 1000;
            layerOverlay.Layers.Add("pageSizeLayer", pageSizeLayer);
            // Added to the overlay before this call, unlike the other layers, though it is passed
            // directly so the lookup is not needed.
            CreatePageSizeBox(pageSizeLayer, true, true);

            // Create labels, set the styles, and add the labels.
            InMemoryFeatureLayer labelsLayer = new InMemoryFeatureLayer();
            // Labels are drawn rotated and offset, so the wide margin keeps text near a tile edge
            // from being clipped.
            labelsLayer.DrawingMarginInPixel = 1000;
            CreateLabelsLayer(labelsLayer, true, true);
            layerOverlay.Layers.Add("labelsLayer", labelsLayer);

            // If kingdomHallLayer is not null, add it.
            InMemoryFeatureLayer congregationMarker = new InMemoryFeatureLayer();
            // Markers are small points, so a smaller margin than the label and page layers is
            // enough.
            congregationMarker.DrawingMarginInPixel = 500;
            CreateKingdomHallLayer(congregationMarker, true, true);
            layerOverlay.Layers.Add("kingdomHallLayer", congregationMarker);

            // If publisherAddressesLayer is not null, add it.
            InMemoryFeatureLayer publisherAddressesLayer = new InMemoryFeatureLayer();
            publisherAddressesLayer.DrawingMarginInPixel = 500;
            CreatePublisherAddressesLayer(publisherAddressesLayer, true, true);
            layerOverlay.Layers.Add("publisherAddressesLayer", publisherAddressesLayer);

            // Set the initial map extent to be whichever layer is there, in this order based on the zORder of all layers.
            SetInitialMapExtent();

            // The Create… calls above pass isInitialLoad = true so they skip their own refreshes;
            // this one refresh draws everything.
            QueueMapRefresh();
        }

        /// <summary>
        /// Picks the starting view in a fixed order of preference, each step guarded by the done
        /// flag so later steps run only when earlier ones failed or did not apply.
        /// </summary>
        private void SetInitialMapExtent()
        {
            // Set by whichever step first assigns CurrentExtent; the final default runs only when
            // it is still false.
            bool done = false;

            // 1st Try Overall Boundary Layer
            if (!string.IsNullOrWhiteSpace(_nwsDataObject.CongregationTerritory.CongregationBorderPolygon) &&
                !done)
            {
                // The first try only runs when a border polygon exists; it frames the first
                // feature of the page-size layer, which already includes the paper-ratio padding
                // and user margin.
                try
                {
                    // Get overall boundary layer from its overlay layer
                    LayerOverlay layerOverlay = (LayerOverlay)mapView.Overlays["layerOverlay"];
                    if (layerOverlay.Layers.Contains("pageSizeLayer"))
                    {
                        InMemoryFeatureLayer overallBoundaryLayer = (InMemoryFeatureLayer)layerOverlay.Layers["pageSizeLayer"];
                        // If the page-size layer has no feature, this is null and the next line
                        // throws; the catch logs it and the second try takes over.
                        Feature overallBoundaryFeature = overallBoundaryLayer.InternalFeatures.FirstOrDefault();

                        // Set map extent to overall boundary layer
                        mapView.CurrentExtent = overallBoundaryFeature.GetBoundingBox();
                        done = true;
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                }
            }



            // 2nd Try Overall Boundary
            if (!done &&
                !string.IsNullOrWhiteSpace(_nwsDataObject.CongregationTerritory.CongregationBorderPolygon))
            {
                try
                {
                    // Parses the stored border text into a feature; an unparseable value throws,
                    // is logged, and the Kingdom Hall step runs next.
                    Feature feature = new Feature(_nwsDataObject.CongregationTerritory.CongregationBorderPolygon, "overallBoundary");

                    // Set map extent to overall boundary layer
                    mapView.CurrentExtent = feature.GetBoundingBox();
                    done = true;
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                }
            }

            // 3rd Try Kingdom hall
            if (!done)
            {
                // Both coordinates are nullable and stored in decimal degrees; they are projected
                // to meters because the map works in GeographyUnit.Meter.
                if (_nwsDataObject.CongregationTerritory.KingdomHallLatitude != null &&
                _nwsDataObject.CongregationTerritory.KingdomHallLongitude != null)
                {
                    try
                    {
                        // Convert the Kingdom Hall coordinates to meters
                        PointShape pointShape = HelperMethods.ReprojectPointShapeDecimalDegreesToMeters(new PointShape((double)_nwsDataObject.CongregationTerritory.KingdomHallLongitude, (double)_nwsDataObject.CongregationTerritory.KingdomHallLatitude));
                        if (pointShape != null)
                        {
                            // Set map extent to the Kingdom Hall
                            mapView.CurrentExtent = pointShape.GetBoundingBox();
                            done = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogWriter.WriteErrorLog(ex.ToString());
                    }
                }
            }

            // 4th Default extent
            if (!done)
            {
                // Fixed fallback rectangle in map meters, given as upper-left and lower-right
                // corners, used when no boundary or Kingdom Hall location is available.
                mapView.CurrentExtent = new RectangleShape(-8234930.85851736, 4981148.11576236, -8232930.85851736, 4979148.11576236);
            }
        }

        /// <summary>
        /// Clicks are ignored entirely while a boundary is being drawn or edited, so label editing
        /// cannot interfere with the track or edit overlays.
        /// </summary>
        private void MapView_MapClick(object sender, MapClickMapViewEventArgs e)
        {
            if (!_territoriesMasterMapViewModel.IsDrawingShape &&
                !_territoriesMasterMapViewModel.IsEditingShape)
            {
                if (e.MouseButton == MapMouseButton.Left)
                {
                    LeftClick(e);
                }
                else if (e.MouseButton == MapMouseButton.Right)
                {
                    RightClick(e);
                }
            }
        }

        /// <summary>
        /// In label mode a left click removes the nearest label: the query returns at most one
        /// feature within 500 meters of the click, and its Id is the label's ID string set in
        /// CreateLabelsLayer.
        /// </summary>
        private void LeftClick(MapClickMapViewEventArgs e)
        {
            if (_territoriesMasterMapViewModel.IsAddingEditingLabels)
            {
                Collection<Feature> features = ((InMemoryFeatureLayer)((LayerOverlay)mapView.Overlays["layerOverlay"]).Layers["labelsLayer"]).QueryTools.GetFeaturesNearestTo(e.WorldLocation, GeographyUnit.Meter, 1, new Collection<string>(), 500, DistanceUnit.Meter);
                if (features.Count > 0)
                {
                    Feature selectedFeature = features.FirstOrDefault();
                    if (selectedFeature != null)
                    {
                        // Only the view model is told; the map changes when the view model
                        // rebuilds labels through the CreateLabelsLayer callback.
                        _territoriesMasterMapViewModel.RemoveLabel(selectedFeature.Id);
                    }
                }
            }
        }

        /// <summary>
        /// In label mode a right click adds a new label at the clicked map coordinates, which are
        /// in meters.
        /// </summary>
        private void RightClick(MapClickMapViewEventArgs e)
        {
            if (_territoriesMasterMapViewModel.IsAddingEditingLabels)
            {
                _territoriesMasterMapViewModel.AddLabel(e.WorldX, e.WorldY);
            }
        }

        /// <summary>
        /// Chooses the base map from SelectedMapOverlayIndex: 3 gives OpenStreetMap, 1 gives the
        /// ThinkGeo dark style, and any other value gives the ThinkGeo light style.
        /// </summary>
        private void SetMapOverlay()
        {
            if (_nwsDataObject.Settings.SelectedMapOverlayIndex == 3)
            {
                // OpenStreetMap base map with its own tile cache
                OpenStreetMapOverlay osmMapsOverlay = new OpenStreetMapOverlay();
                // Drawing errors are painted into the tile instead of being thrown, so a failed
                // tile download does not stop the rest of the map from drawing.
                osmMapsOverlay.DrawingExceptionMode = DrawingExceptionMode.DrawException;
                // Tiles are cached on disk; each base map uses its own cache id so tiles of
                // different styles are never mixed.
                osmMapsOverlay.TileCache = new FileRasterTileCache(ProgramConstants.MAP_CACHE_FOLDER, ProgramConstants.MAP_CACHE_OSM, GeoImageFormat.Png);
                // Inserted at index 0 so the base map sits beneath the layer and marker overlays
                // added later in MapView_Loaded.
                mapView.Overlays.Insert(0, "osmMapsOverlay", osmMapsOverlay);
            }
            else
            {
                // ThinkGeo Cloud base map, light unless dark is selected
                string cacheId = ProgramConstants.MAP_CACHE_THINKGEO_LIGHT;
                ThinkGeoCloudVectorMapsMapType mapType = ThinkGeoCloudVectorMapsMapType.Light;
                // Only index 1 switches to the dark style and its separate cache.
                if (_nwsDataObject.Settings.SelectedMapOverlayIndex == 1)
                {
                    cacheId = ProgramConstants.MAP_CACHE_THINKGEO_DARK;
                    mapType = ThinkGeoCloudVectorMapsMapType.Dark;
                }

                ThinkGeoCloudVectorMapsOverlay thinkGeoCloudVectorMapsOverlay = new ThinkGeoCloudVectorMapsOverlay("YOUR_THINKGEO_CLIENT_ID", "YOUR_THINKGEO_CLIENT_SECRET", mapType);
                thinkGeoCloudVectorMapsOverlay.DrawingExceptionMode = DrawingExceptionMode.DrawException;
                thinkGeoCloudVectorMapsOverlay.TileCache = new FileRasterTileCache(ProgramConstants.MAP_CACHE_FOLDER, cacheId, GeoImageFormat.Png);
                // Keyed differently from the OpenStreetMap overlay; nothing else in this class
                // looks either key up.
                mapView.Overlays.Insert(0, "thinkGeoCloudVectorMapsOverlay", thinkGeoCloudVectorMapsOverlay);
            }
        }

        /// <summary>
        /// async void, called from the search button and Enter key; it geocodes the typed text,
        /// drops one marker at the result and zooms to it.
        /// </summary>
        private async void FindAddress(string address)
        {
            // Append Country if not already done, since address may be anywhere on a congregation
            string appendCountry = _nwsDataObject.UI.Countries.FirstOrDefault(x => x.Key == (_nwsDataObject.Congregation.CountryCode)).Value;
            if (appendCountry != null && !address.Contains(appendCountry))
            {
                address = address + " " + appendCountry;
            }

            string errorTitle = "";
            string errorMessage = "";
            PointShape result = null;
            (errorTitle, errorMessage, result) = await HelperMethods.PerformForwardGeocodingQueryAsync(_nwsDataObject, address);

            if (!string.IsNullOrWhiteSpace(errorTitle))
            {
                _territoriesViewModel.ShowLocateAddressDialog(errorTitle, errorMessage);
            }
            else
            {
                if (result != null)
                {
                    // Clearing first keeps only the latest search result on the map.
                    SimpleMarkerOverlay searchLocationOverlay = ((SimpleMarkerOverlay)mapView.Overlays["Search Locations Overlay"]);
                    searchLocationOverlay.Markers.Clear();
                    searchLocationOverlay.Markers.Add(new Marker(result));
                    // The extent is set to the point first, then the zoom moves to the level-18
                    // scale of a default ZoomLevelSet; the zoom task is not awaited.
                    mapView.CurrentExtent = result.GetBoundingBox();
                    ZoomLevelSet zoomLevelSet = new ZoomLevelSet();
                    _ = mapView.ZoomToScaleAsync(zoomLevelSet.ZoomLevel18.Scale);
                    QueueMapRefresh();
                }
            }
        }
        #endregion

        #region Toolbar Buttons
        /// <summary>
        /// The Shape button cycles through four states using the two view-model flags and whether a
        /// border polygon is stored: start drawing, cancel drawing, start editing, finish editing.
        /// </summary>
        private void NewEditShape_Click(object sender, RoutedEventArgs e)
        {
            // If IsDrawingShape is false, then add the drawing functionality (do not execute further)
            if (!_territoriesMasterMapViewModel.IsDrawingShape &&
                string.IsNullOrWhiteSpace(_nwsDataObject.CongregationTerritory.CongregationBorderPolygon))
            {

                // Drawing a new boundary is only offered when none is stored; once a polygon
                // exists the same button edits it instead.
                _territoriesMasterMapViewModel.IsDrawingShape = true;
                _territoriesMasterMapViewModel.IsEditingShape = false;

                // Clear the Previous feature on the track shape layer
                mapView.TrackOverlay.TrackShapeLayer.InternalFeatures.Clear();

                mapView.TrackOverlay.TrackMode = TrackMode.Polygon;
            }
            // If IsDrawingShape is true, then remove the drawing functionality (do not execute further)
            else if (_territoriesMasterMapViewModel.IsDrawingShape)
            {
                // Cancels drawing without saving anything; whatever was tracked stays in the track
                // layer until the next draw clears it.
                _territoriesMasterMapViewModel.IsDrawingShape = false;
                mapView.TrackOverlay.TrackMode = TrackMode.None;
            }
            // If IsEditingShape is false, then add the editing functionality (do not execute further)
            else if (!_territoriesMasterMapViewModel.IsEditingShape &&
                     !string.IsNullOrWhiteSpace(_nwsDataObject.CongregationTerritory.CongregationBorderPolygon))
            {
                // Get overall boundary layer
                InMemoryFeatureLayer overallBoundaryLayer = (InMemoryFeatureLayer)((LayerOverlay)mapView.Overlays["layerOverlay"]).Layers["overallBoundaryLayer"];

                _territoriesMasterMapViewModel.IsDrawingShape = false;
                _territoriesMasterMapViewModel.IsEditingShape = true;

                // Add the congregation overall boundary layer to the edit layer overlay
                // This happends only if the Edit already fuction is run once.
                if (!mapView.EditOverlay.EditShapesLayer.InternalFeatures.Any(x => x.Id == "overallBoundary"))
                {

                    Feature selectedFeature = overallBoundaryLayer.InternalFeatures.FirstOrDefault();
                    if (selectedFeature != null)
                    {
                        mapView.EditOverlay.EditShapesLayer.InternalFeatures.Add("overallBoundary", selectedFeature);
                    }
                }

                // Get the overall layer and clear it for now since is seems one cannot remove features from an overlay edit layer.
                overallBoundaryLayer.InternalFeatures.Clear();

                // Need to calculate both controls before refreshing to make sure the Min/Max Control Point does not flash on the map.
                mapView.EditOverlay.CalculateAllControlPoints();
                QueueMapRefresh();
            }

            // If IsEditingShape is true, then remove the Editing functionality (do not execute further)
            else
            {
                // Get overall boundary layer
                InMemoryFeatureLayer overallBoundaryLayer = (InMemoryFeatureLayer)((LayerOverlay)mapView.Overlays["layerOverlay"]).Layers["overallBoundaryLayer"];

                _territoriesMasterMapViewModel.IsDrawingShape = false;
                _territoriesMasterMapViewModel.IsEditingShape = false;

                // Save the congregation overall boundary layer to the layer overlay
                Feature selectedFeature = mapView.EditOverlay.EditShapesLayer.InternalFeatures.FirstOrDefault();
                if (selectedFeature != null)
                {
                    overallBoundaryLayer.InternalFeatures.Add(selectedFeature.Id, selectedFeature);
                    _nwsDataObject.CongregationTerritory.CongregationBorderPolygon = selectedFeature.GetWellKnownText();
                }

                // Remove the overallBoundary feature from the editlayer after saving it above
                mapView.EditOverlay.EditShapesLayer.InternalFeatures.Clear();

                QueueMapRefresh();
            }
        }

        /// <summary>
        /// Fires when tracking ends; only a finished polygon while in drawing mode is saved, so
        /// other track modes do nothing here.
        /// </summary>
        private void TrackOverlay_DoubleClick(object sender, TrackEndedTrackInteractiveOverlayEventArgs e)
        {
            if (mapView.TrackOverlay.TrackMode == TrackMode.Polygon)
            {
                if (_territoriesMasterMapViewModel.IsDrawingShape)
                {
                    // During Edit mode is false, for the purposes of immediately displaying opaque after drawing
                    _territoriesMasterMapViewModel.IsDrawingShape = false;

                    // Save the feature
                    SaveCongregationBoundaryFeatureToCongregation();

                    // Rebuilds the boundary layer from the new stored polygon, which also rebuilds
                    // the page-size box around it.
                    CreateOverallBoundaryLayer(null, true, false);
                }
            }
        }

        /// <summary>
        /// Toggles moving the Kingdom Hall marker with the map's edit overlay, moving the feature
        /// between the kingdom hall layer and the edit layer.
        /// </summary>
        private void EditKingdomHallMarkerLocation_Click(object sender, RoutedEventArgs e)
        {
            // Get kingdom hall layer
            InMemoryFeatureLayer kingdomHallLayer = (InMemoryFeatureLayer)((LayerOverlay)mapView.Overlays["layerOverlay"]).Layers["kingdomHallLayer"];

            // Null when no marker is shown, for example when ShowKingdomHall is off or no
            // coordinates are stored.
            Feature kingdomHallFeature = kingdomHallLayer.InternalFeatures.FirstOrDefault();

            // Editing starts only when not already editing and a marker exists; every other case
            // falls into the save branch.
            if (!_territoriesMasterMapViewModel.IsEditingKingdomHallMarker &&
                kingdomHallFeature != null)
            {
                _territoriesMasterMapViewModel.IsEditingKingdomHallMarker = true;

                // Add the kingdom hall marker to the edit layer overlay
                // This happends only if the Edit already fuction is run once.
                if (!mapView.EditOverlay.EditShapesLayer.InternalFeatures.Any(x => x.Id == kingdomHallFeature.Id))
                {
                    mapView.EditOverlay.EditShapesLayer.InternalFeatures.Add(kingdomHallFeature.Id, kingdomHallFeature);
                }

                // Remove the marker from the kingdom hall layer while it is being edited.
                kingdomHallLayer.InternalFeatures.Remove(kingdomHallFeature);

                // Need to calculate both controls before refreshing to make sure the Min/Max Control Point does not flash on the map.
                mapView.EditOverlay.CalculateAllControlPoints();
                QueueMapRefresh();
            }
            else
            {
                _territoriesMasterMapViewModel.IsEditingKingdomHallMarker = false;

                // Save the kingdom hall marker feature
                kingdomHallFeature = mapView.EditOverlay.EditShapesLayer.InternalFeatures.FirstOrDefault();
                if (kingdomHallFeature != null)
                {
                    // Add the featrure to the kingdom hall layer
                    kingdomHallLayer.InternalFeatures.Add(kingdomHallFeature.Id, kingdomHallFeature);

                    // Convert the meter coordinates to decimal degrees
                    PointShape pointShape = HelperMethods.ReprojectPointShapeMetersToDecimalDegrees(new PointShape(kingdomHallFeature.GetShape().GetCenterPoint().X, kingdomHallFeature.GetShape().GetCenterPoint().Y));
                    if (pointShape != null)
                    {
                        // Set the congregaton coordinates (DD)
                        _nwsDataObject.CongregationTerritory.KingdomHallLatitude = (double)pointShape.Y;
                        _nwsDataObject.CongregationTerritory.KingdomHallLongitude = (double)pointShape.X;
                    }

                    // Remove the kingdom hall feature from the editlayer after saving it above
                    mapView.EditOverlay.EditShapesLayer.InternalFeatures.Clear();

                    // Need to refresh whole thing not just overlay to get the congregation marker to re-appear
                    QueueMapRefresh();
                }
            }
        }

        /// <summary>
        /// Geocodes the congregation's Kingdom Hall address, stores the result as decimal degrees,
        /// redraws the marker and zooms to it, with IsMapLoading set during the lookup.
        /// </summary>
        private async void LocateKingdomHall_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_nwsDataObject.Congregation.KingdomHallAddress))
            {
                // With no address stored, the view model shows its message and no geocoding is
                // attempted.
                _territoriesMasterMapViewModel.ShowMessageOnUiThread();
            }
            else
            {
                _territoriesMasterMapViewModel.IsMapLoading = true;

                // Line breaks and tabs in a multi-line address become spaces so the query is a
                // single line; for example "1 Main St\r\nTown" becomes "1 Main St Town".
                string address = _nwsDataObject.Congregation.KingdomHallAddress.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ").Replace("\t", " ");

                // Append Country if not already done, since address may be anywhere on a congregation
                string appendCountry = _nwsDataObject.UI.Countries.FirstOrDefault(x => x.Key == (_nwsDataObject.Congregation.CountryCode)).Value;
                if (appendCountry != null && !address.Contains(appendCountry))
                {
                    address = address + " " + appendCountry;
                }

                string errorTitle = "";
                string errorMessage = "";
                PointShape result = null;
                (errorTitle, errorMessage, result) = await HelperMethods.PerformForwardGeocodingQueryAsync(_nwsDataObject, address);

                if (!string.IsNullOrWhiteSpace(errorTitle))
                {
                    _territoriesViewModel.ShowLocateAddressDialog(errorTitle, errorMessage);
                }
                else
                {
                    if (result != null)
                    {
                        // Convert the meter coordinates to decimal degrees
                        PointShape pointShape = HelperMethods.ReprojectPointShapeMetersToDecimalDegrees(result);
                        if (pointShape != null)
                        {
                            // Set the congregaton coordinates (DD)
                            _nwsDataObject.CongregationTerritory.KingdomHallLatitude = (double)pointShape.Y;
                            _nwsDataObject.CongregationTerritory.KingdomHallLongitude = (double)pointShape.X;
                        }

                        // Rebuilds the marker from the newly stored coordinates before zooming, so
                        // the marker is present at the new extent.
                        CreateKingdomHallLayer(null, true, false);
                        mapView.CurrentExtent = result.GetBoundingBox();
                        ZoomLevelSet zoomLevelSet = new ZoomLevelSet();
                        // Zooms to the level-16 scale, less close than the level 18 used by
                        // FindAddress.
                        _ = mapView.ZoomToScaleAsync(zoomLevelSet.ZoomLevel16.Scale);
                        QueueMapRefresh();
                    }
                }
                _territoriesMasterMapViewModel.IsMapLoading = false;
            }
        }

        /// <summary>
        /// Searches only when no other map function is running and the box holds non-blank text;
        /// the text is trimmed before geocoding.
        /// </summary>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            if (!_territoriesMasterMapViewModel.IsPerformingMapFunctions &&
                !string.IsNullOrWhiteSpace(txtSearchString.Text))
            {
                // Run Query
                FindAddress(txtSearchString.Text.Trim());
            }
        }

        /// <summary>
        /// Enter key handler to start the search
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchEnterKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // Same guard as Search_Click, so Enter and the button behave alike.
                if (!_territoriesMasterMapViewModel.IsPerformingMapFunctions &&
                    !string.IsNullOrWhiteSpace(txtSearchString.Text))
                {
                    // Run Query
                    FindAddress(txtSearchString.Text.Trim());
                }
            }
        }

        /// <summary>
        /// Runs the export, turns any exception into an error message, and reports the result in a
        /// modal dialog owned by the main window.
        /// </summary>
        private async void ProcessSaveMasterMapAsync(string fileName)
        {
            // Set before and cleared after the awaited save; the catch below ensures the flag is
            // cleared even when the save throws.
            _territoriesMasterMapViewModel.IsMapLoading = true;
            string error = "";
            bool result = false;
            try
            {
                (result, error) = await ProcessSaveMasterMap(fileName);
            }
            catch (Exception ex)
            {
                // An exception leaves result false, so the error dialog shows the exception
                // message.
                error = ex.Message;
            }
            _territoriesMasterMapViewModel.IsMapLoading = false;

            if (!result)
            {
                // Dispatcher.Invoke makes the dialog open on the UI thread whichever thread the
                // continuation resumed on.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomErrorSmallView viewErrorSave = new CustomErrorSmallView(_nwsDataObject.ProgramUI.TerritoryMasterMapSaveError, error)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    viewErrorSave.ShowDialog();
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageInformationSmallView viewInformationSaved = new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.SavedSuccessfully)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    viewInformationSaved.ShowDialog();
                });
            }
        }

        /// <summary>
        /// Renders the master map to a PNG: it sizes the image from the paper settings, frames it
        /// with the same box the page-size layer shows, draws the base map, then the data layers in
        /// a fixed order, and saves. Returns (false, message) when paper size or boundary is
        /// missing.
        /// </summary>
        private async Task<(bool, string)> ProcessSaveMasterMap(string fileName)
        {
            (int paperSizeWidthPixels, int paperSizeHeightPixels) = GetPaperSizeDimentions();

            if (paperSizeWidthPixels == 0 || paperSizeHeightPixels == 0)
            {
                // Zero means no paper size is selected, which GetPaperSizeDimentions reports as
                // (0, 0).
                return (false, "PaperSizeDimentions are 0. Cannot Save.");
            }

            // Without a stored border polygon this is null; the export is always framed on the
            // congregation boundary.
            RectangleShape overallBorderSaveBoundingBox = GetOverallBorderSaveBoundingBox(paperSizeWidthPixels, paperSizeHeightPixels);

            if (overallBorderSaveBoundingBox == null)
            {
                return (false, "Overall Border Bounding Box is null. Cannot Save.");
            }

            // Initialize a new instance of the GeoImage class
            GeoImage geoImage = new GeoImage(paperSizeWidthPixels, paperSizeHeightPixels);

            // Get a Draw canvas
            GeoCanvas geoCanvas = new SkiaGeoCanvas();

            // Set Scale factor for the Overlays and the Boundary Line width so the line widths stay consistent
            // The Boundary Widths have to be set seperately in the CreateOverallBoundaryLayer function
            geoCanvas.ScaleFactor = (float)_territoriesMasterMapViewModel.MapScale;

            // Start the drawing with this setting
            geoCanvas.BeginDrawing(geoImage, overallBorderSaveBoundingBox, GeographyUnit.Meter);

            // Draw the base map layer, at the given Extent
            if (_nwsDataObject.Settings.SelectedMapOverlayIndex == 3)
            {
                // Index 3 matches the OpenStreetMap choice in SetMapOverlay; any other index
                // exports ThinkGeo raster road tiles, not the vector style shown on screen.
                OpenStreetMapAsyncLayer osmLayer = new OpenStreetMapAsyncLayer("userAgent");
                await osmLayer.OpenAsync();
                await osmLayer.DrawAsync(geoCanvas, new Collection<SimpleCandidate>());
            }
            else
            {
                ThinkGeoRasterMapsAsyncLayer thinkGeoCloudRasterMapsLayer = new ThinkGeoRasterMapsAsyncLayer("YOUR_THINKGEO_CLIENT_ID", "YOUR_THINKGEO_CLIENT_SECRET", ThinkGeoCloudRasterMapsMapType.Road);
                await thinkGeoCloudRasterMapsLayer.OpenAsync();
                await thinkGeoCloudRasterMapsLayer.DrawAsync(geoCanvas, new Collection<SimpleCandidate>());
            }

            // Reset Scale factor for the Overlays to be normal
            geoCanvas.ScaleFactor = GetOtherLayersScaleFactor();

            // With isMapView false the category method draws each category layer straight onto
            // this canvas instead of touching the map overlay.
            CreateTerritoryCategoryLayers(geoCanvas, false);

            InMemoryFeatureLayer overallBoundaryLayer = new InMemoryFeatureLayer();
            // Builds a fresh layer rather than reusing the map's, so the export does not depend on
            // what the live map currently shows. The page-size box is never drawn into the image.
            CreateOverallBoundaryLayer(overallBoundaryLayer, false);
            overallBoundaryLayer.Open();
            // Each layer must be opened before Draw; layers drawn later appear on top, so
            // boundary, labels, Kingdom Hall and publishers stack in that order above the
            // categories.
            overallBoundaryLayer.Draw(geoCanvas, new Collection<SimpleCandidate>());

            // Update Labels
            InMemoryFeatureLayer labelsLayer = new InMemoryFeatureLayer();
            CreateLabelsLayer(labelsLayer, false);
            labelsLayer.Open();
            labelsLayer.Draw(geoCanvas, new Collection<SimpleCandidate>());

            // Update Kingdom Hall
            InMemoryFeatureLayer kingdomHallLayer = new InMemoryFeatureLayer();
            CreateKingdomHallLayer(kingdomHallLayer, false);
            kingdomHallLayer.Open();
            kingdomHallLayer.Draw(geoCanvas, new Collection<SimpleCandidate>());

            // Update Publisher Addresses
            InMemoryFeatureLayer publisherAddressesLayer = new InMemoryFeatureLayer();
            CreatePublisherAddressesLayer(publisherAddressesLayer, false);
            publisherAddressesLayer.Open();
            publisherAddressesLayer.Draw(geoCanvas, new Collection<SimpleCandidate>());

            // Call this function when you are done drawing
            geoCanvas.EndDrawing();

            // Save this new GeoImage. 
            geoImage.Save(fileName, GeoImageFormat.Png, 100);
            return (true, "");
        }

        /// <summary>
        /// Returns the border polygon's bounding box widened along one axis to the page's
        /// width/height ratio, then grown on every side by SpaceAroundBoundary percent; returns
        /// null when no border is stored.
        /// </summary>
        private RectangleShape GetOverallBorderSaveBoundingBox(int widthPixels, int heightPixels)
        {
            if (!string.IsNullOrWhiteSpace(_nwsDataObject.CongregationTerritory.CongregationBorderPolygon))
            {
                Feature feature = new Feature(_nwsDataObject.CongregationTerritory.CongregationBorderPolygon, "overallBoundary");
                if (feature != null)
                {
                    RectangleShape boundingBox = feature.GetBoundingBox();
                    double boxMaxX = boundingBox.MaxX;
                    double boxMinX = boundingBox.MinX;
                    double boxMaxY = boundingBox.MaxY;
                    double boxMinY = boundingBox.MinY;
                    double width = boxMaxX - boxMinX;
                    double height = boxMaxY - boxMinY;
                    // Example: a 1000×1500-pixel page gives pageRatio 0.667; a boundary box 1000 m
                    // wide and 2000 m high gives boundaryRatio 0.5.
                    double pageRatio = (double)widthPixels / (double)heightPixels;
                    double boundaryRatio = width / height;

                    if (_territoriesMasterMapViewModel.SelectedTerritoryMasterMapPaperOrientation == Enums.PaperOrientationType.Portrait)
                    {
                        // Boundary is narrower than the page, so width is added on both sides. For
                        // the example, extraSpace = (2000 × 0.667 − 1000) / 2 ≈ 166.7 m, giving a
                        // box about 1333 m wide and 2000 m high, the page's ratio.
                        if (boundaryRatio < pageRatio)      // add width
                        {
                            double extraSpace = (height * pageRatio - width) / 2.0;
                            boxMaxX += extraSpace;
                            boxMinX -= extraSpace;
                        }
                        else if (boundaryRatio > pageRatio) // add height
                        {
                            double extraSpace = (width / pageRatio - height) / 2.0;
                            boxMaxY += extraSpace;
                            boxMinY -= extraSpace;
                        }
                    }
                    else
                    {
                        // Landscape uses the same arithmetic; the orientation already shows in
                        // widthPixels and heightPixels, which GetPaperSizeDimentions swaps.
                        if (boundaryRatio < pageRatio)      // add width
                        {
                            double extraSpace = (height * pageRatio - width) / 2.0;
                            boxMaxX += extraSpace;
                            boxMinX -= extraSpace;
                        }
                        else if (boundaryRatio > pageRatio) // add height
                        {
                            double extraSpace = (width / pageRatio - height) / 2.0;
                            boxMaxY += extraSpace;
                            boxMinY -= extraSpace;
                        }
                    }

                    // recalculate
                    width = boxMaxX - boxMinX;
                    height = boxMaxY - boxMinY;

                    // Add space around the boundary by the user amount to the width and height
                    double spaceX = width * (_territoriesMasterMapViewModel.SpaceAroundBoundary / 100);
                    double spaceY = height * (_territoriesMasterMapViewModel.SpaceAroundBoundary / 100);

                    // RectangleShape takes upper-left then lower-right corners, hence minX with
                    // maxY first and maxX with minY second.
                    return new RectangleShape(boxMinX - spaceX, boxMaxY + spaceY, boxMaxX + spaceX, boxMinY - spaceY);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the selected paper size in pixels, swapped for landscape; for example 1000×1500
        /// portrait becomes 1500×1000 landscape. With no paper size selected it returns (0, 0),
        /// which both callers treat as "do nothing".
        /// </summary>
        private (int, int) GetPaperSizeDimentions()
        {
            int paperSizeWidthPixels = 0;
            int paperSizeHeightPixels = 0;
            if (_territoriesMasterMapViewModel.SelectedTerritoryMasterMapPaperSize != null)
            {
                if (_territoriesMasterMapViewModel.SelectedTerritoryMasterMapPaperOrientation == Enums.PaperOrientationType.Portrait)
                {
                    paperSizeWidthPixels = _territoriesMasterMapViewModel.SelectedTerritoryMasterMapPaperSize.WidthPixels;
                    paperSizeHeightPixels = _territoriesMasterMapViewModel.SelectedTerritoryMasterMapPaperSize.HeightPixels;
                }
                else
                {
                    paperSizeWidthPixels = _territoriesMasterMapViewModel.SelectedTerritoryMasterMapPaperSize.HeightPixels;
                    paperSizeHeightPixels = _territoriesMasterMapViewModel.SelectedTerritoryMasterMapPaperSize.WidthPixels;
                }
            }
            return (paperSizeWidthPixels, paperSizeHeightPixels);
        }
        #endregion

        /// <summary>
        /// Builds one feature per stored master-map label and gives each label its own three text
        /// styles for three zoom bands: half, full and one and a half times the label's FontSize.
        /// </summary>
        private void CreateLabelsLayer(InMemoryFeatureLayer labelsLayer, bool isMapView, bool isInitialLoad = false)
        {
            if (labelsLayer == null)
            {
                labelsLayer = (InMemoryFeatureLayer)((LayerOverlay)mapView.Overlays["layerOverlay"]).Layers["labelsLayer"];
            }

            // Clear is only called on an open layer; new features are added below in either case.
            if (labelsLayer.IsOpen)
            {
                labelsLayer.Clear();
            }
            // Each rebuild clears the per-label styles first; without this every call would add
            // another full set of styles.
            labelsLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Clear();
            labelsLayer.ZoomLevelSet.ZoomLevel14.CustomStyles.Clear();
            labelsLayer.ZoomLevelSet.ZoomLevel17.CustomStyles.Clear();

            foreach (TerritoryLabel territoryLabel in _nwsDataObject.CongregationTerritory.MasterMapLabels)
            {
                // Create Feature
                Feature labelFeature = new Feature(territoryLabel.LatitudeMeters, territoryLabel.LongitudeMeters, territoryLabel.ID.ToString());
                // The column name is the label's own ID string, and its text style below uses that
                // same name, so each style only renders the feature that carries its column.
                labelFeature.ColumnValues.Add(territoryLabel.ID.ToString(), territoryLabel.Text);
                labelsLayer.InternalFeatures.Add(labelFeature);

                // Convert Colors
                System.Windows.Media.SolidColorBrush solidColorBrush1 = (System.Windows.Media.SolidColorBrush)new BrushConverter().ConvertFrom(territoryLabel.ColorString);
                // The fill keeps only red, green and blue, so any alpha in ColorString is dropped;
                // the outline below keeps its alpha.
                var geoSolidBrush = new GeoSolidBrush(new GeoColor(solidColorBrush1.Color.R, solidColorBrush1.Color.G, solidColorBrush1.Color.B));

                System.Windows.Media.SolidColorBrush solidColorBrush2 = (System.Windows.Media.SolidColorBrush)new BrushConverter().ConvertFrom(territoryLabel.OutlineColorString);
                // The outline becomes a 3-pixel halo drawn around the text.
                var geoPen = new GeoPen(new GeoColor(solidColorBrush2.Color.A, solidColorBrush2.Color.R, solidColorBrush2.Color.G, solidColorBrush2.Color.B), 3);

                // Add Text  for this ID. Add a new Style every for loop
                TextStyle textStyle1 = new TextStyle(territoryLabel.ID.ToString(), new GeoFont("Calibri", (float)(territoryLabel.FontSize * 0.5), DrawingFontStyles.Bold), geoSolidBrush)
                {
                    HaloPen = geoPen,
                    RotationAngle = HelperMethods.GetLabelRotationalAngle(territoryLabel.Angle),
                    YOffsetInPixel = 12,
                    TextPlacement = TextPlacement.TopLeft,
                    DrawingLevel = DrawingLevel.LabelsLevel
                };
                labelsLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(textStyle1);

                TextStyle textStyle2 = new TextStyle(territoryLabel.ID.ToString(), new GeoFont("Calibri", (float)territoryLabel.FontSize, DrawingFontStyles.Bold), geoSolidBrush)
                {
                    HaloPen = geoPen,
                    RotationAngle = HelperMethods.GetLabelRotationalAngle(territoryLabel.Angle),
                    YOffsetInPixel = 12,
                    TextPlacement = TextPlacement.TopLeft,
                    DrawingLevel = DrawingLevel.LabelsLevel
                };
                labelsLayer.ZoomLevelSet.ZoomLevel14.CustomStyles.Add(textStyle2);

                TextStyle textStyle3 = new TextStyle(territoryLabel.ID.ToString(), new GeoFont("Calibri", (float)(territoryLabel.FontSize * 1.5), DrawingFontStyles.Bold), geoSolidBrush)
                {
                    HaloPen = geoPen,
                    RotationAngle = HelperMethods.GetLabelRotationalAngle(territoryLabel.Angle),
                    YOffsetInPixel = 12,
                    TextPlacement = TextPlacement.TopLeft,
                    DrawingLevel = DrawingLevel.LabelsLevel
                };
                labelsLayer.ZoomLevelSet.ZoomLevel17.CustomStyles.Add(textStyle3);
            }

            // Apply to zoom levels
            labelsLayer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level13;
            labelsLayer.ZoomLevelSet.ZoomLevel14.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level16;
            labelsLayer.ZoomLevelSet.ZoomLevel17.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;

            // Initial load and export skip the refresh: the first is refreshed once at the end of
            // MapView_Loaded, and the export needs none.
            if (isMapView && !isInitialLoad)
            {
                QueueMapRefresh();
            }
        }

        /// <summary>
        /// Rebuilds the Kingdom Hall marker from the stored decimal-degree coordinates; when either
        /// coordinate is null the method does nothing at all, leaving the layer as it was and
        /// queueing no refresh.
        /// </summary>
        private void CreateKingdomHallLayer(InMemoryFeatureLayer kingdomHallLayer, bool isMapView, bool isInitialLoad = false)
        {
            if (_nwsDataObject.CongregationTerritory.KingdomHallLatitude != null && _nwsDataObject.CongregationTerritory.KingdomHallLongitude != null)
            {
                if (kingdomHallLayer == null)
                {
                    kingdomHallLayer = (InMemoryFeatureLayer)((LayerOverlay)mapView.Overlays["layerOverlay"]).Layers["kingdomHallLayer"];
                }

                // Clearing only happens on an open layer, so turning ShowKingdomHall off removes
                // the marker from an already drawn layer.
                if (kingdomHallLayer.IsOpen)
                {
                    kingdomHallLayer.Clear();
                }

                // Add Kingdom Hall marker
                if (_territoriesMasterMapViewModel.ShowKingdomHall)
                {
                    // Convert decimal dgrees to meters
                    PointShape pointShape = HelperMethods.ReprojectPointShapeDecimalDegreesToMeters(new PointShape((double)_nwsDataObject.CongregationTerritory.KingdomHallLongitude, (double)_nwsDataObject.CongregationTerritory.KingdomHallLatitude));
                    if (pointShape != null)
                    {
                        Feature feature = new Feature(pointShape.X, pointShape.Y);
                        kingdomHallLayer.InternalFeatures.Add(feature);
                    }

                    // Set Filters
                    kingdomHallLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(_kingdomHallFilterStyleSmall);
                    kingdomHallLayer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level14;

                    kingdomHallLayer.ZoomLevelSet.ZoomLevel15.CustomStyles.Add(_kingdomHallFilterStyleMedium);
                    kingdomHallLayer.ZoomLevelSet.ZoomLevel15.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level17;

                    kingdomHallLayer.ZoomLevelSet.ZoomLevel18.CustomStyles.Add(_kingdomHallFilterStyleLarge);
                    kingdomHallLayer.ZoomLevelSet.ZoomLevel18.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;
                }

                if (isMapView && !isInitialLoad)
                {
                    QueueMapRefresh();
                }
            }
        }

        /// <summary>
        /// Rebuilds the house markers for persons with address coordinates, each labelled with the
        /// person's last name, when ShowPublisherAddresses is on; when off, the layer is only
        /// cleared.
        /// </summary>
        private void CreatePublisherAddressesLayer(InMemoryFeatureLayer publisherAddressesLayer, bool isMapView, bool isInitialLoad = false)
        {
            if (publisherAddressesLayer == null)
            {
                publisherAddressesLayer = (InMemoryFeatureLayer)((LayerOverlay)mapView.Overlays["layerOverlay"]).Layers["publisherAddressesLayer"];
            }

            if (publisherAddressesLayer.IsOpen)
            {
                publisherAddressesLayer.Clear();
            }

            // Add Persons at Personsclass
            if (_territoriesMasterMapViewModel.ShowPublisherAddresses)
            {
                // Persons without coordinates are skipped; AddressLongitude and AddressLatitude
                // are cast to double, so they must have values for every person kept here.
                List<Person> filteredPersonsList = _nwsDataObject.PersonsListHere.Where(x => x.HasAddressCoordinates).ToList();
                foreach (Person person in filteredPersonsList.ToList())
                {
                    // Convert decimal dgrees to meters
                    PointShape pointShape = HelperMethods.ReprojectPointShapeDecimalDegreesToMeters(new PointShape((double)person.AddressLongitude, (double)person.AddressLatitude));
                    if (pointShape != null)
                    {
                        Feature feature = new Feature(pointShape.X, pointShape.Y);
                        // Stored under "TextStyle", the column the shared publisher text styles
                        // read, so the last name is drawn under the icon.
                        feature.ColumnValues.Add("TextStyle", person.LastName);
                        publisherAddressesLayer.InternalFeatures.Add(feature);
                    }
                }

                // Set Filters
                //Apply to zoom level 1 to 14
                publisherAddressesLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(_publisherAddressesFilterStyleSmall);
                publisherAddressesLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(_publisherAddressesTextStyleSmall);
                publisherAddressesLayer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level14;

                // Apply to zoom level 15 to 17
                publisherAddressesLayer.ZoomLevelSet.ZoomLevel15.CustomStyles.Add(_publisherAddressesFilterStyleMedium);
                publisherAddressesLayer.ZoomLevelSet.ZoomLevel15.CustomStyles.Add(_publisherAddressesTextStyleMedium);
                publisherAddressesLayer.ZoomLevelSet.ZoomLevel15.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level17;

                // Apply to zoom level 18 to 20
                publisherAddressesLayer.ZoomLevelSet.ZoomLevel18.CustomStyles.Add(_publisherAddressesFilterStyleLarge);
                publisherAddressesLayer.ZoomLevelSet.ZoomLevel18.CustomStyles.Add(_publisherAddressesTextStyleLarge);
                publisherAddressesLayer.ZoomLevelSet.ZoomLevel18.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;
            }

            // Same rule as the other builders: refresh only for a live map outside the initial
            // load.
            if (isMapView && !isInitialLoad)
            {
                QueueMapRefresh();
            }
        }

        /// <summary>
        /// Builds one layer per selected territory category: each territory polygon in that
        /// category is outlined in the category color at the chosen opacity and labelled with its
        /// code. For the live map the layers replace the overlay's category layers; for export they
        /// are drawn onto geoCanvas.
        /// </summary>
        private void CreateTerritoryCategoryLayers(GeoCanvas geoCanvas, bool isMapView, bool isInitialLoad = false)
        {
            // Live-map calls coming from another thread are re-run on the map's dispatcher,
            // because the overlay's layers may only be changed on the UI thread.
            if (isMapView && mapView != null && !mapView.Dispatcher.CheckAccess())
            {
                mapView.Dispatcher.Invoke(new Action(() => CreateTerritoryCategoryLayers(geoCanvas, isMapView, isInitialLoad)));
                return;
            }

            LayerOverlay layerOverlay = (LayerOverlay)mapView.Overlays["layerOverlay"];
            // Opacity is clamped to a byte for the color's alpha channel: 300 becomes 255, −5
            // becomes 0, 128 stays 128.
            int boundaryOpacity = _territoriesMasterMapViewModel.TerritoryBoundaryOpacity;
            if (boundaryOpacity < 0)
            {
                boundaryOpacity = 0;
            }
            else if (boundaryOpacity > 255)
            {
                boundaryOpacity = 255;
            }

            byte opacity = (byte)boundaryOpacity;
            // Every layer key other than the five fixed layer names is treated as a category layer
            // and removed, so categories no longer selected disappear; a new fixed layer must be
            // added to this list or it would be deleted here.
            if (isMapView)
            {
                // Clear existing category layers
                foreach (var key in layerOverlay.Layers.GetKeys()
                    .Where(k => k != "overallBoundaryLayer" &&
                                k != "kingdomHallLayer" &&
                                k != "pageSizeLayer" &&
                                k != "labelsLayer" &&
                                k != "publisherAddressesLayer")
                    .ToList())
                {
                    layerOverlay.Layers.Remove(key);
                }
            }




            // ToList iterates a snapshot of the selected categories.
            foreach (var territoryCategory in _territoriesMasterMapViewModel.SelectedTerritoryCategories.ToList())
            {
                InMemoryFeatureLayer territoriesLayer = new InMemoryFeatureLayer();

                // Category color strings go through WPF's BrushConverter; only red, green and blue
                // are used, with the clamped opacity as alpha.
                System.Windows.Media.SolidColorBrush brush = (System.Windows.Media.SolidColorBrush)new BrushConverter().ConvertFrom(territoryCategory.ColorString);
                GeoColor geoColor = new GeoColor(opacity, brush.Color.R, brush.Color.G, brush.Color.B);

                //Apply to zoom level 1 to 20
                territoriesLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(AreaStyle.CreateSimpleAreaStyle(GeoColors.Transparent, geoColor, _territoriesMasterMapViewModel.TerritoryBoundaryThickness));
                // Reads the "TextStyle" column set on each territory feature below, so each
                // polygon shows its territory code.
                territoriesLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add
                    (new TextStyle("TextStyle", new GeoFont("Calibri", (float)_territoriesMasterMapViewModel.TerritoryFontSize, DrawingFontStyles.Bold), GeoBrushes.Black)
                    {
                        TextPlacement = TextPlacement.TopLeft,
                        DrawingLevel = DrawingLevel.LabelsLevel
                    }
                    );
                territoriesLayer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;

                // Get Polygons for that catagory
                foreach (Territory territory in _nwsDataObject.TerritoriesList.Where(x => x.CategoryID == territoryCategory.ID && !string.IsNullOrWhiteSpace(x.MapPolygon)).ToList())
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(territory.MapPolygon))
                        {
                            Feature featureBoundary = new Feature(territory.MapPolygon, territory.ID.ToString());
                            // The returned text becomes the polygon's label through the
                            // "TextStyle" column.
                            string territoryCode = _nwsDataObject.GetTerritoryCodeAndName(0, territory);
                            featureBoundary.ColumnValues["TextStyle"] = territoryCode;

                            // Add the feature to the layer, but not if an add/update action reran while the layer was closed
                            if (!territoriesLayer.InternalFeatures.Any(x => x.Id == featureBoundary.Id))
                            {
                                territoriesLayer.InternalFeatures.Add(featureBoundary.Id, featureBoundary);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Need this condition since can call this from list selection or the update button
                if (isMapView)
                {
                    //Add or update the current category layer to the top
                    string territoryCategoryKey = territoryCategory.ID.ToString();

                    //If the layer exists remove it so that the zorder will go to the top with you remove and readd it
                    if (layerOverlay.Layers.Contains(territoryCategoryKey))
                    {
                        // Removing then reinserting makes the category layer's position follow the
                        // current pass instead of its old slot.
                        layerOverlay.Layers.Remove(territoryCategoryKey);
                    }

                    // The Layer needs to be inserted in order for the KEY to be readable. Add does not show the key.
                    layerOverlay.Layers.Insert(0, territoryCategoryKey, territoriesLayer);
                }
                else
                {
                    // For an image, we need to open and draw the map
                    territoriesLayer.Open();
                    territoriesLayer.Draw(geoCanvas, new Collection<SimpleCandidate>());
                }
            }

            // Need this condition since can call this from list selection or the update button
            if (isMapView && !isInitialLoad)
            {
                QueueMapRefresh();
            }
        }

        /// <summary>
        /// Stores the first tracked polygon as the border's Well-Known Text, then clears the track
        /// layer and stops tracking; with no tracked feature nothing is stored and tracking stays
        /// on.
        /// </summary>
        private void SaveCongregationBoundaryFeatureToCongregation()
        {
            Feature selectedFeature = mapView.TrackOverlay.TrackShapeLayer.InternalFeatures.FirstOrDefault();
            if (selectedFeature != null)
            {
                _nwsDataObject.CongregationTerritory.CongregationBorderPolygon = selectedFeature.GetWellKnownText();
                mapView.TrackOverlay.TrackShapeLayer.InternalFeatures.Clear();
                mapView.TrackOverlay.TrackMode = TrackMode.None;
            }
        }

        /// <summary>
        /// Rebuilds the boundary layer from the stored border polygon when one exists, then always
        /// rebuilds the page-size box, since that box is framed on the same polygon.
        /// </summary>
        private void CreateOverallBoundaryLayer(InMemoryFeatureLayer overallBoundaryLayer, bool isMapView, bool isInitialLoad = false)
        {
            if (!string.IsNullOrWhiteSpace(_nwsDataObject.CongregationTerritory.CongregationBorderPolygon))
            {
                if (overallBoundaryLayer == null)
                {
                    overallBoundaryLayer = (InMemoryFeatureLayer)((LayerOverlay)mapView.Overlays["layerOverlay"]).Layers["overallBoundaryLayer"];
                }

                // Clear layer
                overallBoundaryLayer.InternalFeatures.Clear();

                // Add feature
                Feature feature = new Feature(_nwsDataObject.CongregationTerritory.CongregationBorderPolygon, "overallBoundary");
                overallBoundaryLayer.InternalFeatures.Add(feature.Id, feature);

                // Set the userinterface thickness of the border
                SetOverallBoundaryThickness(overallBoundaryLayer, isMapView, isInitialLoad);
            }

            // Overall boundary includes page size in case there is no overall boundary, but a kingdom hall
            CreatePageSizeBox(null, isMapView, false);
        }

        /// <summary>
        /// Restyles the boundary as a black outline with no fill at OverallBoundaryThickness for
        /// all zoom levels 1–20.
        /// </summary>
        private void SetOverallBoundaryThickness(InMemoryFeatureLayer overallBoundaryLayer, bool isMapView, bool isInitialLoad = false)
        {
            if (overallBoundaryLayer == null)
            {
                overallBoundaryLayer = (InMemoryFeatureLayer)((LayerOverlay)mapView.Overlays["layerOverlay"]).Layers["overallBoundaryLayer"];
            }

            // Draw styles
            AreaStyle areaStyle = AreaStyle.CreateSimpleAreaStyle(GeoColors.Transparent, GeoColors.Black, _territoriesMasterMapViewModel.OverallBoundaryThickness);

            //Add to zoom level 1 to 20
            overallBoundaryLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Clear();
            overallBoundaryLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(areaStyle);
            overallBoundaryLayer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;

            if (isMapView && !isInitialLoad)
            {
                QueueMapRefresh();
            }
        }

        /// <summary>
        /// Only empties the boundary layer on the map; the stored border polygon is not changed
        /// here.
        /// </summary>
        private void DeleteCongregationBoundary()
        {
            // Get congregation boundary border layer
            InMemoryFeatureLayer overallBoundaryLayer = (InMemoryFeatureLayer)((LayerOverlay)mapView.Overlays["layerOverlay"]).Layers["overallBoundaryLayer"];

            // Clear layer
            overallBoundaryLayer.InternalFeatures.Clear();

            QueueMapRefresh();
        }

        /// <summary>
        /// Draws a dark-gray rectangle showing the area the PNG export will cover, plus a title
        /// above its top-left corner; returns early without a layer, paper size or border polygon,
        /// leaving any existing box unchanged.
        /// </summary>
        private void CreatePageSizeBox(InMemoryFeatureLayer pageSizeLayer, bool isMapView, bool isInitialLoad)
        {
            if (pageSizeLayer == null)
            {
                LayerOverlay layerOverlay = (LayerOverlay)mapView.Overlays["layerOverlay"];
                if (layerOverlay.Layers.Contains("pageSizeLayer"))
                {
                    pageSizeLayer = (InMemoryFeatureLayer)layerOverlay.Layers["pageSizeLayer"];
                }
                else
                {
                    // Happens when this runs during MapView_Loaded before the page-size layer is
                    // in the overlay.
                    return;
                }
            }

            (int paperSizeWidthPixels, int paperSizeHeightPixels) = GetPaperSizeDimentions();

            if (paperSizeWidthPixels == 0 || paperSizeHeightPixels == 0)
            {
                return;
            }

            // Uses the same box as the export so the on-screen rectangle matches the saved image
            // exactly.
            RectangleShape overallBorderSaveBoundingBox = GetOverallBorderSaveBoundingBox(paperSizeWidthPixels, paperSizeHeightPixels);

            if (overallBorderSaveBoundingBox == null)
            {
                return;
            }

            // Cleared only after all checks pass, so a missing paper size or border keeps the
            // previous box on screen.
            pageSizeLayer.InternalFeatures.Clear();
            pageSizeLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Clear();

            // Boundary Box
            Feature pagePolygon = new Feature(overallBorderSaveBoundingBox);
            pageSizeLayer.InternalFeatures.Add(pagePolygon.Id, pagePolygon);

            // Title is the Paper Size and Orientation, placed just above the top left corner
            Feature titleLabel = new Feature(overallBorderSaveBoundingBox.MinX, overallBorderSaveBoundingBox.MaxY + 100);
            titleLabel.ColumnValues.Add("label", _territoriesMasterMapViewModel.PaperDescription);
            pageSizeLayer.InternalFeatures.Add(titleLabel.Id, titleLabel);

            // Set Area Style
            AreaStyle priviledgeAreaStyle = AreaStyle.CreateSimpleAreaStyle(GeoColors.Transparent, GeoColors.DarkGray, 5);

            //Add to zoom level 1 to 20
            pageSizeLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(priviledgeAreaStyle);
            // The outline is added to both bands because each band has its own style list; without
            // the second add the box would vanish at zoom 14 and closer.
            pageSizeLayer.ZoomLevelSet.ZoomLevel14.CustomStyles.Add(priviledgeAreaStyle);

            // Set Style of the Orientation/Paper Size Text 
            TextStyle textStyle1 = new TextStyle()
            {
                TextColumnName = "label",
                Font = new GeoFont("Calibri", 16.0f, DrawingFontStyles.Bold),
                TextBrush = new GeoSolidBrush(GeoColors.DarkGray),
                TextPlacement = TextPlacement.BottomRight,
                DrawingLevel = DrawingLevel.LabelsLevel
            };

            TextStyle textStyle2 = new TextStyle()
            {
                TextColumnName = "label",
                Font = new GeoFont("Calibri", 12.0f, DrawingFontStyles.Bold),
                TextBrush = new GeoSolidBrush(GeoColors.DarkGray),
                TextPlacement = TextPlacement.BottomRight,
                DrawingLevel = DrawingLevel.LabelsLevel
            };

            //Apply to zoom level 1 to 13
            pageSizeLayer.ZoomLevelSet.ZoomLevel01.CustomStyles.Add(textStyle2);
            pageSizeLayer.ZoomLevelSet.ZoomLevel14.CustomStyles.Add(textStyle1);
            pageSizeLayer.ZoomLevelSet.ZoomLevel01.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level13;
            pageSizeLayer.ZoomLevelSet.ZoomLevel14.ApplyUntilZoomLevel = ApplyUntilZoomLevel.Level20;

            // Refreshes only on live-map updates after load; export and initial-load calls rely on
            // other refreshes.
            if (isMapView && !isInitialLoad)
            {
                QueueMapRefresh();
            }
        }


        /// <summary>
        /// Scale factor for the data layers on export: ratio = SelectedPaperSizePixels / FixedKey,
        /// result = round(ratio / 2 + 2.5). Math.Round rounds halves to even, so ratio 0 gives 2,
        /// ratio 1 gives 3, and ratio 2 gives 4.
        /// </summary>
        private int GetOtherLayersScaleFactor()
        {
            // 2 FOR 11x17
            // 3 FOR 24x36
            return (int)Math.Round((double)_territoriesMasterMapViewModel.SelectedPaperSizePixels / (double)LookupViewModel.FixedKey / 2 + 2.5);
        }

        /// <summary>
        /// Merges refresh requests: the first call posts one background refresh and later calls
        /// return at once until that refresh has finished, so a burst of layer changes draws once.
        /// </summary>
        private void QueueMapRefresh()
        {
            // Guards calls made before the XAML elements exist.
            if (mapView == null)
                return;

            // Calls arriving while a refresh is pending or running are dropped rather than queued.
            if (_mapRefreshQueued)
                return;

            _mapRefreshQueued = true;

            // Background priority lets input and layout work run first, so several layer rebuilds
            // in one UI pass complete before the map redraws.
            mapView.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    await mapView.RefreshAsync();
                }
                catch (Exception e)
                {
                    // Refresh failures are only logged, so a failed redraw never reaches the
                    // caller.
                    LogWriter.WriteErrorLog(e.ToString());
                }
                finally
                {
                    // Reset in finally so one failed refresh does not block all later refreshes.
                    _mapRefreshQueued = false;
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Disposes the map control, which releases its overlays and resources; the control cannot
        /// be used afterwards.
        /// </summary>
        public void Dispose()
        {
            mapView.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
