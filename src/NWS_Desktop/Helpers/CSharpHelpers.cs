using System.Windows.Input;

namespace NWS_Desktop.Helpers
{
    public static class CSharpHelpers
    {
        /// <summary>
        /// Takes the keyboard focus off the element that had it before a modal window opens, so
        /// a key still held from the command does not reach the new window.
        /// </summary>
        public static void ForceClearPressedKeyStates() => Keyboard.ClearFocus();
    }
}
