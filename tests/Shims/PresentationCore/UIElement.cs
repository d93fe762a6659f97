// Test-only shim of the WPF types the program's screens load (see the project file).
namespace System.Windows
{
    public partial class UIElement : DependencyObject
    {
        /// <summary>No keyboard here: nothing takes the focus.</summary>
        public bool Focus() => false;

        public Visibility Visibility { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption { Default, OnDemand = 0, OnLoad, None }

    /// <summary>A map image: the settings are kept, nothing is decoded or drawn here.</summary>
    public sealed class BitmapImage : Freezable
    {
        public BitmapCacheOption CacheOption { get; set; }

        public int DecodePixelWidth { get; set; }

        public IO.Stream StreamSource { get; set; }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
