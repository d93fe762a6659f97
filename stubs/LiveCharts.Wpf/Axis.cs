// Stand-in for the LiveCharts.Wpf library: axes, their separators and sections.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    public class Axis : Control
    {
        public string Title { get; set; }

        public IList<string> Labels { get; set; }

        public double LabelsRotation { get; set; }

        public AxisPosition Position { get; set; }

        /// <summary>NaN lets the range follow the values.</summary>
        public double MinValue { get; set; } = double.NaN;

        public double MaxValue { get; set; } = double.NaN;

        public Separator Separator { get; set; }

        public SectionsCollection Sections { get; set; }
    }

    public class AxesCollection : ObservableCollection<Axis>
    {
    }

    /// <summary>Grid lines of an axis; a NaN step is chosen from the range.</summary>
    public class Separator : FrameworkElement
    {
        public double StrokeThickness { get; set; }

        public double Step { get; set; } = double.NaN;
    }

    /// <summary>A marked value on an axis.</summary>
    public class AxisSection : FrameworkElement
    {
        public double Value { get; set; }

        public Brush Fill { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }
    }

    public class SectionsCollection : ObservableCollection<AxisSection>
    {
    }
}
