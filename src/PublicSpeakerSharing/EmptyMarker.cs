/*
 * Declares an empty internal class with only a public parameterless constructor.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed class EmptyMarker
    {
        public EmptyMarker() { }
    }
}
