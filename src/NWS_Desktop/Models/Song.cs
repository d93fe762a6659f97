/*
 * Song read from JSON as a number string and a title; Number turns that string into an int,
 * accepting Persian and Arabic-Indic digits, and writes ints back as invariant text.
 */
using MicroMvvm;
using Newtonsoft.Json;
using System;

namespace NWS_Desktop.Models
{
    public class Song : ObservableObject
    {
        private string numberText = string.Empty;
        [JsonProperty("number")]
        public string NumberText
        {
            get { return numberText; }
            set { numberText = value; }
        }

        private string title = string.Empty;
        [JsonProperty("title")]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        [JsonIgnore]
        public int Number
        {
            get
            {
                if (string.IsNullOrWhiteSpace(NumberText))
                    return 0;

                // Digits are mapped to ASCII before parsing because int.TryParse recognises only
                // ASCII digits; Persian one and two thus parse as 12, while text with letters such
                // as "12a" falls back to 0.
                string normalized = NormalizeDigits(NumberText.Trim());

                return int.TryParse(normalized, System.Globalization.NumberStyles.Integer,
                                    System.Globalization.CultureInfo.InvariantCulture,
                                    out var n) ? n : 0;
            }
            set { NumberText = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        }

        private static string NormalizeDigits(string s)
        {
            var chars = s.ToCharArray();

            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = MapDigitToAscii(chars[i]);
            }

            return new string(chars);
        }

        /// <summary>
        /// Each range check subtracts that script's zero to get the digit's value and adds it to
        /// '0'; any other character, ASCII digits included, comes back unchanged.
        /// </summary>
        internal static char MapDigitToAscii(char c)
        {
            // Persian ۰-۹
            if (c >= '۰' && c <= '۹')
                return (char)('0' + (c - '۰'));

            // Arabic ٠-٩
            if (c >= '٠' && c <= '٩')
                return (char)('0' + (c - '٠'));

            return c;
        }
    }
}
