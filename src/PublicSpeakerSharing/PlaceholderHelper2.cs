/*
 * Declares an internal sealed class that has only an empty public constructor.
 */
namespace PublicSpeakerSharing
{
    internal sealed class PlaceholderHelper2
    {
        public PlaceholderHelper2()
        {
        }
    }
}
