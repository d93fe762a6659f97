/*
 * Imports territories from a CSV file into the in-memory data object one row at a time, and
 * returns a text log of what each row did. A row is processed only when it yields a positive
 * territory number, and limits tied to the registration status stop further rows once the
 * territory count is reached. The row's category and area are looked up and created when absent,
 * then optional columns fill in type, suffix, links, notes and boundary. The result either updates
 * a matching territory or is added as new, and any exception ends the import with its message in
 * the log.
 */
using CsvHelper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.DataConnection
{
    static partial class DataImporterCSV
    {


        #region  ----------------------------------------Import Territories..--------------------------------------

        /// <summary>
        /// Returns the log rather than throwing. Rows already applied before an error stay applied,
        /// because each row is written straight into the data object.
        /// </summary>
        public static string ImportTerritoriesFromCSV(string fileName, NWSDataObject _nwsDataObject)
        {
            // The log opens with the current date and the program version, followed by one block
            // per record.
            string sResults = System.DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " Import Territories from CSV - " + ProgramConstants.MAJOR_VERSION + " " + ProgramConstants.MINOR_VERSION + Environment.NewLine;

            try
            {

                // Each record is dynamic, and its columns are read below through lowercase member
                // names such as territorynumber, checked first with HasProperty.
                List<dynamic> territories = HelperMethods.GetCSVRecords(fileName, false, false);
                // One-based record counter, used only for the log text.
                int ndx = 1;

                foreach (var territory in territories)
                {
                    sResults += "- Importing Record " + ndx + ": " + Environment.NewLine;

                    //Number
                    int territoryNumber = 0;
                    // The territory export writes each territory's code and number (such as "T-4")
                    // under TerritoryNumber, and the address's own number under Number, so the
                    // territory's is read first; its code names the category.
                    string territoryNumberCode = "";
                    if (HelperMethods.HasProperty(territory, "territorynumber"))
                    {
                        string territoryNumberText = Convert.ToString(territory.territorynumber);
                        // Fills the number and the code from text such as "T-4". The third output
                        // is discarded.
                        TryParseTerritoryNumber(territoryNumberText, out territoryNumber, out territoryNumberCode, out _);
                    }
                    else if (HelperMethods.HasProperty(territory, "number"))
                    {
                        // Int32.TryParse leaves 0 on failure, so an unreadable number lands in the
                        // missing-number branch below.
                        Int32.TryParse(territory.number, out territoryNumber);
                    }

                    // Zero or a negative value means no usable number, and the row is only logged.
                    if (territoryNumber > 0)
                    {

                        //Check if exceed amount of allowed Territories based on Plan
                        if ((_nwsDataObject.RegistrationProcessor.ProgramStatus == Enums.ProgramStatusTypes.Individual) && (_nwsDataObject.TerritoriesList.Count >= 100))
                        {
                            sResults += " - Could not Import Territory. " + _nwsDataObject.ProgramUI.FeatureExceeded100Territories + Environment.NewLine;
                            continue;
                        }
                        else if ((_nwsDataObject.RegistrationProcessor.ProgramStatus == Enums.ProgramStatusTypes.CongregationSilver) && (_nwsDataObject.TerritoriesList.Count >= 500))
                        {
                            sResults += " - Could not Import Territory. " + _nwsDataObject.ProgramUI.FeatureExceeded500Territories + Environment.NewLine;
                            continue;
                        }
                        else if (_nwsDataObject.TerritoriesList.Count >= 1000)
                        {
                            sResults += " - Could not Import Territory. " + _nwsDataObject.ProgramUI.FeatureExceeded1000Territories + Environment.NewLine;
                            continue;
                        }

                        //Territory Category
                        int territoryCategoryID = 0;
                        int territoryID = 0;

                        if (HelperMethods.HasProperty(territory, "territoryid"))
                        {
                            // A positive territoryid both replaces the generated ID and is used to
                            // find an existing territory to update.
                            Int32.TryParse(territory.territoryid, out territoryID);
                        }

                        string territoryCategory = "";
                        if (HelperMethods.HasProperty(territory, "territorycategory"))
                        {
                            // The territorycategory column wins over category when both are
                            // present.
                            territoryCategory = territory.territorycategory;
                        }
                        else if (HelperMethods.HasProperty(territory, "category"))
                        {
                            territoryCategory = territory.category;
                        }

                        // The code parsed from the territory number is the default category code,
                        // and a categorycode column overrides it.
                        string territoryCategoryCode = territoryNumberCode;
                        if (HelperMethods.HasProperty(territory, "categorycode"))
                        {
                            territoryCategoryCode = territory.categorycode;
                        }

                        // With neither a category text nor a code, territoryCategoryID stays 0.
                        if (!string.IsNullOrEmpty(territoryCategory) || !string.IsNullOrEmpty(territoryCategoryCode))
                        {
                            // Matching is trimmed and case-insensitive. The category text is
                            // compared with both Code and Name, and the category code with Code.
                            // For example, text " business " matches an existing category named
                            // "Business" even if its code is "B".
                            var tsCat = _nwsDataObject.TerritoryCategoriesList.FirstOrDefault(x => (!string.IsNullOrWhiteSpace(x.Code) && x.Code.Trim().ToLower() == territoryCategory.Trim().ToLower()) || (!string.IsNullOrWhiteSpace(x.Name) && x.Name.Trim().ToLower() == territoryCategory.Trim().ToLower()) || (!string.IsNullOrWhiteSpace(x.Code) && x.Code.Trim().ToLower() == territoryCategoryCode.Trim().ToLower()));
                            if (tsCat != null)
                            {
                                territoryCategoryID = tsCat.ID;
                            }
                            else
                            {
                                // No match creates a new category holding both the text and the
                                // code, and logs it.
                                territoryCategoryID = _nwsDataObject.GenerateCategoryId();
                                TerritoryCategory newCategory = new TerritoryCategory()
                                {
                                    ID = territoryCategoryID,
                                    Name = territoryCategory,
                                    Code = territoryCategoryCode
                                };
                                _nwsDataObject.SaveCategory(newCategory, false);
                                sResults += "  + Adding new Territory Category: " + territoryCategory + Environment.NewLine;
                            }
                        }


                        //Territory
                        Territory newTerritory = new Territory()
                        {
                            ID = _nwsDataObject.TerritoriesNextID(),
                            Number = territoryNumber,
                            CategoryID = territoryCategoryID
                        };

                        if (territoryID > 0)
                        {
                            newTerritory.ID = territoryID;
                        }

                        //Type
                        string sType = "";
                        // The territory export writes the territory's type as TerritoryType; its
                        // Type column there is the address's.
                        bool hasTerritoryType = HelperMethods.HasProperty(territory, "territorytype");
                        if (hasTerritoryType || HelperMethods.HasProperty(territory, "type"))
                        {
                            sType = hasTerritoryType ? territory.territorytype : territory.type;
                            // Comparison is case-insensitive through ToUpper. A value outside
                            // these names leaves Type at the Territory default.
                            if (sType.ToUpper() == "INPERSON")
                                newTerritory.Type = Enums.TerritoryTypes.InPerson;
                            else if ((sType.ToUpper() == "PHONE") || (sType.ToUpper() == "PHONEWITNESSING"))
                                newTerritory.Type = Enums.TerritoryTypes.Phone;
                            else if ((sType.ToUpper() == "LETTER") || (sType.ToUpper() == "LETTERWRITING"))
                                newTerritory.Type = Enums.TerritoryTypes.LetterWriting;
                            else if (sType.ToUpper() == "BUSINESS")
                                newTerritory.Type = Enums.TerritoryTypes.Business;
                        }

                        //Area
                        string area = "";
                        if (HelperMethods.HasProperty(territory, "area"))
                        {
                            area = territory.area;
                        }

                        // Area lookup is an exact, case-sensitive name match. Without an area
                        // column the name is an empty string, so an area with an empty name is
                        // found or created.
                        TerritoryArea ta = _nwsDataObject.TerritoryAreasList.FirstOrDefault(x => x.Name == area);
                        if (ta != null)
                        {
                            newTerritory.AreaID = ta.ID;
                        }
                        else
                        {
                            // A missing area is created with a new unique ID and logged.
                            int tnID = _nwsDataObject.GenerateUniqueAreaId();
                            _nwsDataObject.SaveArea(new TerritoryArea()
                            {
                                ID = tnID,
                                Name = area
                            }, false);
                            newTerritory.AreaID = tnID;
                            sResults += " - Adding new Area: " + area + Environment.NewLine;
                        }

                        //Suffix
                        if (HelperMethods.HasProperty(territory, "suffix"))
                        {
                            newTerritory.Suffix = territory.suffix;
                        }

                        //Link1
                        if (HelperMethods.HasProperty(territory, "link"))
                        {
                            newTerritory.Link1 = territory.link;
                        }

                        // Assigned after link, so a link1 column overrides a link column.
                        if (HelperMethods.HasProperty(territory, "link1"))
                        {
                            newTerritory.Link1 = territory.link1;
                        }

                        //Link2
                        if (HelperMethods.HasProperty(territory, "link2"))
                        {
                            newTerritory.Link2 = territory.link2;
                        }

                        //Notes1
                        if (HelperMethods.HasProperty(territory, "notes"))
                        {
                            newTerritory.CustomNotes1 = territory.notes;
                        }

                        // Later assignments win. For CustomNotes1 the order of precedence is
                        // customnotes1, then notes1, then notes.
                        if (HelperMethods.HasProperty(territory, "notes1"))
                        {
                            newTerritory.CustomNotes1 = territory.notes1;
                        }

                        if (HelperMethods.HasProperty(territory, "notes2"))
                        {
                            newTerritory.CustomNotes2 = territory.notes2;
                        }

                        if (HelperMethods.HasProperty(territory, "customnotes1"))
                        {
                            newTerritory.CustomNotes1 = territory.customnotes1;
                        }

                        if (HelperMethods.HasProperty(territory, "customnotes2"))
                        {
                            newTerritory.CustomNotes2 = territory.customnotes2;
                        }

                        // For CustomNotes2 the order of precedence is donotcalls, then dncs, then
                        // dnc, then customnotes2, then notes2.
                        if (HelperMethods.HasProperty(territory, "dnc"))
                        {
                            newTerritory.CustomNotes2 = territory.dnc;
                        }

                        if (HelperMethods.HasProperty(territory, "dncs"))
                        {
                            newTerritory.CustomNotes2 = territory.dncs;
                        }

                        if (HelperMethods.HasProperty(territory, "donotcalls"))
                        {
                            newTerritory.CustomNotes2 = territory.donotcalls;
                        }

                        //Boundary
                        string sCoordinates = "";
                        if (HelperMethods.HasProperty(territory, "boundary"))
                        {
                            string sBoundary = territory.boundary;
                            if (!string.IsNullOrWhiteSpace(sBoundary))
                            {
                                // The boundary text is applied to the new territory. The returned
                                // message is added to the log after the save or update.
                                sCoordinates = HelperMethods.AddBoundaryfromCoordinates(newTerritory, sBoundary);
                            }
                        }


                        //Check if already exist as existing number, Name to avoid duplicates
                        Territory existingTerritory = _nwsDataObject.TerritoriesList.FirstOrDefault(x => x.ID == territoryID || (x.Number == territoryNumber && x.CategoryID == territoryCategoryID && x.Suffix == newTerritory.Suffix));
                        if (existingTerritory != null)
                        {
                            sResults += "  - Existing Territory found. Updating Territory Number: " + _nwsDataObject.GetTerritoryCodeAndName(0, existingTerritory) + Environment.NewLine;
                            // The update copies the row's values over the existing territory,
                            // leaving its ID unchanged.
                            existingTerritory.Number = territoryNumber;
                            existingTerritory.CategoryID = territoryCategoryID;
                            existingTerritory.Suffix = newTerritory.Suffix;
                            existingTerritory.Type = newTerritory.Type;
                            existingTerritory.Type = newTerritory.Type;
                            existingTerritory.AreaID = newTerritory.AreaID;
                            existingTerritory.Link1 = newTerritory.Link1;
                            existingTerritory.Link2 = newTerritory.Link2;
                            existingTerritory.CustomNotes1 = newTerritory.CustomNotes1;
                            existingTerritory.CustomNotes2 = newTerritory.CustomNotes2;
                            existingTerritory.Type = newTerritory.Type;
                            // Boundary data is replaced only when the row supplied one, so rows
                            // without a boundary keep the existing map shape.
                            if (!string.IsNullOrWhiteSpace(newTerritory.GeoJson))
                            {
                                existingTerritory.GeoJson = newTerritory.GeoJson;
                            }
                            if (!string.IsNullOrWhiteSpace(newTerritory.MapPolygon))
                            {
                                existingTerritory.MapPolygon = newTerritory.MapPolygon;
                            }
                        }
                        else
                        {
                            sResults += "  - New Territory Imported! Territory Number: " + newTerritory.Number + Environment.NewLine;
                            // Only unmatched rows add a new territory, under the generated or
                            // imported ID.
                            _nwsDataObject.AddUpdateTerritory(newTerritory, false);
                        }

                        // The boundary message is logged for both new and updated territories.
                        if (!string.IsNullOrWhiteSpace(sCoordinates))
                        {
                            sResults += "    - " + sCoordinates;
                        }

                    }
                    else
                    {
                        sResults += "  - Territory Number missing. Cannot import." + Environment.NewLine;
                    }

                    // The counter is advanced here at the end of the loop body.
                    ndx++;

                }

            }
            catch (IOException)
            {
                // An IOException is reported as the file being open elsewhere, and the remaining
                // rows are not imported.
                sResults += Environment.NewLine + "DataImporterCSV - Import Territories - IOERROR" + Environment.NewLine + "CSV File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                // Any other exception appends its full text, and the partial log is still
                // returned.
                sResults += Environment.NewLine + "DataImporterCSV - Import Territories - ERROR" + Environment.NewLine + ex.ToString();
            }


            return sResults;
        }



        #endregion -------------------------------------Import Territories..--------------------------------------







    }
}
