/*
 * An empty view model that adds no properties or commands to ObservableObject.
 */
namespace PublicSpeakerSharing
{
    using MicroMvvm;



    internal sealed class PlaceholderViewModel : MicroMvvm.ObservableObject
    {
        public PlaceholderViewModel()
        {
        }
    }
}
