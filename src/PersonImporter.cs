/*
 * Builds a plain-text log of one import run and applies the import to the congregation view model
 * along the way. The log opens with a timestamp, a label for the import mode and the app version.
 * JWPUB and database modes then merge people and field service groups from the person file, while
 * individual and database modes add the output of importing the reports file, so database mode
 * runs both steps in that order. Every step appends to one string, which is returned, and a
 * missing file adds a notice line instead of stopping the run.
 */
#nullable disable
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;



internal sealed partial class PersonImporter
{
    /// <summary>
    /// Import Data
    /// </summary>
    public static string BuildImportReport(CongregationDataViewModel mw, string personFilePath, string reportsFilePath, Enums.DataImportMode importTypes, string personPassword)
    {
        // The timestamp is formatted with a resolved format string, and a mode label follows it; a
        // mode not matched below gets no label.
        string importResultEntry = DateTime.Now.ToString(StringResolver.GetString(-280912567));
        if (importTypes == Enums.DataImportMode.JWPUB_File)
        {
            importResultEntry += StringResolver.GetString(-280957890);
        }
        else if (importTypes == Enums.DataImportMode.NWS_Database)
        {
            importResultEntry += StringResolver.GetString(-280957704);
        }
        else if (importTypes == Enums.DataImportMode.Individual_File)
        {
            importResultEntry += StringResolver.GetString(-280957843);
        }

        // Version of app used
        importResultEntry += ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;

        if (importTypes == Enums.DataImportMode.NWS_Database || importTypes == Enums.DataImportMode.JWPUB_File)
        {
            if (File.Exists(personFilePath))
            {
                importResultEntry += StringResolver.GetString(-280957862) + Environment.NewLine;
                (String results, List<Person> people, List<FieldServiceGroup>fsgs) results = ImportPeople(mw, personFilePath);
                importResultEntry += results.results;

                importResultEntry += StringResolver.GetString(-280941795) + results.people.Count.ToString() + Environment.NewLine;


                foreach (var person in results.people)
                {

                    // Individual and Silver licences are checked against the smaller cap first; a
                    // person over the cap is skipped with a note, and the loop goes on so every
                    // later person gets the same note.
                    if (mw.RegistrationProcessor.ProgramStatus == Enums.ProgramStatusTypes.Individual || mw.RegistrationProcessor.ProgramStatus == Enums.ProgramStatusTypes.CongregationSilver)
                    {
                        if (mw.PersonsCount >= ProgramConstants.MAX_PERSONS_INDIVIDUAL_CONGREGATION_SILVER)
                        {
                            importResultEntry += $"--- {person.DisplayName} " + mw.ProgramUI.FeatureExceeded250Persons + Environment.NewLine;
                            continue;
                        }
                    }

                    // The Gold cap is checked for every licence status, including those already
                    // checked against the smaller cap.
                    if (mw.PersonsCount >= ProgramConstants.MAX_PERSONS_CONGREGATION_GOLD)
                    {
                        importResultEntry += $"--- {person.DisplayName} " + mw.ProgramUI.FeatureExceeded350Persons + Environment.NewLine;

                        continue;
                    }
                    else
                    {
                        importResultEntry += $"------Checking: {person.DisplayName}" + Environment.NewLine;
                        // The first existing person for whom IsMatch returns true is updated in
                        // place and keeps its own ID; only the fields copied below change.
                        Person pMatch = mw.PersonsList.FirstOrDefault(p => p.IsMatch(person));

                        if (pMatch != null)
                        {
                            importResultEntry += $"     Updated ID: {pMatch.ID}" + Environment.NewLine;

                            pMatch.Gender = person.Gender;
                            pMatch.Active = person.Active;
                            pMatch.Privilege = person.Privilege;
                            pMatch.PioneerStatus = person.PioneerStatus;
                            pMatch.FieldServiceGroupID = person.FieldServiceGroupID;
                            pMatch.Address = person.Address;
                            pMatch.PhoneHome = person.PhoneHome;
                            pMatch.PhoneMobile = person.PhoneMobile;
                            pMatch.Email = person.Email;
                            pMatch.DOB = person.DOB;
                            pMatch.DateOfBaptism = person.DateOfBaptism;
                        }
                        else
                        {
                            // A new person gets the current congregation ID and a random app PIN
                            // before saving, so imported values for those fields are replaced.
                            importResultEntry += $"     Added ID: {person.ID}" + Environment.NewLine;
                            
                            person.CongregationID = mw.Congregation.ID;
                            person.AppPIN = NWS_Desktop.Helpers.HelperMethods.GenerateRandomNumber();

                            mw.SavePerson(person, false, false);
                        }
                    }
                }

                importResultEntry += Environment.NewLine + StringResolver.GetString(-280956967) + results.fsgs.Count.ToString() + Environment.NewLine;
                // Each parsed group is passed to SaveFieldServiceGroup without a match check here,
                // unlike people.
                foreach (var fsg in results.fsgs)
                {
                    importResultEntry += $"--- Checking: {fsg.Name}" + Environment.NewLine;

                    mw.SaveFieldServiceGroup(fsg, false);
                }

            }
            else
            {
                importResultEntry += StringResolver.GetString(-280957076) + Environment.NewLine + Environment.NewLine;
            }
        }

        // In database mode this step runs after the person step above.
        if ((importTypes == Enums.DataImportMode.Individual_File || importTypes == Enums.DataImportMode.NWS_Database))
        {
            if (File.Exists(reportsFilePath))
            {
                importResultEntry += "*** nwscAppFilePath: " + Environment.NewLine;
                // personPassword is used only by the reports import.
                importResultEntry += BuildReportsFromCsv(mw, reportsFilePath, personPassword);
                
            }
            else
            {
                importResultEntry += StringResolver.GetString(-280957309) + Environment.NewLine + Environment.NewLine;
            }
        }

        return importResultEntry;
    }
}
