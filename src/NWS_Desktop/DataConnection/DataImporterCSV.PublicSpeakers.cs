  /*
   * Reads public speaker rows from a CSV file and turns each into a Person tied to a neighbor
   * congregation, returning a log text together with the built list. The congregation passed in is
   * used for every row; when none is passed, each row's congregation column is matched by name
   * against the data object's list, and a new congregation is created and registered when no match
   * exists. Speakers are only collected into the returned list, not added to the data object here.
   * Errors stop the loop and are reported in the log text rather than thrown.
   */
  using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Syncfusion.UI.Xaml.TreeGrid;

namespace NWS_Desktop.DataConnection
{
    //Name: DataImporterCSV.cs
    //Date of Creation: May 23, 2023
    //Purpose: Facilitate the importing of CSV files, and adding the data to the NWSDataObject

    static partial class DataImporterCSV
    {
        /// <summary>
        /// Returns the accumulated messages and the speakers built so far; rows read before an
        /// exception stay in the list.
        /// </summary>
        public static (string importerOutput, List<Person> publicSpeakerList) ImportPublicSpeakersFromCSV(NWSDataObject _nwsDataObject, PublicSpeakerCongregation selectedPublicSpeakerCongregation, string fileName)
        {
            string importerOutput = "";
            // Holds the selected congregation; when that is null it is reassigned on every row, so
            // different rows can point at different congregations.
            PublicSpeakerCongregation publicSpeakerCongregation = selectedPublicSpeakerCongregation;
            List<Person> publicSpeakersFromCSVList = new List<Person>();

            try
            {
                // The two false flags are passed straight to the helper; each record is dynamic,
                // so columns are read by lowercase property name only after HasProperty confirms
                // they exist.
                foreach (dynamic record in HelperMethods.GetCSVRecords(fileName, false, false))
                {
                    string congregationName = "";

                    if (HelperMethods.HasProperty(record, "congregation"))
                    {
                        congregationName = record.congregation;
                    }

                    if (selectedPublicSpeakerCongregation == null)
                    {
                        // Reset on each row so a previous row's congregation never carries over to
                        // this one.
                        publicSpeakerCongregation = null;

                        // The match ignores case and surrounding spaces, e.g. " Riverside " in the
                        // CSV matches a stored "RIVERSIDE".
                        if (congregationName != "")
                            publicSpeakerCongregation = _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.Name.Trim().ToUpper() == congregationName.Trim().ToUpper());
                        else
                        {
                            importerOutput += " - Neighbor Congregation not selected, and no Congregation name found in CSV file. Cannot add Public Speaker." + Environment.NewLine;
                            // A row with no selected congregation and no congregation column value
                            // is skipped with a message and produces no speaker.
                            continue;
                        }

                        if (publicSpeakerCongregation == null)
                        {
                            importerOutput += " + Neighbor Congregation not found. Creating new Public Speaker Congregation: " + congregationName + Environment.NewLine;

                            publicSpeakerCongregation = new PublicSpeakerCongregation
                            {
                                ID = _nwsDataObject.PublicSpeakerCongregationNextID(),
                                Name = congregationName
                            };

                            // The new congregation's ID comes from PublicSpeakerCongregationNextID
                            // and becomes the speaker's CongregationID below.
                            _nwsDataObject.AddUpdatePublicSpeakerCongregation(publicSpeakerCongregation, false);
                        }
                    }

                    // Defaults: every speaker is marked for away talks with privilege E unless the
                    // privilege column below changes it.
                    Person publicSpeaker = new Person
                    {
                        CongregationID = publicSpeakerCongregation.ID,
                        PersonID = _nwsDataObject.PublicSpeakersNextID(),
                        UseForPublicTalksAway = true,
                        Privilege = Privilege.E
                    };

                    if (HelperMethods.HasProperty(record, "firstname"))
                    {
                        publicSpeaker.FirstName = record.firstname;
                    }

                    if (HelperMethods.HasProperty(record, "lastname"))
                    {
                        publicSpeaker.LastName = record.lastname;
                    }

                    if (HelperMethods.HasProperty(record, "phonehome"))
                    {
                        publicSpeaker.PhoneHome = record.phonehome;
                    }

                    // phonemobile wins when both columns exist; phonecell is read only when
                    // phonemobile is absent.
                    if (HelperMethods.HasProperty(record, "phonemobile"))
                    {
                        publicSpeaker.PhoneMobile = record.phonemobile;
                    }
                    else if (HelperMethods.HasProperty(record, "phonecell"))
                    {
                        publicSpeaker.PhoneMobile = record.phonecell;
                    }

                    if (HelperMethods.HasProperty(record, "email"))
                    {
                        publicSpeaker.Email = record.email;
                    }

                    if (HelperMethods.HasProperty(record, "publictalkscangive"))
                    {
                        publicSpeaker.PublicTalksCanGive = record.publictalkscangive;
                    }

                    if (HelperMethods.HasProperty(record, "publicnotes"))
                    {
                        publicSpeaker.PublicNotes = record.publicnotes;
                    }
                    if (HelperMethods.HasProperty(record, "localnotes"))
                    {
                        publicSpeaker.Notes = record.localnotes;
                    }

                    // First checks to see if privilege property exists, then drills to first-character of the cell value
                    // This is to try to catch different potentialities where the manual designation isn't in the format we expect such as "Male Servant" etc.
                    var privilege = HelperMethods.HasProperty(record, "privilege") && ((string)record.privilege.ToUpper()).FirstOrDefault() == 'M';
                    // Only the first letter counts, e.g. "Ministerial Servant" or "ms" gives MS,
                    // while "Elder", an empty cell or a missing column keeps E.
                    if (privilege)
                    {
                        publicSpeaker.Privilege = NWS_Desktop.UI_Objects.Enums.Privilege.MS;
                    }

                    int result = 0;

                    if (HelperMethods.HasProperty(record, "awayfrequencyperiod"))
                    {
                        // TryParse sets result to 0 on empty or non-numeric text, so such a cell
                        // stores a period of 0.
                        int.TryParse(record.awayfrequencyperiod, out result);
                        publicSpeaker.AwayFrequencyPeriod = result;
                    }

                    publicSpeakersFromCSVList.Add(publicSpeaker);
                }

            }
            catch (IOException)
            {
                // A file already held open by another program ends the import here with this
                // message; speakers read before the error are still returned.
                importerOutput += Environment.NewLine + "DataImporterCSV - Import Public Speakers from CSV - IOERROR" + Environment.NewLine + "CSV File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                // Any other failure appends the full exception text, and the partial list is still
                // returned.
                importerOutput += "DataImporterCSV - ImportPublicSpeakersFromCSV()" + Environment.NewLine + ex.ToString();
            }

            return (importerOutput, publicSpeakersFromCSVList);
        }
    }
}
