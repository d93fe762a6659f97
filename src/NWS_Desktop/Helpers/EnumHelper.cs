using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace NWS_Desktop.Helpers
{
    public static class EnumHelper
    {
        /// <summary>
        /// Every member of the enum with the text shown for it (its Description, else its name),
        /// for lists such as combo boxes.
        /// </summary>
        public static List<KeyValuePair<T, string>> GetEnumValuesAndDescriptions<T>() where T : struct, Enum
        {
            IValueConverter description = new PublicSpeakerSharing.EnumDescriptionConverter();
            return Enum.GetValues(typeof(T)).Cast<T>().Select(v => new KeyValuePair<T, string>(v, (string)description.Convert(v, typeof(string), null, null))).ToList();
        }
    }
}
