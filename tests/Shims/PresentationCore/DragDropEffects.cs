// Test-only shim: what a drag and drop does, as a drop handler's info carries it.
namespace System.Windows
{
    [Flags]
    public enum DragDropEffects { None = 0, Copy = 1, Move = 2, Link = 4 }
}
