// Stand-in for ThinkGeo.UI.Wpf (not the vendor's library): a map control that holds overlays, an
// extent and the interactive overlays. No renderer: it draws no map, but turns clicks into world
// coordinates for MapClick and for drawing a track.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ThinkGeo.Core;

namespace ThinkGeo.UI.Wpf
{
    public enum MapMouseButton
    {
        Left,
        Middle,
        Right
    }

    public class MapClickMapViewEventArgs : EventArgs
    {
        internal MapClickMapViewEventArgs(PointShape worldLocation, MapMouseButton mouseButton)
        {
            WorldLocation = worldLocation;
            MouseButton = mouseButton;
        }

        public PointShape WorldLocation { get; }

        public double WorldX => WorldLocation.X;

        public double WorldY => WorldLocation.Y;

        public MapMouseButton MouseButton { get; }
    }

    public class PanZoomBarMapTool
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class MapTools
    {
        public PanZoomBarMapTool PanZoomBar { get; } = new PanZoomBarMapTool();
    }

    public class MapView : Control, IDisposable
    {
        /// <summary>Screen resolution and inches per meter, for turning a scale into meters per pixel.</summary>
        private const double Dpi = 96, InchesPerMeter = 39.3701;

        public MapTools MapTools { get; } = new MapTools();

        public GeoCollection<Overlay> Overlays { get; } = new GeoCollection<Overlay>();

        public ExtentInteractiveOverlay ExtentOverlay { get; } = new ExtentInteractiveOverlay();

        public TrackInteractiveOverlay TrackOverlay { get; } = new TrackInteractiveOverlay();

        public EditInteractiveOverlay EditOverlay { get; set; } = new EditInteractiveOverlay();

        public RectangleShape CurrentExtent { get; set; } = new RectangleShape(-20037508.34, 20037508.34, 20037508.34, -20037508.34);

        /// <summary>The largest scale (furthest out) the map may be zoomed to.</summary>
        public double MaximumScale { get; set; } = double.MaxValue;

        public event EventHandler<MapClickMapViewEventArgs> MapClick;

        /// <summary>Keeps the centre of the current extent and sizes it for the scale (capped at MaximumScale).</summary>
        public Task ZoomToAsync(double targetScale)
        {
            double metersPerPixel = Math.Min(targetScale, MaximumScale) / (Dpi * InchesPerMeter);
            double halfWidth = Math.Max(ActualWidth, 1) * metersPerPixel / 2;
            double halfHeight = Math.Max(ActualHeight, 1) * metersPerPixel / 2;
            PointShape center = CurrentExtent.GetCenterPoint();
            CurrentExtent = new RectangleShape(center.X - halfWidth, center.Y + halfHeight, center.X + halfWidth, center.Y - halfHeight);
            InvalidateVisual();
            return Task.CompletedTask;
        }

        public Task ZoomToScaleAsync(double targetScale) => ZoomToAsync(targetScale);

        public Task RefreshAsync() => RefreshAsync(OverlayRefreshType.Redraw);

        public Task RefreshAsync(OverlayRefreshType refreshType)
        {
            InvalidateVisual();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            foreach (Overlay overlay in Overlays)
                overlay.Dispose();
            Overlays.Clear();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A transparent face so the control receives mouse clicks.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (ActualWidth <= 0 || ActualHeight <= 0)
                return;

            Point position = e.GetPosition(this);
            var world = new PointShape(
                CurrentExtent.MinX + position.X / ActualWidth * (CurrentExtent.MaxX - CurrentExtent.MinX),
                CurrentExtent.MaxY - position.Y / ActualHeight * (CurrentExtent.MaxY - CurrentExtent.MinY));

            if (TrackOverlay.TrackMode == TrackMode.Polygon && e.ChangedButton == MouseButton.Left)
            {
                TrackOverlay.AddPoint(world.X, world.Y, e.ClickCount == 2);
                return;
            }

            MapMouseButton button = e.ChangedButton == MouseButton.Right ? MapMouseButton.Right : e.ChangedButton == MouseButton.Middle ? MapMouseButton.Middle : MapMouseButton.Left;
            MapClick?.Invoke(this, new MapClickMapViewEventArgs(world, button));
        }
    }
}
