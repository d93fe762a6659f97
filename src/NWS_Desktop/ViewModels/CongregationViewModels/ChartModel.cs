/*
 * Holds one labelled integer value together with the brush to draw it with.
 */
using System.Windows.Media;

namespace NWS_Desktop.ViewModels.CongregationViewModels;

public class ChartModel
{
    public string Name { get; set; }
    public int Value { get; set; }
    public Brush Color { get; set; }
}
