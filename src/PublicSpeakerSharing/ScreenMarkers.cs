namespace PublicSpeakerSharing
{
    /// <summary>
    /// Screens of the main view model that hold no state of their own: each one only selects the
    /// view shown for it, and the view binds to its parent screen (as PlaceholderHelper2 and
    /// EmptyMarker do for the other sub-views).
    /// </summary>
    internal sealed class GettingStartedPageViewModel { }

    internal sealed class BindableModel { }

    internal sealed class UnusedPlaceholder { }

    internal sealed class UnusedPlaceholderTwo { }

    internal sealed class PlaceholderDialog { }

    internal sealed class SpiritualInformationViewModel { }

    internal sealed class PlaceholderType { }

    internal sealed class PublisherRecordViewModel { }

    internal sealed class CombinedTalksViewModel { }

    internal sealed class PlaceholderHelper3 { }
}
