/*
 * Tracks a bindable loading flag and can raise it for five seconds before clearing it.
 */
namespace PublicSpeakerSharing
{
    using MicroMvvm;
    using System.Threading.Tasks;

    public sealed class LoadingViewModel :
        ObservableObject
    {
        private bool loading;
        public bool Loading
        {
            get
            {
                return loading;
            }
            set
            {
                // Notification fires only on an actual change.
                if (loading != value)
                {
                    loading = value;
                    RaisePropertyChanged(StringResolver.GetString(-280667936));
                }
            }
        }
        /// <summary>
        /// Being async void, callers cannot await this, and an earlier call may clear the flag
        /// during a later call's wait.
        /// </summary>
        public async void ClearLoadingAfterDelay()
        {
            Loading = true;
            await Task.Delay(5000);
            Loading = false;
        }
    }
}
