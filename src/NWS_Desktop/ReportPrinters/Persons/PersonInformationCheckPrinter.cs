/*
 * Fills a Word template with each person's details and saves the result as Word, PDF, XPS or an
 * image, either as one file per person or as one combined document. SaveSchedule walks the person
 * list. It loads the template fresh for the first person, and for every person when sending
 * individually; otherwise it appends another copy of the template to the same document. It then
 * replaces the angle-bracket placeholders with localized labels and person values, and strips any
 * tags still left. Three private helpers build the multi-line text for family members and
 * emergency contacts, and progress is reported through the shared data object's
 * WaitingProgressPercent.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.ReportPrinters.Persons
{
	/// <summary>
	/// Builds the person information check report from the shared data object, which supplies the
	/// labels, settings, congregation and the person, family and emergency contact lists.
	/// </summary>
	class PersonInformationCheckPrinter
	{
		/// <summary>
		/// Source of every lookup, label and setting used here, and the target for progress and
		/// exception reporting.
		/// </summary>
		private readonly NWSDataObject _nwsDataObject;

		public PersonInformationCheckPrinter(NWSDataObject nwsDataObject)
		{
			_nwsDataObject = nwsDataObject;
		}

		/// <summary>
		/// Returns whether all saving finished, plus one "congregationID-personID" entry per person
		/// handled. In individual mode the outputFile argument is ignored and each person gets
		/// their own path. On any exception the error is reported and the list gathered so far is
		/// returned with false.
		/// </summary>
		public (bool success, List<string> multipleAttachmentList) SaveSchedule(List<Person> persons, bool sendIndividually, NameFormats nameFormat, string templateFilePath, string outputFile, ExportFormat fileFormat)
		{
			var multipleAttachmentList = new List<string>();
			try
			{
				_nwsDataObject.WaitingProgressPercent = 0;
				// Progress is split evenly, so four persons advance it by 25 each. An empty list
				// divides by zero in floating point, which gives infinity rather than throwing,
				// and the loop then never runs.
				var oneStep = 100.0 / persons.Count();
				var document = new Document();
				foreach (var person in persons)
				{
					_nwsDataObject.WaitingProgressPercent += oneStep;

					// The identifier is added before the person is processed, so after a failure
					// the returned list includes the person who failed.
					multipleAttachmentList.Add(_nwsDataObject.Congregation.ID + "-" + person.ID.ToString());

					// In combined mode each later person appends another copy of the template to
					// the end. The earlier copies had every tag stripped at the end of their pass,
					// so this pass's replacements can only reach the newly appended copy.
					if (person == persons.FirstOrDefault() || sendIndividually)
					{
						document = new Document();
						document.LoadFromFile(templateFilePath);
					}
					else
					{
						document.InsertTextFromFile(templateFilePath, FileFormat.Docx);
					}

					// Label placeholders are filled first, so the template carries headings in the
					// congregation's language. Value placeholders with a _TEXT suffix are distinct
					// tokens and are filled below.
					HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PersonInformationCheck);
					HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
					HelperMethods.ReplaceDocumentText(document, "<PLEASE_CHECK_MESSAGE>", _nwsDataObject.CongregationLanguageUI.PleaseCheckInformationMessage);

					HelperMethods.ReplaceDocumentText(document, "<INFORMATION>", _nwsDataObject.CongregationLanguageUI.Information);
					HelperMethods.ReplaceDocumentText(document, "<NAME>", _nwsDataObject.CongregationLanguageUI.Name);
					HelperMethods.ReplaceDocumentText(document, "<FAMILY>", _nwsDataObject.CongregationLanguageUI.Family);
					HelperMethods.ReplaceDocumentText(document, "<ADDRESS>", _nwsDataObject.CongregationLanguageUI.Address);
					HelperMethods.ReplaceDocumentText(document, "<EMAIL>", _nwsDataObject.CongregationLanguageUI.Email);
					HelperMethods.ReplaceDocumentText(document, "<PHONE>", _nwsDataObject.CongregationLanguageUI.Phone);
					HelperMethods.ReplaceDocumentText(document, "<DATE_OF_BIRTH>", _nwsDataObject.CongregationLanguageUI.DateOfBirth);
					HelperMethods.ReplaceDocumentText(document, "<GENDER>", _nwsDataObject.CongregationLanguageUI.Gender);
					HelperMethods.ReplaceDocumentText(document, "<OTHER>", _nwsDataObject.CongregationLanguageUI.Other);
					HelperMethods.ReplaceDocumentText(document, "<EMERGENCY_CONTACTS>", _nwsDataObject.CongregationLanguageUI.EmergencyContacts);
					HelperMethods.ReplaceDocumentText(document, "<DATE_IMMERSED>", _nwsDataObject.CongregationLanguageUI.DateImmersed);
					HelperMethods.ReplaceDocumentText(document, "<CLM_STUDENT>", _nwsDataObject.CongregationLanguageUI.CLMStudent);
					HelperMethods.ReplaceDocumentText(document, "<ANOINTED>", _nwsDataObject.CongregationLanguageUI.Anointed);
					HelperMethods.ReplaceDocumentText(document, "<NOTES_SPECIAL_NEEDS>", _nwsDataObject.CongregationLanguageUI.NotesSpecialNeeds);


					// The footer reads as the printed-by label, a space, the program name and the
					// current date in the configured date format.
					HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.PrintedBy + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.ProgramName + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));
					document.Replace("<NAME_TEXT>", _nwsDataObject.GetPersonName(person.ID, nameFormat, "", false), true, true);

					// The person's own address is the default and is only replaced by the family
					// head's address when it is linked and the head has one.
					var address = person.Address;
					if (person.FamilyID > 0)
					{
						// The extra ID > 0 test keeps a family record with a non-positive ID from
						// ever matching.
						var family = _nwsDataObject.FamiliesList.FirstOrDefault(x => x.ID == person.FamilyID && x.ID > 0);

						if (!string.IsNullOrEmpty(family?.Name))
						{
							var familyText = family.Name;
							if (person.FamilyHead)
							{
								familyText += " (" + _nwsDataObject.CongregationLanguageUI.FamilyHead + ")";
							}
							if (!string.IsNullOrWhiteSpace(familyText))
							{
								HelperMethods.ReplaceDocumentText(document, "<FAMILY_TEXT>", familyText);
							}
						}

						// Family heads never take an address from GetFamilyHead; only linked
						// members who are not the head do.
						if (person.LinkAddressToFamily && !person.FamilyHead)
						{
							var familyHead = _nwsDataObject.GetFamilyHead(person);
							if (!string.IsNullOrEmpty(familyHead?.Address))
							{
								address = familyHead.Address;
							}
						}
					}
					// Placeholders skipped here because the value is empty are removed by the
					// regex pass later, leaving the field blank.
					if (!string.IsNullOrEmpty(address))
					{
						HelperMethods.ReplaceDocumentText(document, "<ADDRESS_TEXT>", address);
					}

					// Both addresses are joined, so "a@x" and "b@y" print as "a@x & b@y".
					var email = person.Email;
					if (!string.IsNullOrWhiteSpace(person.Email2))
					{
						email += " & " + person.Email2;
					}
					if (!string.IsNullOrEmpty(email))
					{
						HelperMethods.ReplaceDocumentText(document, "<EMAIL_TEXT>", email);
					}

					// Each present phone gets its own labelled line; the work line is added last
					// and has no line break after it.
					var phone = "";
					if (person.PhoneHome != "")
					{
						phone += _nwsDataObject.CongregationLanguageUI.Home + ": " + person.PhoneHome + Environment.NewLine;
					}
					if (person.PhoneMobile != "")
					{
						phone += _nwsDataObject.CongregationLanguageUI.Mobile + ": " + person.PhoneMobile + Environment.NewLine;
					}
					if (person.PhoneWork != "")
					{
						phone += _nwsDataObject.CongregationLanguageUI.Work + ": " + person.PhoneWork;
					}
					if (!string.IsNullOrEmpty(phone))
					{
						HelperMethods.ReplaceDocumentText(document, "<PHONE_TEXT>", phone);
					}

					// A missing birth date prints as blank rather than leaving the tag for the
					// regex pass.
					HelperMethods.ReplaceDocumentText(document, "<DATE_OF_BIRTH_TEXT>", person.DOB.HasValue ? person.DOB.Value.ToString(_nwsDataObject.Settings.DateFormat) : "");
					// Any gender value other than Female prints the Male label.
					HelperMethods.ReplaceDocumentText(document, "<GENDER_TEXT>", person.Gender == Gender.Female ? _nwsDataObject.CongregationLanguageUI.Female : _nwsDataObject.CongregationLanguageUI.Male);

					// The custom information text comes from the congregation setting and appears
					// only when the person's flag is set.
					var other = "";
					if (person.CustomInformation1)
					{
						other += _nwsDataObject.Congregation.CustomPersonInformation1;
					}
					if (!string.IsNullOrEmpty(other))
					{
						HelperMethods.ReplaceDocumentText(document, "<OTHER_TEXT>", other);
					}
					HelperMethods.ReplaceDocumentText(document, "<DATE_IMMERSED_TEXT>", person.DateOfBaptism.HasValue ? person.DateOfBaptism.Value.ToString(_nwsDataObject.Settings.DateFormat) : "");

					// AllowedHall 0, 1 and 2 add a qualifier after Yes; any other value prints Yes
					// alone.
					var clmStudent = "";
					if (person.CLMStudent)
					{
						clmStudent = _nwsDataObject.CongregationLanguageUI.Yes;
						if (person.AllowedHall == 0)
						{
							clmStudent += " (" + _nwsDataObject.CongregationLanguageUI.AllSchools + ")";
						}
						else if (person.AllowedHall == 1)
						{
							clmStudent += " (" + _nwsDataObject.CongregationLanguageUI.MainOnly + ")";
						}
						else if (person.AllowedHall == 2)
						{
							clmStudent += " (" + _nwsDataObject.CongregationLanguageUI.AuxiliaryAbbreviationOnly + ")";
						}
					}
					else
					{
						clmStudent = _nwsDataObject.CongregationLanguageUI.No;
					}
					HelperMethods.ReplaceDocumentText(document, "<CLM_STUDENT_TEXT>", clmStudent);
					// Only a value equal to true prints Yes; every other value prints No.
					HelperMethods.ReplaceDocumentText(document, "<ANOINTED_TEXT>", person.Anointed == true ? _nwsDataObject.CongregationLanguageUI.Yes : _nwsDataObject.CongregationLanguageUI.No);
					HelperMethods.ReplaceDocumentText(document, "<BELIEVING_FAMILY_MEMBERS_LIVING_WITH_YOU>", _nwsDataObject.CongregationLanguageUI.BelievingFamilyMembersLivingWithYou);
					// Members share the person's positive family ID and exclude the person.
					// Ordering by FamilyHead puts non-heads (false) first and the head last. Only
					// six slots exist, so a seventh member is not printed, and unused slots are
					// cleared by the regex pass.
					var familyMembers = _nwsDataObject.PersonsList.Where(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID && x.ID != person.ID).OrderBy(x=>x.FamilyHead).ToList();
					if (familyMembers.Count > 0)
					{
						HelperMethods.ReplaceDocumentText(document, "<FAMILY_MEMBER1>", GetFamilyPersonText(familyMembers[0]));
					}
					if (familyMembers.Count > 1)
					{
						HelperMethods.ReplaceDocumentText(document, "<FAMILY_MEMBER2>", GetFamilyPersonText(familyMembers[1]));
					}
					if (familyMembers.Count > 2)
					{
						HelperMethods.ReplaceDocumentText(document, "<FAMILY_MEMBER3>", GetFamilyPersonText(familyMembers[2]));
					}
					if (familyMembers.Count > 3)
					{
						HelperMethods.ReplaceDocumentText(document, "<FAMILY_MEMBER4>", GetFamilyPersonText(familyMembers[3]));
					}
					if (familyMembers.Count > 4)
					{
						HelperMethods.ReplaceDocumentText(document, "<FAMILY_MEMBER5>", GetFamilyPersonText(familyMembers[4]));
					}
					if (familyMembers.Count > 5)
					{
						HelperMethods.ReplaceDocumentText(document, "<FAMILY_MEMBER6>", GetFamilyPersonText(familyMembers[5]));
					}

					// Contacts are sorted by their Order value and fill at most three slots, each
					// with a name line followed by the detail lines.
					var emergencyContacts = _nwsDataObject.EmergencyContactsList.Where(x => x.PersonID == person.ID).OrderBy(x=>x.Order).ToList();
					if (emergencyContacts.Count > 0)
					{
						HelperMethods.ReplaceDocumentText(document, "<EMERGENCY_CONTACT1>", GetEmergencyContactName(emergencyContacts[0]) + Environment.NewLine + GetEmergencyContactText(emergencyContacts[0]));
					}
					if (emergencyContacts.Count > 1)
					{
						HelperMethods.ReplaceDocumentText(document, "<EMERGENCY_CONTACT2>", GetEmergencyContactName(emergencyContacts[1]) + Environment.NewLine + GetEmergencyContactText(emergencyContacts[1]));
					}
					if (emergencyContacts.Count > 2)
					{
						HelperMethods.ReplaceDocumentText(document, "<EMERGENCY_CONTACT3>", GetEmergencyContactName(emergencyContacts[2]) + Environment.NewLine + GetEmergencyContactText(emergencyContacts[2]));
					}

					// The lazy pattern removes each remaining tag separately instead of everything
					// between the first "<" and the last ">". This clears unfilled placeholders
					// and lets the next appended copy be filled cleanly.
					var reg = new Regex("<.*?>");
					document.Replace(reg, "");

					if (sendIndividually)
					{
						// The path is built from the attachments folder, the person's ID, display
						// name and the localized report name, plus the extension for the chosen
						// format.
						outputFile = ProgramConstants.ATTACHMENTS_FOLDER + person.ID + "_" + person.DisplayName + " " + _nwsDataObject.CongregationLanguageUI.PersonInformationCheck + HelperMethods.GetAttachmentExtension(fileFormat);
						if (fileFormat == ExportFormat.Word)
						{
							document.SaveToFile(outputFile, FileFormat.Docx);
						}
						else if (fileFormat == ExportFormat.PDF)
						{
							document.SaveToFile(outputFile, FileFormat.PDF);
						}
						else if (fileFormat == ExportFormat.XPS)
						{
							document.SaveToFile(outputFile, FileFormat.XPS);
						}
						else if (fileFormat == ExportFormat.Image)
						{
							// Only page index 0 is rendered to the PNG in individual mode.
							var images = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
							images.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
						}
						// Each individual document is closed after saving, before the next person
						// loads a new template.
						document.Close();
					}
				}

				// The combined document, holding one filled template copy per person, is written
				// once to the caller's path after the loop.
				if (!sendIndividually)
				{
					if (fileFormat == ExportFormat.Word)
					{
						document.SaveToFile(outputFile, FileFormat.Docx);
					}
					else if (fileFormat == ExportFormat.PDF)
					{
						document.SaveToFile(outputFile, FileFormat.PDF);
					}
					else if (fileFormat == ExportFormat.XPS)
					{
						document.SaveToFile(outputFile, FileFormat.XPS);
					}
					else if (fileFormat == ExportFormat.Image)
					{
						// Every page is rendered and the pages are stacked in the one image, so
						// each member's page is in the file.
						HelperMethods.SaveAllPagesAsPng(document, outputFile);
					}
					document.Close();
				}


				return (true, multipleAttachmentList);
			}
			catch (Exception e)
			{
				HelperMethods.ReportException(e, _nwsDataObject.ProgramUI);
				return (false, multipleAttachmentList);
			}
		}

		/// <summary>
		/// Builds a family member's block: the reversed full name, then birth date in the short
		/// date format, phones and email, each on its own labelled line when present.
		/// </summary>
		private string GetFamilyPersonText(Person person)
		{
			var result = person.FullNameReverseComma + Environment.NewLine;
			if (person.DOB.HasValue)
			{
				result += _nwsDataObject.CongregationLanguageUI.DateOfBirth + ": " + person.DOB.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
			}
			if (person.PhoneHome != "")
			{
				result += _nwsDataObject.CongregationLanguageUI.Home + ": " + person.PhoneHome + Environment.NewLine;
			}
			if (person.PhoneMobile != "")
			{
				result += _nwsDataObject.CongregationLanguageUI.Mobile + ": " + person.PhoneMobile + Environment.NewLine;
			}
			if (person.PhoneWork != "")
			{
				result += _nwsDataObject.CongregationLanguageUI.Work + ": " + person.PhoneWork + Environment.NewLine;
			}
			var email = person.Email;
			if (!string.IsNullOrWhiteSpace(person.Email2))
			{
				email += " & " + person.Email2;
			}
			if (!string.IsNullOrWhiteSpace(email))
			{
				result += _nwsDataObject.CongregationLanguageUI.Email + ": " + email + Environment.NewLine;
			}
			// Trimming both '\r' and '\n' removes the final line break, so the block ends on its
			// last filled line.
			return result.TrimEnd(new char[] { '\r', '\n' });
		}

		/// <summary>
		/// For a contact linked to a congregation person, the name comes from PersonsListHere with
		/// the relationship in parentheses. It returns an empty string when that person is not
		/// found. Unlinked contacts use their own stored name, giving "Name (Relationship)".
		/// </summary>
		private string GetEmergencyContactName(EmergencyContact emergencyContact)
		{
			if (emergencyContact.CongregationPersonID != 0)
			{
				var congregationPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == emergencyContact.CongregationPersonID);
				if (congregationPerson != null)
				{
					return congregationPerson.FullNameReverseComma + " (" + emergencyContact.Relationship + ")";
				}
			}
			else
			{
				return emergencyContact.Name + " (" + emergencyContact.Relationship + ")";
			}

			return "";
		}

		/// <summary>
		/// Linked contacts take the address, phones and email from the congregation person, while
		/// the notes still come from the contact record. If the linked person is not found, the
		/// result is empty.
		/// </summary>
		private string GetEmergencyContactText(EmergencyContact emergencyContact)
		{
			var result = "";

			if (emergencyContact.CongregationPersonID != 0)
			{
				var congregationPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == emergencyContact.CongregationPersonID);
				if (congregationPerson != null)
				{
					if (congregationPerson.Address != "")
					{
						// Line breaks inside the address are turned into spaces so the address
						// takes a single line of the block.
						result += congregationPerson.Address.Replace(Environment.NewLine, " ") + Environment.NewLine;
					}
					if (congregationPerson.PhoneHome != "")
					{
						result += _nwsDataObject.CongregationLanguageUI.Home + ": " + congregationPerson.PhoneHome + Environment.NewLine;
					}
					if (congregationPerson.PhoneMobile != "")
					{
						result += _nwsDataObject.CongregationLanguageUI.Mobile + ": " + congregationPerson.PhoneMobile + Environment.NewLine;
					}
					if (congregationPerson.PhoneWork != "")
					{
						result += _nwsDataObject.CongregationLanguageUI.Work + ": " + congregationPerson.PhoneWork + Environment.NewLine;
					}
					var email = congregationPerson.Email;
					if (!string.IsNullOrWhiteSpace(congregationPerson.Email2))
					{
						email += " & " + congregationPerson.Email2;
					}
					if (!string.IsNullOrWhiteSpace(email))
					{
						result += _nwsDataObject.CongregationLanguageUI.Email + ": " + email + Environment.NewLine;
					}
					if (emergencyContact.Notes != "")
					{
						// Notes are appended last without a trailing line break, so they end the
						// block.
						result += emergencyContact.Notes;
					}
				}
			}
			else
			{
				if (emergencyContact.Phone != "")
				{
					// A free-entry contact's Phone value is shown under the Home label.
					result += _nwsDataObject.CongregationLanguageUI.Home + ": " + emergencyContact.Phone + Environment.NewLine;
				}
				if (emergencyContact.Mobile != "")
				{
					result += _nwsDataObject.CongregationLanguageUI.Mobile + ": " + emergencyContact.Mobile + Environment.NewLine;
				}
				if (emergencyContact.Email != "")
				{
					result += _nwsDataObject.CongregationLanguageUI.Email + ": " + emergencyContact.Email + Environment.NewLine;
				}
				if (emergencyContact.Notes != "")
				{
					result += emergencyContact.Notes;
				}
			}

			// Removes the trailing line break left by the last detail line when there are no
			// notes.
			return result.TrimEnd(new char[] { '\r', '\n' });
		}
	}

}
