/*
 * Builds a dynamic object with short property keys that describes one territory for the app: its
 * identity, the assignment with the earliest DateAssigned, notes, map file, links and, when
 * geometry exists, its map shape and labels. The object is only filled when the territory has an
 * assignment, is self-assignable, or only its data size is wanted; otherwise it is returned with
 * no properties. Any exception is logged and yields an empty object as well.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        #region Methods
        /// <summary>
        /// The territory is looked up in the assignment, label and person lists on _nwsDataObject,
        /// and names come from its lookup methods.
        /// </summary>
        private static ExpandoObject CreateTerritoryObject(NWSDataObject _nwsDataObject, Territory territory, bool getDataSizeOnly = false)
        {
            try
            {
                dynamic mapObj = new ExpandoObject();
                // Ordering ascending and taking the first item picks the earliest-dated assignment
                // for this territory, or null when none exists.
                var territoryAssignment = _nwsDataObject.TerritoryAssignmentsList.Where(ta => ta.TerritoryID == territory.ID).OrderBy(x => x.DateAssigned).FirstOrDefault();

                // If this is false, no property is set, and the caller gets the same empty object
                // it would get on an error.
                if (territoryAssignment != null || getDataSizeOnly || territory.AllowSelfAssign)
                {
                    mapObj.ID = territory.ID.ToString();
                    mapObj.num = territory.Number;
                    mapObj.c = _nwsDataObject.GetCategoryCode(territory.CategoryID);
                    mapObj.s = territory.Suffix;
                    mapObj.n = _nwsDataObject.GetTerritoryCodeAndName(territory.ID);
                    mapObj.a = _nwsDataObject.GetTerritoryAreaName(territory.AreaID);
                    mapObj.tp = (int)territory.Type;
                    mapObj.sA = territory.AllowSelfAssign;

                    if (territoryAssignment != null)
                    {
                        // dT carries the enum as its integer value, as tp does for the territory
                        // type.
                        mapObj.dT = (int)territoryAssignment.NWPAppShowTo;

                        // A publisher takes precedence over a field service group. When both IDs
                        // are 0, none of pID, gID or aTN is set.
                        if (territoryAssignment.PublisherID != 0)
                        {
                            mapObj.pID = territoryAssignment.PublisherID.ToString();
                            mapObj.aTN = _nwsDataObject.GetPersonName(territoryAssignment.PublisherID);
                            if (territoryAssignment.NWPAppShowTo == UI_Objects.Enums.TerritoryNWPAppShowToOptions.Family)
                            {
                                // fID is sent only for a positive FamilyID.
                                var person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.PersonID == territoryAssignment.PublisherID);
                                if (person != null && person.FamilyID > 0)
                                    mapObj.fID = person.FamilyID;
                            }
                        }
                        else if (territoryAssignment.FieldServiceGroupID != 0)
                        {
                            mapObj.gID = territoryAssignment.FieldServiceGroupID.ToString();
                            mapObj.aTN = _nwsDataObject.GetFieldServiceGroupName(territoryAssignment.FieldServiceGroupID);
                        }

                        if (territoryAssignment.CampaignID > 0)
                            mapObj.cam = _nwsDataObject.GetCampaignName(territoryAssignment.CampaignID);

                        // Both dates use invariant yyyy-MM-dd, so the text does not depend on the
                        // machine culture. dDS adds the overdue period in months, and AddMonths
                        // clamps the day, so a 31st plus one month lands on the last day of a
                        // shorter month.
                        mapObj.dA = territoryAssignment.DateAssigned.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        mapObj.dDS = territoryAssignment.DateAssigned.Value.AddMonths(_nwsDataObject.CongregationTerritory.TerritoriesOverduePeriod).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }

                    if (!string.IsNullOrWhiteSpace(territory.CustomNotes1))
                        mapObj.cN1 = territory.CustomNotes1;

                    if (!string.IsNullOrWhiteSpace(territory.CustomNotes2))
                        mapObj.cN2 = territory.CustomNotes2;

                    if (!string.IsNullOrWhiteSpace(territory.NotesFromPublisher))
                        mapObj.wN = territory.NotesFromPublisher;

                    if (!string.IsNullOrWhiteSpace(territory.MapDownloadURL))
                    {
                        mapObj.mDURL = territory.MapDownloadURL;
                        mapObj.mFN = territory.MapFileName;
                    }
                    else
                    {
                        // Empty strings keep mDURL and mFN present on every filled object, while
                        // the note keys appear only when they have text.
                        mapObj.mDURL = "";
                        mapObj.mFN = "";
                    }

                    // Both link keys are always set, whatever CreateLink returns for an empty
                    // link.
                    mapObj.tL1 = HelperMethods.CreateLink(territory.Link1);
                    mapObj.tL2 = HelperMethods.CreateLink(territory.Link2);

                    // Geometry, centre, colour and labels are sent only when both GeoJson and
                    // MapPolygon have text, so lbl is absent rather than empty for territories
                    // without a shape.
                    if (!string.IsNullOrWhiteSpace(territory.GeoJson) && !string.IsNullOrWhiteSpace(territory.MapPolygon))
                    {
                        mapObj.gJ = territory.GeoJson;
                        mapObj.lat = territory.CenterLatitude;
                        mapObj.lon = territory.CenterLongitude;
                        mapObj.col = _nwsDataObject.GetCategoryColor(territory.CategoryID);

                        List<ExpandoObject> labelColl = new List<ExpandoObject>();
                        foreach (var tLabel in _nwsDataObject.TerritoryLabelsList.Where(x => x.TerritoryID == territory.ID))
                        {
                            dynamic label = new ExpandoObject();
                            label.t = tLabel.Text;
                            label.lat = tLabel.LatitudeDegrees;
                            label.lon = tLabel.LongitudeDegrees;
                            label.fS = tLabel.FontSize;
                            label.cS = tLabel.ColorString;
                            // oCS is left out when the outline equals this value, so the key
                            // appears only for other outline colours.
                            if (tLabel.OutlineColorString != "#00FFFFFF")
                                label.oCS = tLabel.OutlineColorString;

                            labelColl.Add(label);
                        }

                        mapObj.lbl = labelColl;
                    }
                }

                return mapObj;
            }
            catch (Exception ex)
            {
                // Because the error is logged here and an empty object is returned, a failure on
                // one territory does not throw to the caller.
                LogWriter.WriteErrorLog("Error AppConnector() - CreateTerritoryObject: " + ex);

                return new ExpandoObject();
            }
        }
        #endregion
    }
}
