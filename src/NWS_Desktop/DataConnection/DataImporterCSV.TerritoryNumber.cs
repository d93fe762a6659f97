using CsvHelper;
using CsvHelper.Configuration;
using Google.Cloud.Firestore;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    internal static partial class DataImporterCSV
    {
        /// <summary>
        /// Parses a territory code that can be either:
        /// - Numeric: "16"
        /// - Prefixed: "RR-16" or "REG-17" or "OUT-18" etc.
        /// </summary>
        private static bool TryParseTerritoryNumber(string territoryNumberRaw, out int territoryNumber, out string territoryCategoryCode, out string territorySuffix)
        {
            // The out values are reset first so every early false return leaves them at 0 and
            // empty.
            territoryNumber = 0;
            territoryCategoryCode = "";
            territorySuffix = "";

            if (string.IsNullOrWhiteSpace(territoryNumberRaw))
                return false;

            string value = territoryNumberRaw.Trim();

            // Fast path, plain integer.
            if (int.TryParse(value, out territoryNumber))
                return territoryNumber > 0;

            // Support either:
            // - PREFIX-NUMBER
            // - PREFIX-NUMBER-SUFFIX (e.g., REG-37-TAL)
            var parts = value.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts == null || parts.Length == 0)
                return false;

            // Trim each part.
            string[] normalized = new string[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                normalized[i] = (parts[i] ?? "").Trim();

            int numberIndex = 0;

            // When the first chunk is numeric, the category stays empty and every following chunk
            // becomes suffix, so "16-A" yields number 16 with suffix "A".
            if (!int.TryParse(normalized[0], out territoryNumber))
            {
                // First chunk is assumed to be the category prefix.
                territoryCategoryCode = normalized[0];
                numberIndex = 1;

                // A prefix with no number after it, as in "RR" or "RR-X", is rejected here, and
                // territoryNumber is left at 0.
                if (normalized.Length <= 1 || !int.TryParse(normalized[1], out territoryNumber))
                    return false;
            }

            // Optional suffix, captured from remaining dash-separated chunks.
            if (normalized.Length > numberIndex + 1)
            {
                string suffix = "";
                // Inner dashes are restored, so "REG-37-TAL-2" gives suffix "TAL-2"; empty chunks
                // from doubled dashes were dropped by the split and leave no empty segment.
                for (int i = numberIndex + 1; i < normalized.Length; i++)
                {
                    if (suffix.Length > 0)
                        suffix += "-";
                    suffix += normalized[i];
                }

                territorySuffix = suffix;
            }

            // A zero or negative number still returns false, although the category and suffix stay
            // filled in.
            return territoryNumber > 0;
        }
    }
}
