// Test-only shim of the system sounds the program plays (see the project file).
namespace System.Media
{
    public class SystemSound
    {
        internal SystemSound() { }

        public void Play() => SystemSounds.Heard?.Invoke(this);
    }

    public static class SystemSounds
    {
        /// <summary>The test's ear: given each sound played, as its user would hear it.</summary>
        public static Action<SystemSound> Heard { get; set; }

        public static SystemSound Asterisk { get; } = new SystemSound();
    }
}
