// Stand-in for ThinkGeo.Core (not the vendor's library): layers that hold features and styles, and
// base-map layers. No renderer and no tile server: drawing puts nothing on the canvas.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ThinkGeo.Core
{
    public abstract class LayerBase
    {
        public bool IsOpen { get; protected set; }
    }

    public abstract class Layer : LayerBase
    {
        public void Open() => IsOpen = true;

        public void Draw(GeoCanvas canvas, Collection<SimpleCandidate> labelsInAllLayers)
        {
        }
    }

    public abstract class FeatureLayer : Layer
    {
        protected FeatureLayer()
        {
            QueryTools = new QueryTools(this);
        }

        public ZoomLevelSet ZoomLevelSet { get; } = new ZoomLevelSet();

        public int DrawingMarginInPixel { get; set; }

        public QueryTools QueryTools { get; }

        internal abstract IEnumerable<Feature> GetAllFeatures();
    }

    public class InMemoryFeatureLayer : FeatureLayer
    {
        public GeoCollection<Feature> InternalFeatures { get; } = new GeoCollection<Feature>();

        /// <summary>Removes every feature; the layer must be open.</summary>
        public void Clear()
        {
            if (!IsOpen)
                throw new InvalidOperationException("The layer is not open.");
            InternalFeatures.Clear();
        }

        internal override IEnumerable<Feature> GetAllFeatures() => InternalFeatures;
    }

    public class QueryTools
    {
        private readonly FeatureLayer layer;

        internal QueryTools(FeatureLayer layer)
        {
            this.layer = layer;
        }

        /// <summary>
        /// The features nearest the target point within the search radius, nearest first. Shapes are
        /// measured in the layer's units (meters); an area counts as distance 0 from a point inside it.
        /// </summary>
        public Collection<Feature> GetFeaturesNearestTo(PointShape targetShape, GeographyUnit unitOfData, int maxItemsToFind, IEnumerable<string> returningColumnNames, double searchRadius, DistanceUnit unitOfSearchRadius)
        {
            if (!layer.IsOpen)
                throw new InvalidOperationException("The layer is not open.");
            var nearest = layer.GetAllFeatures()
                .Select(feature => (feature, distance: Distance(feature.GetShape(), targetShape)))
                .Where(item => item.distance <= searchRadius)
                .OrderBy(item => item.distance)
                .Take(maxItemsToFind)
                .Select(item => item.feature)
                .ToList();
            return new Collection<Feature>(nearest);
        }

        private static double Distance(BaseShape shape, PointShape target)
        {
            switch (shape)
            {
                case PointShape point:
                    return Math.Sqrt((point.X - target.X) * (point.X - target.X) + (point.Y - target.Y) * (point.Y - target.Y));
                case AreaBaseShape area:
                    return area.DistanceTo(target.X, target.Y);
                default:
                    return double.MaxValue;
            }
        }
    }

    public abstract class TileCache
    {
        protected TileCache(string cacheDirectory, string cacheId)
        {
            CacheDirectory = cacheDirectory;
            CacheId = cacheId;
        }

        internal string CacheDirectory { get; }

        internal string CacheId { get; }
    }

    public class FileRasterTileCache : TileCache
    {
        public FileRasterTileCache(string cacheDirectory, string cacheId, GeoImageFormat imageFormat)
            : base(cacheDirectory, cacheId)
        {
            ImageFormat = imageFormat;
        }

        internal GeoImageFormat ImageFormat { get; }
    }

    public class FileTileCache : TileCache
    {
        public FileTileCache(string cacheDirectory)
            : base(cacheDirectory, string.Empty)
        {
        }
    }

    /// <summary>A base map drawn from a tile service. The stand-in reaches no service and draws nothing.</summary>
    public abstract class AsyncLayer : LayerBase
    {
        public Task OpenAsync()
        {
            IsOpen = true;
            return Task.CompletedTask;
        }

        public Task DrawAsync(GeoCanvas canvas, Collection<SimpleCandidate> labelsInAllLayers) => Task.CompletedTask;

        public Task CloseAsync()
        {
            IsOpen = false;
            return Task.CompletedTask;
        }
    }

    public class OpenStreetMapAsyncLayer : AsyncLayer
    {
        public OpenStreetMapAsyncLayer(string userAgent)
        {
            UserAgent = userAgent;
        }

        internal string UserAgent { get; }
    }

    public enum ThinkGeoCloudRasterMapsMapType
    {
        Road,
        Light_V2_X2,
        Dark_V2_X2,
        Hybrid_V2_X2
    }

    public class ThinkGeoRasterMapsAsyncLayer : AsyncLayer
    {
        public ThinkGeoRasterMapsAsyncLayer(string clientId, string clientSecret, ThinkGeoCloudRasterMapsMapType mapType)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            MapType = mapType;
        }

        internal string ClientId { get; }

        internal string ClientSecret { get; }

        internal ThinkGeoCloudRasterMapsMapType MapType { get; }
    }

    public class MvtTilesAsyncLayer : AsyncLayer
    {
        public MvtTilesAsyncLayer(string styleJsonUri)
        {
            StyleJsonUri = styleJsonUri;
        }

        internal string StyleJsonUri { get; }

        public TileCache VectorTileCache { get; set; }
    }

    public enum MapBoxStyleId
    {
        MapBoxStreets,
        Satellite
    }

    public class MapBoxStaticTilesAsyncLayer : AsyncLayer
    {
        public MapBoxStaticTilesAsyncLayer(string accessToken, MapBoxStyleId styleId)
        {
            AccessToken = accessToken;
            StyleId = styleId;
        }

        internal string AccessToken { get; }

        internal MapBoxStyleId StyleId { get; }

        public TileCache TileCache { get; set; }
    }

    public enum ThinkGeoCloudVectorMapsMapType
    {
        Light,
        Dark
    }

    public enum ThrowingExceptionMode
    {
        ThrowException
    }

    public enum DrawingExceptionMode
    {
        DrawException
    }

    public enum TileType
    {
        SingleTile
    }
}
