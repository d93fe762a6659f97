// Test-only shim: how a box wraps its text (the import result window's log).
namespace System.Windows
{
    public enum TextWrapping { WrapWithOverflow, NoWrap, Wrap }
}
