/*
 * Plain record of one device belonging to a shared person, with its name, a mobile flag, two
 * version parts and an expiry date; DisplayVersion is its only derived value.
 */
using System;

namespace NWS_Desktop.Models
{
    public class SharedPersonDevice
    {
        private string name = string.Empty;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private bool isMobile;
        public bool IsMobile
        {
            get { return isMobile; }
            set { isMobile = value; }
        }

        private string majorVersion = string.Empty;
        public string MajorVersion
        {
            get { return majorVersion; }
            set { majorVersion = value; }
        }

        private string minorVersion = string.Empty;
        public string MinorVersion
        {
            get { return minorVersion; }
            set { minorVersion = value; }
        }

        private DateTime expiryDate;
        public DateTime ExpiryDate
        {
            get { return expiryDate; }
            set { expiryDate = value; }
        }

        public string DisplayVersion
        {
            get
            {
                // Both parts must be non-empty to be joined: major "3" and minor "7" give "3.7",
                // while an empty minor gives an empty string rather than "3.".
                if (MajorVersion != string.Empty && MinorVersion != string.Empty)
                    return MajorVersion + "." + MinorVersion;
                else
                    return string.Empty;
            }
        }
    }
}
