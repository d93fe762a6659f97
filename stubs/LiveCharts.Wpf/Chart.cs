// Stand-in for the LiveCharts.Wpf library: chart controls that hold the series and axes they are given.
// No chart renderer ships with the stand-in: a chart draws only its own background.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts.Wpf.Charts.Base
{
    public abstract class Chart : Control
    {
        public SeriesCollection Series { get; set; }

        public AxesCollection AxisX { get; set; }

        public AxesCollection AxisY { get; set; }

        public LegendLocation LegendLocation { get; set; }

        public bool DisableAnimations { get; set; }

        /// <summary>Asks for the chart to be drawn again with its current series and axes.</summary>
        public void Update(bool restartView = false, bool force = false)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }
    }
}

namespace LiveCharts.Wpf
{
    public class CartesianChart : Charts.Base.Chart
    {
    }
}
