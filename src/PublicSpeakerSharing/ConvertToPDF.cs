using System.Collections.Generic;
using System.IO;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Writes the addresses of one territory whose visit status is among the chosen ones to a PDF:
    /// the logo when there is one, the territory title, then one line per address or, for an
    /// apartment building (address type 1), one line per apartment. With showLanguage only the
    /// addresses of the chosen language are listed. No map is drawn, online or from offline tiles.
    /// </summary>
    internal sealed class ConvertToPDF
    {
        private readonly CongregationDataViewModel appContext;

        public ConvertToPDF(CongregationDataViewModel appContext)
        {
            this.appContext = appContext;
        }

        /// <summary>
        /// Returns the path written, or an empty string when the file could not be saved.
        /// </summary>
        public string ConvertToPdf(List<AddressVisitStatuses> types, IEnumerable<TerritoryAddress> addresses, Territory territory, string filePath, bool online, string offlineTileOptions, byte[] logo, bool showLanguage, List<Language> languages, int languageIndex)
        {
            int languageId = languages.ElementAtOrDefault(languageIndex)?.ID ?? 0;
            Document document = new Document();
            Section section = document.AddSection();
            if (logo != null && logo.Length > 0)
            {
                section.AddParagraph().AppendPicture(System.Drawing.Image.FromStream(new MemoryStream(logo)));
            }

            section.AddParagraph().AppendText(appContext.CongregationLanguageUI.Territory + " " + appContext.GetDbTerritoryDisplayNumberById(0, territory));
            foreach (TerritoryAddress address in HelperMethods.OrderAddressesForTerritory(addresses.Where(a => a.TerritoryID == territory.ID && (!showLanguage || a.LanguageID == languageId)), appContext.CongregationTerritory))
            {
                if (address.AddressType != 1)
                {
                    if (types.Contains((AddressVisitStatuses)address.Status))
                    {
                        section.AddParagraph().AppendText(HelperMethods.FormatAddress(appContext, address, string.Empty, true, true, false, true, true, string.Empty));
                    }
                }
                else
                {
                    foreach (TerritoryAddressApartment apartment in HelperMethods.OrderApartments(appContext.TerritoryAddressApartmentsList.Where(a => a.TerritoryAddressID == address.ID && types.Contains((AddressVisitStatuses)a.Status))))
                    {
                        section.AddParagraph().AppendText(HelperMethods.FormatAddress(appContext, address, apartment.Number, true, true, false, false, false, string.Empty));
                    }
                }
            }

            return document.SaveToFile(filePath, FileFormat.PDF) ? filePath : string.Empty;
        }
    }
}
