// Stand-in for ThinkGeo.UI.Wpf (not the vendor's library): the overlays a map view holds.
using System;
using System.Windows.Controls;
using ThinkGeo.Core;

namespace ThinkGeo.UI.Wpf
{
    public enum MapDoubleClickMode
    {
        Disabled,
        ZoomInFixedExtent
    }

    public enum TrackMode
    {
        None,
        Polygon
    }

    public enum OverlayRefreshType
    {
        Redraw
    }

    public abstract class Overlay : IDisposable
    {
        public ThrowingExceptionMode ThrowingExceptionMode { get; set; }

        public DrawingExceptionMode DrawingExceptionMode { get; set; }

        public virtual void Dispose()
        {
        }
    }

    public class LayerOverlay : Overlay
    {
        public GeoCollection<LayerBase> Layers { get; } = new GeoCollection<LayerBase>();

        public TileType TileType { get; set; }
    }

    /// <summary>A base map from a tile service. The stand-in reaches no service and shows no tiles.</summary>
    public abstract class TileOverlay : Overlay
    {
        public TileCache TileCache { get; set; }
    }

    public class OpenStreetMapOverlay : TileOverlay
    {
    }

    public class ThinkGeoCloudVectorMapsOverlay : TileOverlay
    {
        public ThinkGeoCloudVectorMapsOverlay(string clientId, string clientSecret, ThinkGeoCloudVectorMapsMapType mapType)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            MapType = mapType;
        }

        internal string ClientId { get; }

        internal string ClientSecret { get; }

        internal ThinkGeoCloudVectorMapsMapType MapType { get; }
    }

    public class ThinkGeoCloudRasterMapsOverlay : TileOverlay
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public ThinkGeoCloudRasterMapsMapType MapType { get; set; }
    }

    public class MapBoxStaticTilesOverlay : TileOverlay
    {
        public MapBoxStaticTilesOverlay(string accessToken, MapBoxStyleId styleId)
        {
            AccessToken = accessToken;
            StyleId = styleId;
        }

        internal string AccessToken { get; }

        internal MapBoxStyleId StyleId { get; }
    }

    public class Marker : ContentControl
    {
        public Marker(PointShape position)
        {
            Position = position;
        }

        internal PointShape Position { get; }
    }

    public abstract class MarkerOverlay : Overlay
    {
        public GeoCollection<Marker> Markers { get; } = new GeoCollection<Marker>();
    }

    public class SimpleMarkerOverlay : MarkerOverlay
    {
    }

    public class ExtentInteractiveOverlay : Overlay
    {
        public MapDoubleClickMode DoubleLeftClickMode { get; set; }
    }

    public class TrackEndedTrackInteractiveOverlayEventArgs : EventArgs
    {
        internal TrackEndedTrackInteractiveOverlayEventArgs(BaseShape trackShape)
        {
            TrackShape = trackShape;
        }

        internal BaseShape TrackShape { get; }
    }

    /// <summary>Draws a shape from the user's clicks; the map view feeds it the clicked points.</summary>
    public class TrackInteractiveOverlay : Overlay
    {
        private PolygonShape tracking;

        public TrackMode TrackMode { get; set; }

        public InMemoryFeatureLayer TrackShapeLayer { get; } = new InMemoryFeatureLayer();

        public event EventHandler<TrackEndedTrackInteractiveOverlayEventArgs> TrackEnded;

        /// <summary>A click adds a vertex (the first click of a double click too); the double click closes the ring and ends the track.</summary>
        internal void AddPoint(double x, double y, bool isDoubleClick)
        {
            if (!isDoubleClick)
            {
                tracking ??= new PolygonShape();
                tracking.OuterRing.Vertices.Add(new Vertex(x, y));
                return;
            }
            if (tracking == null || tracking.OuterRing.Vertices.Count < 3)
                return;

            tracking.OuterRing.Vertices.Add(tracking.OuterRing.Vertices[0]);
            PolygonShape polygon = tracking;
            tracking = null;
            TrackShapeLayer.InternalFeatures.Add(new Feature(polygon));
            TrackEnded?.Invoke(this, new TrackEndedTrackInteractiveOverlayEventArgs(polygon));
        }
    }

    /// <summary>Holds the shapes being edited. The stand-in draws no drag handles.</summary>
    public class EditInteractiveOverlay : Overlay
    {
        public InMemoryFeatureLayer EditShapesLayer { get; } = new InMemoryFeatureLayer();

        public void CalculateAllControlPoints()
        {
        }
    }
}
