using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using NWS_Desktop.Models;
using static NWS_Desktop.UI_Objects.ProgramConstants;

#pragma warning disable IDE0079
#pragma warning disable CA1416

/// <summary>
/// Builds new addresses in a territory from map placemarks and returns a text log of every result.
/// </summary>
internal sealed class TerritoryAddressImporter
{
    public static string BuildImportReport(string inFileName, CongregationDataViewModel programData, NWS_Desktop.Models.Territory selectedTerritory)
    {
        string returnErrors = DateTime.Now.ToString(StringResolver.GetString(-280912567)) + StringResolver.GetString(-280979721) + MAJOR_VERSION + StringResolver.GetString(-280913476) + MINOR_VERSION + Environment.NewLine;
        NWS_Desktop.Models.Territory territory = selectedTerritory;

        // With no territory nothing is read, and the log holds only the header line plus this
        // message.
        if (territory == null)
        {
            returnErrors += StringResolver.GetString(-280979913);
            return returnErrors;
        }

        try
        {
            XNamespace kmlNamespace = StringResolver.GetString(-280958262);

            XDocument xDoc = XDocument.Load(inFileName);

            List<XElement> placemarkElements;
            // Placemarks may sit directly under the document or one container level deeper; the
            // first level is used when it holds any.
            if (xDoc.Element(kmlNamespace + StringResolver.GetString(-280979843)).Element(kmlNamespace + StringResolver.GetString(-280979897)).Elements(kmlNamespace + StringResolver.GetString(-280958415)).Any())
            {
                // Only placemarks with a child of this geometry kind are kept; others are skipped
                // silently.
                placemarkElements = xDoc.Element(kmlNamespace + StringResolver.GetString(-280979843)).Element(kmlNamespace + StringResolver.GetString(-280979897)).Elements(kmlNamespace + StringResolver.GetString(-280958415)).Where(_ => _.Elements(kmlNamespace + StringResolver.GetString(-280958193)).Any()).ToList();
            }
            else
            {
                placemarkElements = xDoc.Element(kmlNamespace + StringResolver.GetString(-280979843)).Element(kmlNamespace + StringResolver.GetString(-280979897)).Elements(kmlNamespace + StringResolver.GetString(-280979884)).Elements(kmlNamespace + StringResolver.GetString(-280958415)).Where(_ => _.Elements(kmlNamespace + StringResolver.GetString(-280958193)).Any()).ToList();
            }

            if (placemarkElements.Count == 0)
            {
                returnErrors += StringResolver.GetString(-280979877) + Environment.NewLine;
            }

            foreach (var currentElement in placemarkElements)
            {
                string inNumber = string.Empty;
                string poState = string.Empty;
                string jiSuburb = string.Empty;
                string inStreet = string.Empty;
                string ioPostCode = string.Empty;

                // Element() returns null when this child is missing, so the .Value read throws and
                // the outer catch ends the whole import.
                string ffaddress = currentElement.Element(kmlNamespace + StringResolver.GetString(-280940588)).Value;

                // Split on single spaces: number, two street words, suburb, postcode, state.
                // Example: "12 Main Rd Springfield 4000 QLD" gives number 12, street "Main Rd",
                // suburb Springfield. Extra words past the sixth are dropped, and double spaces
                // shift every later field.
                string[] splitAddress = ffaddress.Split(' ');

                if (splitAddress.Length >= 1)
                {
                    inNumber = splitAddress[0];
                }

                if (splitAddress.Length >= 2)
                {
                    inStreet = splitAddress[1];
                }

                if (splitAddress.Length >= 3)
                {
                    inStreet = inStreet + StringResolver.GetString(-280913476) + splitAddress[2];
                }

                if (splitAddress.Length >= 4)
                {
                    jiSuburb = splitAddress[3];
                }

                if (splitAddress.Length >= 5)
                {
                    ioPostCode = splitAddress[4];
                }

                if (splitAddress.Length >= 6)
                {
                    poState = splitAddress[5];
                }

                double latitude = 0;
                double longitude = 0;

                if (currentElement.Elements(kmlNamespace + StringResolver.GetString(-280958193)).Elements(kmlNamespace + StringResolver.GetString(-280958376)).Any())
                {
                    var blueCircleElement = currentElement.Elements(kmlNamespace + StringResolver.GetString(-280958193)).Elements(kmlNamespace + StringResolver.GetString(-280958376));

                    // With several coordinate nodes the last one wins. Coordinates are ordered
                    // longitude then latitude.
                    foreach (var blueCircleElementCurrent in blueCircleElement)
                    {
                        string coordinates = blueCircleElementCurrent.Value;
                        string[] coordinateParts = coordinates.Split(',');
                        if (coordinateParts.Length > 1)
                        {
                            double.TryParse(coordinateParts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude);
                            double.TryParse(coordinateParts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude);
                        }
                    }
                }

                // Only non-Gold installs hit the total cap; each skipped placemark adds one line
                // to the log.
                if (programData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.CongregationGold && programData.TerritoryAddressesList.Count >= TRIAL_PERIOD_MAX_ADDRESSES)
                {
                    returnErrors += StringResolver.GetString(-280981020) + programData.ProgramUI.FeatureAvailableInCongregationGold + Environment.NewLine;
                    continue;
                }

                // Uses > rather than >=, so a territory already at the limit still takes one more
                // address.
                if (programData.TerritoryAddressesList.Count(_ => _.TerritoryID == territory.ID) > MAX_ADDRESSES_PER_TERRITORY)
                {
                    returnErrors += StringResolver.GetString(-280981020) + programData.ProgramUI.TerritoryExceedAddressLimit + Environment.NewLine;
                    continue;
                }

                // Counts apartments too, so a territory full of apartments refuses addresses even
                // under the address limit.
                if (programData.TerritoryAddressesList.Count(_ => _.TerritoryID == territory.ID) + programData.TerritoryAddressApartments.Count(_ => _.TerritoryID == territory.ID) > MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                {
                    returnErrors += StringResolver.GetString(-280981020) + programData.ProgramUI.TerritoryExceedAddressAndApartmentLimit + Environment.NewLine;
                    continue;
                }

                var newAddress = new TerritoryAddress
                {
                    ID = programData.GenerateUniqueAddressId(),
                    TerritoryID = territory.ID,
                    Number = inNumber,
                    Street = inStreet,
                    Suburb = jiSuburb,
                    PostalCode = ioPostCode,
                    State = poState
                };

                // A zero coordinate, whether failed parsing or a real zero, leaves the position
                // unset.
                if (latitude != 0 && longitude != 0)
                {
                    newAddress.Latitude = latitude;
                    newAddress.Longitude = longitude;
                }

                returnErrors += StringResolver.GetString(-280952866) + newAddress.LogAddress + Environment.NewLine;
                // Each address is saved right away, so on a later failure earlier placemarks stay
                // imported.
                programData.UpdateAddress(newAddress, false, false);
            }
        }
        catch (System.IO.IOException)
        {
            returnErrors += Environment.NewLine + StringResolver.GetString(-280981036) + Environment.NewLine + StringResolver.GetString(-280979636);
        }
        catch (Exception ex)
        {
            returnErrors += StringResolver.GetString(-280981239) + Environment.NewLine + ex.ToString();
        }

        return returnErrors;
    }
}
