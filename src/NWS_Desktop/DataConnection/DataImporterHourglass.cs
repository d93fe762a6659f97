/*
 * Imports people and territories from a JSON export file into the congregation data held by the
 * view model, and returns a text log of what was added, updated or skipped. ImportFromHourglass
 * parses the whole file, then handles users, then territories, depending on the scope. For each
 * user it either finds a matching person or creates one, copies contact fields and calls
 * SetPrivileges. SetPrivileges turns on person flags for every privilege list that contains the
 * user's id. Any exception stops the rest of the import and is appended to the log, which is
 * returned rather than thrown.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.DataConnection
{
    public static class DataImporterHourglass
    {
        /// <summary>
        /// Reads a Hourglass export (a JSON object: "users" with their "id", the "privileges" lists
        /// of user ids, and "territories") into the congregation. The scope picks persons,
        /// territories or both. Errors end the import and are written into the returned log.
        /// </summary>
        public static string ImportFromHourglass(DataScopes scope, CongregationDataViewModel _nwsDataObject, string fileName)
        {
            // The log starts with a timestamp and the program's version constants. Each later step
            // appends one line, so the returned string is the caller's only record of the outcome.
            string importLog = $"{DateTime.Now.ToString("yyyy-MM-dd, HH:mm:ss")} Import log {ProgramConstants.MAJOR_VERSION};{ProgramConstants.MINOR_VERSION.ToString()}{Environment.NewLine}";
            try
            {
                // The whole file is read and parsed before anything is changed. An unreadable file
                // or invalid JSON goes straight to the catch and leaves the data untouched.
                JObject data = JObject.Parse(File.ReadAllText(fileName));

                // Every scope except Territories imports persons, including a scope that covers
                // both.
                if (scope != DataScopes.Territories)
                {
                    // A missing "users" key gives an empty sequence, so the loop simply does
                    // nothing.
                    foreach (JObject user in data["users"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
                    {
                        string firstName = ((string)user["firstname"] ?? string.Empty).Trim();
                        string lastName = ((string)user["lastname"] ?? string.Empty).Trim();

                        // A person of this congregation with the same names is updated, otherwise one is added.
                        Person person = _nwsDataObject.PersonsList.FirstOrDefault(a => a.CongregationID == _nwsDataObject.Congregation.ID && (a.FirstName ?? string.Empty).Trim().ToUpper() == firstName.ToUpper() && (a.LastName ?? string.Empty).Trim().ToUpper() == lastName.ToUpper());
                        // The first match wins if several stored persons share the same names. A
                        // new person gets a fresh ID and a random AppPIN, but only enters the data
                        // through SavePerson below.
                        bool isAdding = person == null;
                        if (isAdding)
                        {
                            person = new Person()
                            {
                                CongregationID = _nwsDataObject.Congregation.ID,
                                ID = _nwsDataObject.GenerateUniquePersonId(),
                                AppPIN = Helpers.HelperMethods.GenerateRandomNumber(),
                                FirstName = firstName,
                                LastName = lastName
                            };
                        }
                        // An export without an email or cellphone, or with a null one, keeps the
                        // person's current value instead of clearing it.
                        person.Email = (string)user["email"] ?? person.Email;
                        person.PhoneMobile = (string)user["cellphone"] ?? person.PhoneMobile;
                        // A user without an "id" is matched with 0, so that user receives every
                        // privilege whose list contains 0. Privileges are only ever switched on
                        // here, so flags an existing person already has stay set.
                        SetPrivileges(data["privileges"] as JObject, person, (int?)user["id"] ?? 0);

                        _nwsDataObject.SavePerson(person, isAdding, false);
                        importLog += $"-> {(isAdding ? "Add new" : "Update")} person {firstName} {lastName}{Environment.NewLine}";
                    }
                }

                if (scope != DataScopes.Persons)
                {
                    foreach (JObject territory in data["territories"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
                    {
                        // The first digits are the number (leading zeroes dropped), the letters after them the suffix.
                        string numberText = (string)territory["number"] ?? string.Empty;
                        // Only the first run of digits counts, and leading zeroes drop out. For
                        // example, "007B" gives 7, and "T-12c" gives 12. No digits, a zero, or a
                        // run too large for int all leave number at 0.
                        int.TryParse(Regex.Match(numberText, @"\d+").Value, out int number);
                        // Letters after the first digit run form the suffix and any other
                        // characters are dropped. "007B" gives "B", and "12-a" gives "a".
                        string suffix = new string(numberText.SkipWhile(c => !char.IsDigit(c)).SkipWhile(char.IsDigit).Where(char.IsLetter).ToArray());
                        // Zero stands for "no usable number", so a territory numbered "0" is
                        // skipped too.
                        if (number == 0)
                        {
                            importLog += $"-> Skipping territory without a number.{Environment.NewLine}";
                            continue;
                        }
                        // Existing territories are never updated. A match needs the same number
                        // and a suffix equal under case-sensitive comparison, so "12a" and "12A"
                        // count as different territories.
                        if (_nwsDataObject.TerritoriesList.Any(a => a.Number == number && a.Suffix == suffix))
                        {
                            importLog += $"-> Territory #{numberText} already exists.{Environment.NewLine}";
                            continue;
                        }

                        // The export's "description" is stored in CustomNotes1. A missing
                        // description leaves it null.
                        _nwsDataObject.AddUpdateTerritory(new Territory()
                        {
                            ID = _nwsDataObject.GenerateUniqueTerritoryId(),
                            Number = number,
                            Suffix = suffix,
                            CustomNotes1 = (string)territory["description"]
                        }, false);
                        importLog += $"-> Add new Territory record for #{numberText}{Environment.NewLine}";
                    }
                }
            }
            catch (Exception ex)
            {
                // Persons and territories saved before the failure are not undone here. The log
                // then ends with the exception text instead of the remaining entries.
                importLog += Environment.NewLine + ex.ToString();
            }
            return importLog;
        }

        #region Private Methods

        /// <summary>
        /// Reads the "privileges" object as privilege name → array of user ids. For each name whose
        /// array contains ApplyUserPersonID, it sets the matching flags on AppUser. Names that
        /// match no case are ignored.
        /// </summary>
        private static void SetPrivileges(JObject privileges, Person AppUser, int ApplyUserPersonID)
        {

            // A missing "privileges" key, or one that is not a JSON object, leaves the person's
            // flags unchanged.
            if (privileges == null) return;

            var Keys = 
                privileges.Properties();

            // Properties whose value is not an array are dropped here. So are arrays that do not
            // contain the user's id.
            var ColsWrapper = Keys
                .Select(p => new { p.Name, ValueList = p.Value as JArray })
                .Where(x => x.ValueList != null && x.ValueList.Any(v => (int)v == ApplyUserPersonID));

            var cols = ColsWrapper
                .Select(x => x.Name);
            foreach (var privilegeName in cols)
            {
                // Each privilege name is compared against resolved strings in order. The first
                // guard that matches decides which flags are set.
                switch (privilegeName)
                {
                    case string _ when privilegeName == StringResolver.GetString(-280978712):
                        // The student-style privileges also mark the person as CLMStudent. The
                        // chained assignment sets both properties to true.
                        AppUser.CLMStudent = AppUser.UseForTreasuresBR = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978740):
                        AppUser.CLMStudent = AppUser.UseForApplyAssistant = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978911):
                        AppUser.CLMStudent = AppUser.UseForApplyIC = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978729):
                        AppUser.CLMStudent = AppUser.UseForApplyRV = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978890):
                        AppUser.CLMStudent = AppUser.UseForApplyBS = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978690):
                        AppUser.CLMStudent = AppUser.UseForApplyStudentTalk = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978886):
                        AppUser.UseForTreasuresTalk = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978838):
                        AppUser.UseForTreasuresGems = true;
                        break;
                    // Different privilege names can map to the same flag. Both of these names
                    // enable UseForChairman.
                    case string _ when privilegeName == StringResolver.GetString(-280965155):
                    case string _ when privilegeName == StringResolver.GetString(-280978872):
                        AppUser.UseForChairman = true;
                        break;
                    // Any of these three names enables UseForPrayers.
                    case string _ when privilegeName == StringResolver.GetString(-280978854):
                    case string _ when privilegeName == StringResolver.GetString(-280984186):
                    case string _ when privilegeName == StringResolver.GetString(-280984168):
                        AppUser.UseForPrayers = true;
                        break;
                    // Either of these names enables UseForLivingParts.
                    case string _ when privilegeName == StringResolver.GetString(-280978820):
                    case string _ when privilegeName == StringResolver.GetString(-280984085):
                        AppUser.UseForLivingParts = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978874):
                        AppUser.UseForCBS = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280984070):
                        AppUser.UseForCBSReader = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978722):
                        AppUser.UseForPublicTalksLocal = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280984171):
                        AppUser.UseForPublicTalksAway = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280984140):
                        AppUser.UseForWeekendChairman = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978934):
                        AppUser.UseForWatchtowerReader = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978918):
                        AppUser.UseForConductFSGroups = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280984107):
                        AppUser.UseForPublicWitnessing = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280984288):
                        AppUser.UseForHospitality = true;
                        break;
                }
            }

        }

        #endregion

    }
}
