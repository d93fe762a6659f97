// A push-notification row; the app connector and the send screen call it PushNotificationItem.
global using PushNotificationItem = NWS_Desktop.Models.Notification;
using MicroMvvm;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// A push notification row for one person's device. PersonName, DeviceName and Result notify
    /// bindings only when their value actually changes.
    /// </summary>
    public class Notification : ObservableObject
    {
        public string PersonName
        {
            get { return _personName; }
            set
            {
                if (_personName != value)
                {
                    _personName = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// The three notifying strings start empty rather than null.
        /// </summary>
        private string _personName = "";

        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                if (_deviceName != value)
                {
                    _deviceName = value;
                    RaisePropertyChanged();
                }
            }
        }
        private string _deviceName = "";

        public string Result
        {
            get { return _result; }
            set
            {
                if (_result != value)
                {
                    _result = value;
                    RaisePropertyChanged();
                }
            }
        }
        private string _result = "";

        /// <summary>
        /// These plain auto-properties raise no change notification, so views bound to them won't
        /// refresh when they are set.
        /// </summary>
        public int ID { get; set; }
        public string DeviceToken { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
