// Test-only shim: a point, as the drag and drop stand-in keeps where a drag began.
namespace System.Windows
{
    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
