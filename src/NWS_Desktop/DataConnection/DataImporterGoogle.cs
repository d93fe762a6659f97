/*
 * Reads KML placemarks from a file and turns them into territory boundaries or territory addresses
 * in the shared NWSDataObject, returning a text log of each step instead of letting an exception
 * escape. The boundary import either writes every usable placemark's geometry onto one selected
 * territory, or matches each placemark to a territory by the first run of digits in its name, then
 * updates that territory or creates a new one. The address import needs a selected territory: it
 * reads Point placemarks, splits each name into address fields and adds each one as a new address.
 * Both methods check registration-status and per-territory limits before each change, and skip a
 * placemark with a log line when a limit is hit.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ThinkGeo.Core;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Holds no state; each static method works directly on the data object passed in and builds
    /// its own log string.
    /// </summary>
    class DataImporterGoogle
    {
        /// <summary>
        /// With a selected territory, every placemark that has usable coordinates overwrites that
        /// same territory's boundary, so the last valid placemark in the file wins.
        /// </summary>
        public static string ImportTerritoriesFromGoogleKML(string filename, NWSDataObject _nwsDataObject, Territory selectedTerritory)
        {
            // Matches runs of two or more spaces, which are deleted outright, not collapsed. This
            // strips the indentation KML files put around coordinate text, while the single spaces
            // between tuples are kept.
            Regex regex = new Regex(@"[ ]{2,}");
            string log = DateTime.Now.ToString("yyyy-MM-dd") + " Import Territories from Google KML - Import Log" + " " + ProgramConstants.MAJOR_VERSION + " " + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;
            if (selectedTerritory != null)
                log += "Selected Territory: " + _nwsDataObject.GetTerritoryCodeAndName(selectedTerritory.ID, null) + Environment.NewLine + Environment.NewLine;
            else
                log += "No Territory Selected. Attempting to find Territories using Territory Type and Territory Number." + Environment.NewLine + Environment.NewLine;
            try
            {
                // KML 2.2 namespace; elements written without it do not match, and the file then
                // reports zero placemarks.
                XNamespace ns = "http://www.opengis.net/kml/2.2";
                XDocument kmlFile = XDocument.Load(filename);
                // Descendants finds Placemarks at any depth, including inside folders. The query
                // is lazy, so Count() and the foreach each walk the document.
                var pMarks = kmlFile.Descendants(ns + "Placemark");
                if (pMarks.Count() == 0)
                {
                    log += " - No Territories found in KML file. <Placemark> Element not found, or count is 0." + Environment.NewLine;
                    return log;
                }
                // Fallback numbers for placemarks whose name gives no usable number; it advances
                // only when used. Example: names "Area", "T12", "Park" become numbers 1, 12, 2.
                int counter = 1;
                foreach (var placemarkElement in pMarks)
                {
                    Territory newTerritory = null;
                    var idNumberOnly = 0;

                    // Names are parsed only when no territory is selected; otherwise idNumberOnly
                    // comes from the counter and is used just in log lines.
                    if (selectedTerritory == null)
                    {
                        var idName = placemarkElement.Element(ns + "name");
                        if (idName != null)
                        {
                            // Takes the first digit run, so "Territory 07-B" yields 7. A zero, or
                            // a run too long for Int32 (TryParse fails and leaves 0), falls
                            // through to the counter.
                            Match match = Regex.Match(idName.Value, @"\d+");
                            if (match.Success)
                                Int32.TryParse(match.Value, out idNumberOnly);
                        }
                    }

                    if (idNumberOnly == 0)
                    {
                        idNumberOnly = counter;
                        counter++;
                    }

                    // Only the first coordinates element under the placemark is used; any further
                    // rings or geometries are ignored.
                    var coordinates = placemarkElement.Descendants(ns + "coordinates").FirstOrDefault();
                    if (coordinates == null)
                    {                        
                        log += " - Could not add Territory. <coordinates> Element not found, or count is 0." + Environment.NewLine;
                        continue;
                    }

                    // The territory-count caps are tested before any lookup by number, so once the
                    // list is at its cap, placemarks that would only update an existing territory
                    // are skipped too.
                    if (selectedTerritory == null)
                    {

                        //program status maximum territories check
                        if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && _nwsDataObject.TerritoriesList.Count() >= 100)
                        {
                            // Individual status stops at 100 territories, CongregationSilver at
                            // 500, and every status at 1000.
                            log += " - Could not Import Territory. " + _nwsDataObject.ProgramUI.FeatureExceeded100Territories + Environment.NewLine;
                            continue;
                        }
                        else if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.CongregationSilver && _nwsDataObject.TerritoriesList.Count() >= 500)
                        {
                            log += " - Could not Import Territory. " + _nwsDataObject.ProgramUI.FeatureExceeded500Territories + Environment.NewLine;
                            continue;
                        }
                        else if (_nwsDataObject.TerritoriesList.Count() >= 1000)
                        {
                            log += " - Could not Import Territory. " + _nwsDataObject.ProgramUI.FeatureExceeded1000Territories + Environment.NewLine;
                            continue;
                        }

                        //create a new territory if not selected territory
                        newTerritory = new Territory() { ID = _nwsDataObject.TerritoriesNextID(), Number = idNumberOnly };
                    }

                    //remove runs of multiple spaces
                    string myCoords = regex.Replace(coordinates.Value.ToString(), "");
                    //trim end of lines from each coordinate group
                    myCoords = myCoords.TrimStart('\n').TrimStart('\r').Replace("\t", "").Replace(",0 ", "@").Replace(",1 ", "@").Replace(",2 ", "@").Replace(",0\n", "@").Replace(",1\n", "@").Replace(",2\n", "@").Replace(",0\r", "@").Replace(",1\r", "@").Replace(",2\r", "@").Replace(",", " ").Replace("@", ",").TrimEnd('\r').TrimEnd('\n').TrimEnd(',');

                    //remove empty lines
                    string newCoordString = "";
                    // The replacements above turn KML "lon,lat,alt" tuples with altitude 0, 1 or 2
                    // into WKT "lon lat" pairs separated by commas. Example: "-1.5,52.1,0
                    // -1.6,52.2,0" becomes "-1.5 52.1,-1.6 52.2". This loop joins the remaining
                    // lines into one string and adds a comma wherever only a line break separated
                    // two pieces.
                    using (StringReader reader = new StringReader(myCoords))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (!line.EndsWith(","))
                                line = line + ",";
                            newCoordString = newCoordString + line;
                        }
                    }
                    // Trailing commas are trimmed so the point list ends on a pair before it goes
                    // inside POLYGON((...)).
                    myCoords = newCoordString.TrimEnd(',');
                    if (!string.IsNullOrWhiteSpace(myCoords))
                        myCoords = "POLYGON((" + myCoords + "))";

                    // Outside CongregationGold, the count of territories that already have a
                    // MapPolygon is capped. This applies even when the placemark would only
                    // replace the boundary of a territory that already has one.
                    if (_nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold)
                    {
                        //program status maximum boundaries check
                        if (_nwsDataObject.TerritoriesList.Where(x => !string.IsNullOrWhiteSpace(x.MapPolygon)).Count() >= ProgramConstants.TRIAL_PERIOD_MAX_BOUNDARIES)
                        {
                            log += " - Could not Import Territory: " + idNumberOnly.ToString() + ", " + _nwsDataObject.ProgramUI.FeatureAvailableInCongregationGold + Environment.NewLine;
                            continue;
                        }
                    }

                    //if mapPolygon is populated, import it to new or existing territory
                    if (!string.IsNullOrWhiteSpace(myCoords))
                    {
                        //make sure polygon is valid
                        try
                        {
                            // Parsing the WKT here is what checks the polygon; malformed text
                            // throws and lands in the catch below, which logs the coordinate
                            // string.
                            Feature polygon = new Feature(myCoords, "ID");

                            //if a territory is selected, update it; otherwise match the territory by number
                            if (selectedTerritory != null)
                            {
                                // MapPolygon is stored reprojected from decimal degrees to meters.
                                // The GeoJSON and the centre point come from the unprojected
                                // feature, so the centre stays in degrees (Y is latitude, X is
                                // longitude).
                                string mapPolyonWkt = HelperMethods.ReprojectFeatureDecimalDegreesToMeters(polygon).GetWellKnownText();
                                string geojson = HelperMethods.GetFormattedGeoJson(polygon.GetGeoJson());
                                double newMidLat = polygon.GetShape().GetCenterPoint().Y;
                                double newMidLon = polygon.GetShape().GetCenterPoint().X;
                                log += " - Updating selected Territory: " + _nwsDataObject.GetTerritoryCodeAndName(0, selectedTerritory) + ", Boundary: " + mapPolyonWkt + Environment.NewLine;
                                selectedTerritory.GeoJson = geojson;
                                selectedTerritory.MapPolygon = mapPolyonWkt;
                                selectedTerritory.CenterLatitude = newMidLat;
                                selectedTerritory.CenterLongitude = newMidLon;
                                // continue skips the "MapPolygon not found" line at the end of the
                                // loop.
                                continue;
                            }
                            else
                            {
                                // newTerritory is never null here because the no-selection branch
                                // created it. If several territories share the number, the first
                                // one in the list is updated.
                                Territory existingTerritintoryByNumber = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.Number == newTerritory.Number);

                                string mapPolyonWkt = HelperMethods.ReprojectFeatureDecimalDegreesToMeters(polygon).GetWellKnownText();
                                string geojson = HelperMethods.GetFormattedGeoJson(polygon.GetGeoJson());
                                double newMidLat = polygon.GetShape().GetCenterPoint().Y;
                                double newMidLon = polygon.GetShape().GetCenterPoint().X;
                                if (existingTerritintoryByNumber != null)
                                {
                                    log += " - Updating existing Territory: " + _nwsDataObject.GetTerritoryCodeAndName(0, existingTerritintoryByNumber) + ", Boundary: " + mapPolyonWkt + Environment.NewLine;
                                    existingTerritintoryByNumber.GeoJson = geojson;
                                    existingTerritintoryByNumber.MapPolygon = mapPolyonWkt;
                                    existingTerritintoryByNumber.CenterLatitude = newMidLat;
                                    existingTerritintoryByNumber.CenterLongitude = newMidLon;
                                }
                                else
                                {
                                    log += " + Creating new Territory: " + idNumberOnly.ToString() + ", Boundary: " + mapPolyonWkt + Environment.NewLine;
                                    newTerritory.GeoJson = geojson;
                                    newTerritory.MapPolygon = mapPolyonWkt;
                                    newTerritory.CenterLatitude = newMidLat;
                                    newTerritory.CenterLongitude = newMidLon;
                                    // A new territory is added only after its geometry parsed.
                                    // Placemarks that fail earlier never reach the list, even
                                    // though an ID was already requested for them.
                                    _nwsDataObject.AddUpdateTerritory(newTerritory, false);
                                }
                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            log += " - Could not add Territory Number: " + idNumberOnly.ToString() + ". MapPolygon contains an error. MapPolygon: " + myCoords + Environment.NewLine;
                            log += "   Error" + Environment.NewLine + ex.ToString() + Environment.NewLine + Environment.NewLine;
                            continue;
                        }
                    }
                    // Reached only when the coordinate text was empty after cleanup.
                    log += " - Could not add Territory. MapPolygon not found." + Environment.NewLine;
                }
            }
            catch (System.IO.IOException)
            {
                // Loading the file comes before any territory is touched, so an IOException from
                // the load means nothing was imported.
                log += Environment.NewLine + "Import Territories from GoogleKML - IOERROR" + Environment.NewLine + "KML File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                // Changes made to territories before the failure stay applied; the log ends with
                // the full exception text.
                log += "ImportTerritoriesFromGoogleKML() Error" + Environment.NewLine + ex.ToString();
            }
            return log;
        }

        /// <summary>
        /// Without a selected territory it returns at once. Each Point placemark becomes a new
        /// address, with no check against addresses already in the territory.
        /// </summary>
        public static string ImportTerritoryAddressesFromGoogleKML(string filename, NWSDataObject _nwsDataObject, Territory selectedTerritory)
        {
            string log = DateTime.Now.ToString("yyyy-MM-dd") + " Import Territory Addresses from Google KML - Import Log" + " " + ProgramConstants.MAJOR_VERSION + " " + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;
            if (selectedTerritory == null)
            {
                log += " Cannot import Territory Addresses. Selected Territory is null.";
                return log;
            }
            try
            {
                XNamespace ns = "http://www.opengis.net/kml/2.2";
                XDocument kmlFile = XDocument.Load(filename);
                List<XElement> pMarks;

                // Placemarks directly under Document are used if there are any; otherwise those in
                // Document's first Folder. A missing kml, Document or Folder element throws, and
                // the general catch logs it. Only placemarks with a Point child are kept.
                if (kmlFile.Element(ns + "kml").Element(ns + "Document").Elements(ns + "Placemark").Any())
                {
                    pMarks = kmlFile.Element(ns + "kml").Element(ns + "Document").Elements(ns + "Placemark").Where(x => x.Elements(ns + "Point").Any()).ToList();
                }
                else
                {
                    pMarks = kmlFile.Element(ns + "kml").Element(ns + "Document").Element(ns + "Folder").Elements(ns + "Placemark").Where(x => x.Elements(ns + "Point").Any()).ToList();
                }

                // With an empty list the loop simply does nothing and the log notes it.
                if (pMarks.Count() == 0)
                    log += " - No Territories found in KML file. <Placemark> count is 0." + Environment.NewLine;

                foreach (var placemarkElement in pMarks)
                {
                    // The name is split on single spaces. Example: "12 High Street Springfield
                    // 4000 QLD" gives number 12, street "High Street", suburb Springfield, postal
                    // code 4000, state QLD. Words past the sixth are dropped, double spaces yield
                    // empty parts that shift later fields, and a missing name element throws,
                    // ending the whole import.
                    var addressParts = placemarkElement.Element(ns + "name").Value.Split(' ');
                    string number = "";
                    string street = "";
                    string suburb = "";
                    string postalcode = "";
                    string state = "";

                    if (addressParts.Any())
                        number = addressParts[0];

                    if (addressParts.Length > 1)
                        street = addressParts[1];

                    if (addressParts.Length > 2)
                        street = street + " " + addressParts[2];

                    if (addressParts.Length > 3)
                        suburb = addressParts[3];

                    if (addressParts.Length > 4)
                        postalcode = addressParts[4];

                    if (addressParts.Length > 5)
                        state = addressParts[5];

                    // Zero marks "no coordinates", which the check before the address is created
                    // relies on.
                    double lat = 0;
                    double lon = 0;
                    if (placemarkElement.Elements(ns + "Point").Elements(ns + "coordinates").Any())
                    {
                        var coordinates = placemarkElement.Elements(ns + "Point").Elements(ns + "coordinates");
                        // If there are several coordinates elements, the last one parsed wins. KML
                        // order is lon,lat[,alt], so index 1 is latitude; a failed parse sets that
                        // value to 0.
                        foreach (var pointElement in coordinates)
                        {
                            string[] latlon = pointElement.Value.Split(',');
                            if (latlon.Length > 1)
                            {
                                double.TryParse(latlon[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
                                double.TryParse(latlon[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
                            }
                        }
                    }

                    //program status trial version check
                    if (_nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold && _nwsDataObject.TerritoryAddressesList.Count() >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                    {
                        // Outside CongregationGold, the total address count across all territories
                        // is capped at TRIAL_PERIOD_MAX_ADDRESSES; each remaining placemark is
                        // then skipped with its own log line.
                        log += " - Could not import Territory Addresses: " + _nwsDataObject.ProgramUI.FeatureAvailableInCongregationGold + Environment.NewLine;
                        continue;
                    }

                    //enforce a limit of addresses per territory
                    if (_nwsDataObject.TerritoryAddressesList.Count(x => x.TerritoryID.Equals(selectedTerritory.ID)) > ProgramConstants.MAX_ADDRESSES_PER_TERRITORY)
                    {
                        // Counts only the addresses belonging to the selected territory, and is
                        // re-evaluated for each placemark.
                        log += " - Could not import Territory Addresses: " + _nwsDataObject.ProgramUI.TerritoryExceedAddressLimit + Environment.NewLine;
                        continue;
                    }

                    //enforce a limit of addresses and apartments per territory
                    if (_nwsDataObject.TerritoryAddressesList.Count(x => x.TerritoryID.Equals(selectedTerritory.ID)) + _nwsDataObject.TerritoryAddressApartments.Count(x => x.TerritoryID.Equals(selectedTerritory.ID)) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                    {
                        // This limit adds the selected territory's apartments to its address
                        // count.
                        log += " - Could not import Territory Addresses: " + _nwsDataObject.ProgramUI.TerritoryExceedAddressAndApartmentLimit + Environment.NewLine;
                        continue;
                    }

                    // Each placemark always yields a new address with a freshly generated ID,
                    // filled from the split name fields.
                    TerritoryAddress newAddress = new TerritoryAddress()
                    {
                        ID = _nwsDataObject.GenerateUniqueAddressId(),
                        TerritoryID = selectedTerritory.ID,
                        Number = number,
                        Street = street,
                        Suburb = suburb,
                        PostalCode = postalcode,
                        State = state,
                    };

                    // Both values must be non-zero, so a point lying exactly on the equator or the
                    // prime meridian is stored without coordinates.
                    if (lat != 0 && lon != 0)
                    {
                        newAddress.Latitude = lat;
                        newAddress.Longitude = lon;
                    }

                    log += " + Adding new Territory Address: " + newAddress.LogAddress + Environment.NewLine;
                    _nwsDataObject.AddUpdateTerritoryAddress(newAddress, false, false);
                }
            }
            catch (System.IO.IOException)
            {
                // This IOException path is reached from loading the file, before any address is
                // added.
                log += Environment.NewLine + "Import Territory Addresses from Google KML - IOERROR" + Environment.NewLine + "KML File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                // Addresses added before the failure stay in the data object; the log ends with
                // the exception text.
                log += "ImportTerritoryAddressesFromGoogleKML() Error" + Environment.NewLine + ex.ToString();
            }
            return log;
        }
    }
}
