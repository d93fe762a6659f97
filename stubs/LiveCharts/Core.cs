// Stand-in for the LiveCharts library (core): chart values, series collections and chart enums.
using System.Collections;
using System.Collections.ObjectModel;

namespace LiveCharts
{
    /// <summary>The values a series plots.</summary>
    public interface IChartValues : IList
    {
    }

    public class ChartValues<T> : ObservableCollection<T>, IChartValues
    {
    }

    /// <summary>A series as a chart holds it.</summary>
    public interface ISeriesView
    {
        string Title { get; set; }
        IChartValues Values { get; set; }
    }

    public class SeriesCollection : ObservableCollection<ISeriesView>
    {
    }

    public enum LegendLocation
    {
        None,
        Top,
        Bottom,
        Left,
        Right,
    }

    public enum AxisPosition
    {
        LeftBottom,
        RightTop,
    }
}
