/*
 * One congregation with its circuit, name and public speaker count. Only IsSelected raises
 * property-changed, so a bound selection list reflects toggles while the other values stay fixed
 * for display.
 */
using MicroMvvm;

namespace NWS_Desktop.Models
{
    public class PublicSpeakerCongregationFromKHS : ObservableObject
    {
        public string CongregationID { get; set; }        
        public string CircuitName { get; set; }
        public string CongregationName { get; set; }
        public int PublicSpeakersCount { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged();
                }
            }
        }
        private bool _isSelected;
    }
}
