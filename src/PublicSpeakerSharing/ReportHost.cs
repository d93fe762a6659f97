/*
 * Declares an empty internal ReportHost class with a parameterless constructor.
 */
namespace PublicSpeakerSharing
{
    internal sealed class ReportHost
    {
        public ReportHost()
        {
        }
    }
}
