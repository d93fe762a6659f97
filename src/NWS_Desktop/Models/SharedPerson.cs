/*
 * Observable model of one person that data is shared with: an email, UserAccess rights, a
 * remote-delete flag and the devices they use. Only Email, UserAccess, RemotelyDeleteData and
 * IsUnmatched raise change events; the other setters store silently. ExpiryDate, IsUnmatched,
 * Devices, FullNameReverse and the two computed properties carry JsonIgnore and are left out of
 * serialized output. CongregationAdministrator and LastConnected are worked out from UserAccess
 * and Devices each time they are read.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.Models
{
    public class SharedPerson : ObservableObject
    {
        private int id;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private DateTime? expiryDate;
        [JsonIgnore]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set { expiryDate = value; }
        }

        private string email = string.Empty;
        public string Email
        {
            get { return email; }
            set
            {
                if (email != value)
                {
                    email = value;
                    RaisePropertyChanged(nameof(Email));
                }
            }
        }

        private UserAccess userAccess = new UserAccess();
        public UserAccess UserAccess
        {
            get { return userAccess; }
            set
            {
                if (userAccess != value)
                {
                    userAccess = value;
                    RaisePropertyChanged(nameof(UserAccess));
                    // CongregationAdministrator is derived from UserAccess, so replacing the
                    // object must announce it too; editing CongregationAdministration inside the
                    // same UserAccess object raises nothing here.
                    RaisePropertyChanged(nameof(CongregationAdministrator));
                }
            }
        }

        private bool remotelyDeleteData;
        public bool RemotelyDeleteData
        {
            get { return remotelyDeleteData; }
            set
            {
                if (remotelyDeleteData != value)
                {
                    remotelyDeleteData = value;
                    RaisePropertyChanged(nameof(RemotelyDeleteData));
                }
            }
        }

        private bool isUnmatched;
        [JsonIgnore]
        public bool IsUnmatched
        {
            get { return isUnmatched; }
            set
            {
                if (isUnmatched != value)
                {
                    isUnmatched = value;
                    RaisePropertyChanged(nameof(IsUnmatched));
                }
            }
        }

        private bool firstConnect;
        public bool FirstConnect
        {
            get { return firstConnect; }
            set { firstConnect = value; }
        }

        private List<SharedPersonDevice> devices = [];
        [JsonIgnore]
        public List<SharedPersonDevice> Devices
        {
            get { return devices; }
            set { devices = value; }
        }

        /// <summary>
        /// Returns the date of the most recent connection
        /// </summary>
        [JsonIgnore]
        public DateTime? LastConnected
        {
            get
            {
                // The cast to DateTime? makes Max return null instead of throwing when the list is
                // empty or no device passes HasValidExpiryDate; a null Devices list also ends in
                // null, because ?. skips the whole chain.
                var latestDate = Devices?.Where(a => HelperMethods.HasValidExpiryDate(a.ExpiryDate))
                    .Select(a => (DateTime?)a.ExpiryDate).Max();

                if (latestDate is null)
                    return null;

                // The latest valid expiry is moved back by DATA_EXPIRY_DAYS_APP_PERSON_DEVICE days
                // to give the connection date.
                return latestDate.Value.AddDays(-ProgramConstants.DATA_EXPIRY_DAYS_APP_PERSON_DEVICE);
            }
        }

        [JsonIgnore]
        public bool CongregationAdministrator
        {
            // True only when UserAccess exists and its CongregationAdministration level is exactly
            // Edit; any other level, or a null UserAccess, gives false.
            get { return UserAccess != null && UserAccess.CongregationAdministration == ViewAccessTypes.Edit; }
        }

        private string fullNameReverse;
        [JsonIgnore]
        public string FullNameReverse
        {
            get { return fullNameReverse; }
            set { fullNameReverse = value; }
        }
    }
}
