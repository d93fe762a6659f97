/*
 * Declares an internal type with no state and an empty constructor.
 */
namespace PublicSpeakerSharing {
    internal sealed class EmptyHolder {
        
        public EmptyHolder() {
        }
    }
}
