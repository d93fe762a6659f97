/*
 * Observable view model that stores the congregation data view model passed to its constructor in
 * a read-only field, fixed for the object's lifetime.
 */
using MicroMvvm;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    internal sealed class ProgramAwareViewModel : ObservableObject
    {
        #region Field/Property

        private readonly CongregationDataViewModel congregationData;

        #endregion

        #region Constructor

        public ProgramAwareViewModel(CongregationDataViewModel congregationData)
        {
            this.congregationData = congregationData;
        }
        #endregion
    }
}
