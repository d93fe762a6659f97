// Stand-in for the LiveCharts.Wpf library: series that hold their values and look.
using System.Windows;
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    public abstract class Series : FrameworkElement, ISeriesView
    {
        public string Title { get; set; }

        public IChartValues Values { get; set; }

        public Brush Fill { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }

        /// <summary>Index of the Y axis the series is scaled on.</summary>
        public int ScalesYAt { get; set; }

        public Geometry PointGeometry { get; set; }
    }

    public class ColumnSeries : Series
    {
    }

    public class LineSeries : Series
    {
        public double LineSmoothness { get; set; }
    }
}
