/*
 * Observable view model that only stores the congregation data handed to its constructor.
 */
using MicroMvvm;

namespace PublicSpeakerSharing
{
    public sealed class OtherGroupDialogViewModel : ObservableObject
    {
        private readonly CongregationDataViewModel congregationData;

        public OtherGroupDialogViewModel(CongregationDataViewModel congregationData)
        {
            this.congregationData = congregationData;
        }
    }
}
