/*
 * Defines an internal class whose only member is an empty parameterless constructor.
 */
namespace PublicSpeakerSharing
{
    internal sealed class EmptyHelper
    {
        public EmptyHelper()
        {
        }
    }
}
