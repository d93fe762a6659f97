/*
 * Declares an empty internal sealed class with no members.
 */
namespace PublicSpeakerSharing
{
    internal sealed class CalendarSupport
    {
    }
}
