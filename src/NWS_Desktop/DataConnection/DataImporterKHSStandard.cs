/*
 * Parses a comma-separated export into field service groups and persons and returns them without
 * storing them. The header row fixes column positions by exact name. A first pass over the data
 * rows creates one group per distinct non-blank group-overseer value. A second pass builds a
 * person per row, sets gender and privilege from the elder, ministerial-servant and years-baptized
 * columns, and links each person to a group by name. A failing row is logged and skipped, so the
 * remaining rows are still processed.
 */
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    class DataImporterKHSStandard
    {
        private NWSDataObject _nwsDataObject;
        /// <summary>
        /// Never cleared, so calling the import twice on one instance returns errors from both
        /// runs.
        /// </summary>
        private string errorLog = "";
        public DataImporterKHSStandard(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }
        public (string errorLog, List<FieldServiceGroup> fieldServiceGroups, List<Person> persons) ImportDataFromKHS(string fileName)
        {
            List<Person> _persons = new List<Person>();
            List<FieldServiceGroup> _fieldServiceGroups = new List<FieldServiceGroup>();
            string[] lines = File.ReadAllLines(fileName);
            // Column indexes start at 0, and 0 also means "column not found": every field except
            // the name is skipped when its column is first. Group IDs start at 10002; person IDs
            // start at 1 and follow row order.
            int nameCol = 0, addressCol = 0, homephoneCol = 0, cellPhoneCol = 0, emailCol = 0, eCol = 0, msCol = 0, ysbCol = 0, groupCol = 0, groupID = 10002, personID = 1;

            // determine column numbers
            if (lines.Length > 0 && lines[0] != null)
            {
                int i = 0;
                // Header cells are compared exactly, with no trimming or case folding. If a name
                // repeats, the last position wins.
                var cols = SplitCSV(lines[0]);
                foreach (var s in cols)
                {
                    if (s == "firstlast")
                    {
                        nameCol = i;
                    }
                    else if (s == "address")
                    {
                        addressCol = i;
                    }
                    else if (s == "home_phone")
                    {
                        homephoneCol = i;
                    }
                    else if (s == "mobile_phone")
                    {
                        cellPhoneCol = i;
                    }
                    else if (s == "e_mail")
                    {
                        emailCol = i;
                    }
                    else if (s == "e")
                    {
                        eCol = i;
                    }
                    else if (s == "ms")
                    {
                        msCol = i;
                    }
                    else if (s == "yrs_baptized")
                    {
                        ysbCol = i;
                    }
                    else if (s == "group_overseer")
                    {
                        groupCol = i;
                    }
                    i++;
                }
            }

            // build groups
            foreach (var line in lines.Skip(1))
            {
                try
                {
                    var data = SplitCSV(line);
                    // With no group-overseer column, no groups are created and no person gets a
                    // group.
                    if (groupCol != 0)
                    {
                        if (groupCol < data.Length)
                        {
                            string groupName = data[groupCol].Trim();
                            if (groupName != "")
                            {
                                // Group names are compared with exact case, so "North" and "north"
                                // become two groups.
                                if (_fieldServiceGroups.Any(x => x.Name == groupName) == false)
                                {
                                    // new Field Service Group
                                    _fieldServiceGroups.Add(
                                        new FieldServiceGroup
                                        {
                                            ID = groupID,
                                            Name = groupName,
                                        }
                                    );
                                    groupID++;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // This pass uses the same log label as the person pass below.
                    errorLog += "*** Get Persons ***" + Environment.NewLine + e.Message;
                }

            }

            // build persons 

            foreach (var line in lines.Skip(1))
            {
                try
                {
                    // A blank line still yields a person, with no name and the default female
                    // publisher values.
                    Person person = new Person
                    {
                        CongregationID = _nwsDataObject.Congregation.ID,
                        PersonID = personID,
                    };

                    var data = SplitCSV(line);

                    // name
                    string name = "";
                    if (nameCol < data.Length)
                    {
                        name = data[nameCol].Trim();
                    }
                    if (!String.IsNullOrEmpty(name))
                    {
                        // Splits on single spaces and treats the first token as the last name and
                        // the second as the first name. For example, "Doe Jane" gives LastName
                        // "Doe" and FirstName "Jane"; any further tokens are dropped.
                        var nameSplit = name.Split(' ');
                        if (nameSplit.Length > 1)
                        {
                            person.FirstName = nameSplit[1];
                        }
                        person.LastName = nameSplit[0];
                    }

                    // address
                    if (addressCol != 0)
                    {
                        if (addressCol < data.Length)
                        {
                            person.Address = data[addressCol].Trim();
                        }
                    }

                    // email
                    if (emailCol != 0)
                    {
                        if (emailCol < data.Length)
                        {
                            person.Email = data[emailCol].Trim();
                        }
                    }

                    // cell phone
                    if (cellPhoneCol != 0)
                    {
                        if (cellPhoneCol < data.Length)
                        {
                            person.PhoneMobile = data[cellPhoneCol].Trim();
                        }
                    }

                    // home phone
                    if (homephoneCol != 0)
                    {
                        if (homephoneCol < data.Length)
                        {
                            person.PhoneHome = data[homephoneCol].Trim();
                        }
                    }

                    // elder
                    if (eCol != 0 && eCol < data.Length && data[eCol].Trim() != "")
                    {
                        // The checks run in order, so a row with both elder and servant marks
                        // becomes an elder. A years-baptized value of exactly "0" gives Female
                        // with no privilege. Any other row is recorded as Female with PUB.
                        person.Gender = Enums.Gender.Male;
                        person.Privilege = Enums.Privilege.E;
                    }
                    // MS
                    else if (msCol != 0 && msCol < data.Length && data[msCol].Trim() != "")
                    {
                        person.Gender = Enums.Gender.Male;
                        person.Privilege = Enums.Privilege.MS;
                    }
                    // years baptized 0 - seems to identify sisters
                    else if (ysbCol != 0 && ysbCol < data.Length && data[ysbCol].Trim() == "0")
                    {
                        person.Gender = Enums.Gender.Female;
                        person.Privilege = Enums.Privilege.No;
                    }
                    else
                    {
                        person.Gender = Enums.Gender.Female;
                        person.Privilege = Enums.Privilege.PUB;
                    }

                    // field service group
                    if (groupCol != 0)
                    {
                        if (groupCol < data.Length)
                        {
                            // Looks up the same trimmed value used to create the groups, so each
                            // non-blank group cell finds its group. A blank cell matches none and
                            // leaves the group unset.
                            var t = _fieldServiceGroups.FirstOrDefault(x => x.Name == data[groupCol].Trim());
                            if (t != null)
                            {
                                person.FieldServiceGroupID = t.ID;
                            }
                        }
                    }

                    _persons.Add(person);

                    // Incremented only after a successful add, so a row that throws does not use
                    // up an ID.
                    personID += 1;
                }
                catch (Exception e)
                {
                    errorLog += "*** Get Persons ***" + Environment.NewLine + e.Message;
                }

            }

            return (errorLog, _fieldServiceGroups, _persons);
        }

        /// <summary>
        /// Every double quote toggles quoted mode and is dropped from the output, and commas inside
        /// quotes stay in the field. For example, "Doe, Jane",5 splits into [Doe, Jane] and [5].
        /// Fields are not trimmed, and an empty line yields one empty field.
        /// </summary>
        private string[] SplitCSV(string line)
        {
            List<string> data = new List<string>(); StringBuilder sb = new StringBuilder(""); bool quoted = false;

            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"') { quoted = !quoted; }
                else if (line[i] == ',')
                {
                    if (!quoted)
                    {
                        data.Add(sb.ToString());
                        sb.Clear();
                    }
                    else { sb.Append(line[i]); }
                }
                else { sb.Append(line[i]); }
            }

            // The last field has no closing comma, so it is added here; a trailing comma therefore
            // yields a final empty field.
            data.Add(sb.ToString());

            return data.ToArray();
        }
    }
}
