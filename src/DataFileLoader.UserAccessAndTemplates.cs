/*
 * Loads the program's stored data and imported packages from disk: JSON data files that may be
 * encrypted and gzip-compressed, per-language email templates and version texts, and
 * password-protected zip packages for backups, speaker lists, person transfers, maintenance data
 * and updates. Each zip reader clears a working folder through fileWriter, sets the archive
 * password, validates every entry path with EnsureEntriesWithinFolder and only then extracts; most
 * also check entry names before doing so. Encrypted payloads go through
 * EncryptionHelper.DecryptArgon2idAES256_Auto and, where attempted, GzipStringCodec.Decompress,
 * keeping the raw decrypted text when decompression throws. Most methods log failures through
 * DiagnosticLogger and return an empty result or error string; RestoreBackup may rethrow and
 * LoadSharedPersons lets read and parse errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ionic.Zip;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using Helpers = NWS_Desktop.Helpers;
using UI_Objects = NWS_Desktop.UI_Objects;

public sealed partial class DataFileLoader
{
	/// <summary>
	/// Returns the automatic task list from the versioned data file in the given folder. The result
	/// is an empty list when the file is absent, its content is blank or whitespace, or any step
	/// throws.
	/// </summary>
	public List<TaskAutomatic> LoadAutomaticTasks(string PROGRAM_DATA_FOLDERIN, bool Encrypted)
	{
		// The file name is folder + tasks name + "_" + data version + extension, so the folder
		// argument must already end with a path separator.
		string MyDataFilename = PROGRAM_DATA_FOLDERIN + UI_Objects.ProgramConstants.TASKS_AUTOMATIC_FILENAME + "_" + UI_Objects.ProgramConstants.MY_DATA_VERSION_75 + UI_Objects.ProgramConstants.MY_DATA_FILE_EXTENSION;
		List<TaskAutomatic> TaskAutomatics = [];

		// The payload is passed as a lambda, so the anonymous object is only built if the helper
		// decides to use it.
		Helpers.DiagnosticLogHelper.Write(Helpers.DiagnosticLogHelper.LogEventKind.ReadStarted, "LoadDataFilesAsync()", () => new
		{
			source = nameof(DatabaseType.File),
			storagePath = PROGRAM_DATA_FOLDERIN,
			objectType = nameof(TaskAutomatic),
			filePath = MyDataFilename,
			encryptedRequested = Encrypted,
		}, false);

		if (System.IO.File.Exists(MyDataFilename))
		{
			try
			{
				string loadedData = string.Empty;
				if (Encrypted)
				{
					// DecryptFileContent returns an empty string on decryption failure, which the
					// whitespace check below treats the same as an empty file.
					loadedData = DecryptFileContent(MyDataFilename);
				}
				else
				{
					loadedData = ReadDecryptedFile(MyDataFilename);
				}
				if (!string.IsNullOrWhiteSpace(loadedData))
				{
					TaskAutomatics = JsonConvert.DeserializeObject<List<TaskAutomatic>>(loadedData)!;
					DiagnosticLogHelper.RecordLoadedSnapshot(MyDataFilename, loadedData, TaskAutomatics);
				}
			}
			catch (Exception ex)
			{
				// Logging happens inside the catch, so a failure leaves TaskAutomatics as the
				// empty list created above.
				Helpers.DiagnosticLogHelper.Write(Helpers.DiagnosticLogHelper.LogEventKind.Failed, "LoadDataFilesAsync()", () => new
				{
					source = nameof(DatabaseType.File),
					filePath = MyDataFilename,
					fileExists = File.Exists(MyDataFilename),
				}, true);
				// The error log is written on a thread-pool task that is not awaited, so the
				// method returns without waiting for the write.
				Task.Run(() =>
				{
					DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.LoadTaskAutomaticsAsync [" + MyDataFilename + ']', false);
				});
			}
		}

		return TaskAutomatics;
	}

	/// <summary>
	/// Returns the stored user access settings, or a fresh instance after UnlockAll when no usable
	/// file exists.
	/// </summary>
	public UserAccess LoadUserAccess(string PROGRAM_DATA_FOLDERIN, bool Encrypted)
	{
		string MyDataFilename = PROGRAM_DATA_FOLDERIN + UI_Objects.ProgramConstants.USER_ACCESS_FILENAME + "_" + UI_Objects.ProgramConstants.MY_DATA_VERSION_75 + UI_Objects.ProgramConstants.MY_DATA_FILE_EXTENSION;
		UserAccess UserAccess = new();
		// UnlockAll runs before any file is read, so a missing, blank or failing file still yields
		// an unlocked instance rather than a default-constructed one.
		UserAccess.UnlockAll();

		Helpers.DiagnosticLogHelper.Write(Helpers.DiagnosticLogHelper.LogEventKind.ReadStarted, "LoadDataFilesAsync()", () => new
		{
			source = nameof(DatabaseType.File),
			storagePath = PROGRAM_DATA_FOLDERIN,
			objectType = nameof(UserAccess),
			filePath = MyDataFilename,
			encryptedRequested = Encrypted,
		}, false);

		if (System.IO.File.Exists(MyDataFilename))
		{
			try
			{
				string loadedData = string.Empty;
				if (Encrypted)
				{
					loadedData = DecryptFileContent(MyDataFilename);
				}
				else
				{
					loadedData = ReadDecryptedFile(MyDataFilename);
				}
				// Json.NET turns the literal text "null" into a null object; excluding it keeps
				// the unlocked default instead of returning null.
				if (!string.IsNullOrWhiteSpace(loadedData) && loadedData != "null")
				{
					// A deserialized instance replaces the default entirely, so whatever locks the
					// file holds apply as stored.
					UserAccess = JsonConvert.DeserializeObject<UserAccess>(loadedData)!;
					DiagnosticLogHelper.RecordLoadedSnapshot(MyDataFilename, loadedData, UserAccess);
				}
			}
			catch (Exception ex)
			{
				Helpers.DiagnosticLogHelper.Write(Helpers.DiagnosticLogHelper.LogEventKind.Failed, "LoadDataFilesAsync()", () => new
				{
					source = nameof(DatabaseType.File),
					filePath = MyDataFilename,
					fileExists = File.Exists(MyDataFilename),
				}, true);
				Task.Run(() =>
				{
					DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.LoadUserAccessAsync [" + MyDataFilename + ']', false);
				});
			}
		}

		return UserAccess;
	}

    /// <summary>
    /// Collects email templates from eight category folders under the language's Email folder. The
    /// fallback is decided per category: a folder missing for the requested language is read from
    /// the English folder instead, and a category missing in both contributes nothing.
    /// </summary>
    public List<EmailTemplate> LoadEmailTemplates(string Language)
    {
        try
        {
            List<EmailTemplate> EmailTemplates = [];
            // The position in this list becomes each template's CategoryID, for example
            // "3_Notices" gives 3, so reordering the entries renumbers every category.
            List<string> Categories =
				[
					"0_Announcements",
					"1_Birthdays",
					"2_Invitations",
					"3_Notices",
					"4_Schedules",
					"5_Seminary",
					"6_Reminders",
					"7_Other"
				];
            foreach (string CategoryName in Categories)
            {
                // Paths are built with a backslash separator, so PROGRAM_DATA_FOLDER must end with
                // one for the language folder to resolve.
                if (Directory.Exists(UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER + Language + "\\Email\\" + CategoryName))
                {
                    EmailTemplates.AddRange(ParseEmailTemplates(Categories.IndexOf(CategoryName), Directory.EnumerateFiles(UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER + Language + "\\Email\\" + CategoryName, "*.dat")));
                }
                else if (Directory.Exists(UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER + "English\\Email\\" + CategoryName))
                {
                    EmailTemplates.AddRange(ParseEmailTemplates(Categories.IndexOf(CategoryName), Directory.EnumerateFiles(UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER + "English\\Email\\" + CategoryName, "*.dat")));
                }
            }

            return EmailTemplates;
        }
        catch (Exception ex)
        {
            DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.LoadEmailTemplatesAsync()", false);
        }

        return [];
    }

    /// <summary>
    /// Builds one template per .dat file whose name has an underscore. The text before the first
    /// underscore becomes the ID and the text after it becomes both Name and Subject. For example,
    /// "2_Welcome.dat" gives ID 2 and Name "Welcome", and "2_Welcome_Back.dat" also gives Name
    /// "Welcome", because only the second part is used.
    /// </summary>
    private List<EmailTemplate> ParseEmailTemplates(int CategoryIndex, IEnumerable<string> Files)
    {
        List<EmailTemplate> EmailTemplates = [];
        foreach (string file in Files)
        {
            string[] Filename = Path.GetFileNameWithoutExtension(file).Split('_');
            // Files without an underscore, such as "Welcome.dat", split into one part and are
            // skipped.
            if (Filename.Length > 1)
            {
                // A non-numeric prefix makes int.Parse throw a FormatException, which is not
                // caught here and ends the whole LoadEmailTemplates call.
                int Index = int.Parse(Filename[0]);
                string Name = Filename[1];
                // The file body is read as UTF-8 and stored unchanged as the message text.
                string Message = File.ReadAllText(file, Encoding.UTF8);

                EmailTemplates.Add(new EmailTemplate
                {
                    ID = Index,
                    CategoryID = CategoryIndex,
                    Name = Name,
                    Subject = Name,
                    Message = Message,
                });
            }
        }

        return EmailTemplates;
    }

    /// <summary>
    /// Reads an encrypted data file and returns its plain text, or an empty string when the file is
    /// blank, decryption fails or an exception occurs.
    /// </summary>
    private string DecryptFileContent(string MyDataFilename)
	{
		try
		{
			string loadedData = System.IO.File.ReadAllText(MyDataFilename);
			if (!string.IsNullOrWhiteSpace(loadedData))
			{
				// The result object carries success and value instead of throwing, so failure is
				// checked explicitly on the next line.
				Helpers.EncryptionHelper.CryptoResult DecryptedLoadedData = Helpers.EncryptionHelper.DecryptArgon2idAES256_Auto(loadedData, appContext.Config.DATA_KEY, StringResolver.GetString(-280992872));
				if (DecryptedLoadedData.IsSuccess() == false)
				{
					Helpers.DiagnosticLogHelper.Write(Helpers.DiagnosticLogHelper.LogEventKind.Failed, "LoadEncryptedFileAsync()", () => new
					{
						source = nameof(DatabaseType.File),
						filePath = MyDataFilename,
					}, false);
					Task.Run(() =>
					{
						DiagnosticLogger.WriteErrorLog("DecryptedException(): FAILED", null, "DataOperations.LoadEncryptedFileAsync() [" + MyDataFilename + ']', false);
					});

					return string.Empty;
				}

				// Payloads may be stored with or without gzip compression. When decompression
				// throws, the decrypted text is returned as it is, so both forms load.
				try
				{
					return GzipStringCodec.Decompress(DecryptedLoadedData.Value);
				}
				catch 
				{
					return DecryptedLoadedData.Value;
				}
			}
		}
		catch (Exception ex)
		{
			Helpers.DiagnosticLogHelper.Write(Helpers.DiagnosticLogHelper.LogEventKind.Failed, "LoadEncryptedFileAsync()", () => new
			{
				source = nameof(DatabaseType.File),
				filePath = MyDataFilename,
			}, true);
			Task.Run(() =>
			{
				DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.LoadEncryptedFileAsync() [" + MyDataFilename + ']', false);
			});
		}
		return string.Empty;
	}

	/// <summary>
	/// Decrypts a shared-person file and returns every entry that maps to a SharedPerson with a
	/// positive ID. A decryption failure yields an empty list with no error entry. Exceptions from
	/// reading the file or parsing the JSON array are not caught and reach the caller.
	/// </summary>
	public List<SharedPerson> LoadSharedPersons(string FilePath, List<string> ImportErrors)
	{
		List<SharedPerson> SharedPersons = [];
		string encryptedData = System.IO.File.ReadAllText(FilePath);
		// An empty string is passed as the third decryption argument here, unlike
		// DecryptFileContent.
		Helpers.EncryptionHelper.CryptoResult result = Helpers.EncryptionHelper.DecryptArgon2idAES256_Auto(encryptedData, appContext.Config.DATA_KEY, string.Empty);

		if (result.IsSuccess())
		{
			string lightPersonsJson;
			try
			{
				lightPersonsJson = GzipStringCodec.Decompress(result.Value);
			}
			catch
			{
				lightPersonsJson = result.Value;
			}
			// Parsing into a JArray first lets each element be converted on its own, so one
			// malformed person does not reject the whole import.
			var lightPersonsArray = Newtonsoft.Json.Linq.JArray.Parse(lightPersonsJson);

			foreach (var token in lightPersonsArray)
			{
				try
				{
					var sharedPerson = token.ToObject<SharedPerson>();
					// A null entry or an ID of zero or less is rejected by throwing, so it goes
					// through the same logging and error collection as a conversion failure.
					if (sharedPerson == null || sharedPerson.ID <= 0)
					{
						throw new JsonSerializationException("Malformed person entry in import data.");
					}

					SharedPersons.Add(sharedPerson);
				}
				catch (Exception ex)
				{
					DiagnosticLogger.WriteErrorLog("Failed to parse person: " + ex?.ToString(), ex, "DataOperations.LoadSharedPersonsEncryptedFileAsync()", false);
					// ImportErrors may be null; the null-conditional call then skips collecting
					// the message, and the entry is still logged and skipped.
					ImportErrors?.Add(ex.Message);
					continue;
				}
			}
		}

		return SharedPersons;
	}

	/// <summary>
	/// Extracts a backup archive into the temp folder, either the shared-persons file alone or
	/// every entry. On failure it either rethrows or shows an error box, depending on
	/// throwException.
	/// </summary>
	public void RestoreBackup(string FilePath, bool importPublicForum, bool throwException)
	{
		try
		{
			// Clearing the temp folder first keeps files from an earlier extraction from mixing
			// with this archive's contents.
			fileWriter.ClearTempFolder(true);
			using (var programZip = ZipFile.Read(FilePath))
			{
				// The archive password is the SHA-256 hex of ZIP_KEY, not the key itself; the same
				// derivation is used by the speaker, person and maintenance readers.
				programZip.Password = EncryptionHelper.Sha256Hex(appContext.Config.ZIP_KEY);
				// Every entry path is checked before extraction starts, so a rejected entry aborts
				// the restore before any file is written.
				EnsureEntriesWithinFolder(programZip, UI_Objects.ProgramConstants.TEMP_FOLDER);
				if (importPublicForum)
				{
					// Only the entry whose name exactly matches the versioned shared-persons file
					// name is extracted; a differently versioned name matches nothing.
					programZip.ExtractSelectedEntries(UI_Objects.ProgramConstants.SHARED_PERSONS_FILENAME + "_" + UI_Objects.ProgramConstants.MY_DATA_VERSION_75 + UI_Objects.ProgramConstants.MY_DATA_FILE_EXTENSION, null, UI_Objects.ProgramConstants.TEMP_FOLDER, ExtractExistingFileAction.OverwriteSilently);
				}
				else
				{
					programZip.ExtractAll(UI_Objects.ProgramConstants.TEMP_FOLDER, ExtractExistingFileAction.OverwriteSilently);
				}
			}
		}
		catch (Exception ex)
		{
			if (throwException)
			{
				// throw; preserves the original stack trace for callers that asked for the
				// exception.
				throw;
			}
			// The message box is shown through the application dispatcher, so this works when
			// RestoreBackup runs off the UI thread.
			System.Windows.Application.Current.Dispatcher.Invoke(() =>
			{
				System.Windows.MessageBox.Show("Failed to open file export, please restart the program and try again." + Environment.NewLine + Environment.NewLine + ex.Message, "Program_Lib Desktop v3.0", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
			});

			return;
		}
	}

	/// <summary>
	/// Reads a speaker package and returns an error string, empty on success, with the congregation
	/// and speaker lists. The lists are null when the file is missing, the package lacks the
	/// congregations entry, or an exception occurs.
	/// </summary>
	public (string, List<PublicSpeakerCongregation>, List<Person>) ReadPublicSpeakerPackage(string FilePath, CongregationDataViewModel Language)
	{
		if (File.Exists(FilePath))
		{
			try
			{
				using (var programZip = ZipFile.Read(FilePath))
				{
					// Contains also matches entries whose names include the constant as part of a
					// longer name or a folder path.
					bool containsPublicTalkSchedulesFile = programZip.Any(dt => dt.FileName.Contains(UI_Objects.ProgramConstants.EXPORT_PUBLIC_SPEAKER_CONGREGATIONS_FILENAME));
					if (containsPublicTalkSchedulesFile)
					{
						fileWriter.ClearUpdatesFolder(true);
						programZip.Password = EncryptionHelper.Sha256Hex(appContext.Config.ZIP_KEY);
						EnsureEntriesWithinFolder(programZip, UI_Objects.ProgramConstants.UPDATES_FOLDER);
						programZip.ExtractAll(UI_Objects.ProgramConstants.UPDATES_FOLDER, ExtractExistingFileAction.OverwriteSilently);

						List<PublicSpeakerCongregation> PublicSpeakersCongregations = [];
						List<Person> PublicSpeakers = [];

						// Both files are read from fixed paths after extraction; if either is
						// missing, ReadAllText throws and the catch returns the exception text.
						string data = System.IO.File.ReadAllText(UI_Objects.ProgramConstants.UPDATES_FOLDER + UI_Objects.ProgramConstants.EXPORT_PUBLIC_SPEAKER_CONGREGATIONS_FILENAME);
						// A failed decryption leaves the matching list empty rather than producing
						// an error string.
						var decryptedSpeakerCongregations = EncryptionHelper.DecryptArgon2idAES256_Auto(data, appContext.Config.PUBLIC_SPEAKERS_TRANSFER_KEY, "localData");
						if (decryptedSpeakerCongregations.IsSuccess())
						{
							PublicSpeakersCongregations = JsonConvert.DeserializeObject<List<PublicSpeakerCongregation>>(decryptedSpeakerCongregations.Value)!;
						}

						data = System.IO.File.ReadAllText(UI_Objects.ProgramConstants.UPDATES_FOLDER + UI_Objects.ProgramConstants.EXPORT_PUBLIC_SPEAKERS_FILENAME);
						var decryptedSpeakers = EncryptionHelper.DecryptArgon2idAES256_Auto(data, appContext.Config.PUBLIC_SPEAKERS_TRANSFER_KEY, "localData");
						if (decryptedSpeakers.IsSuccess())
						{
							// NullValueHandling.Ignore skips JSON nulls, so Person properties keep
							// their constructor defaults instead of being set to null.
							PublicSpeakers = JsonConvert.DeserializeObject<List<Person>>(decryptedSpeakers.Value, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })!;
						}

						// The updates folder is cleared again once both lists are in memory, so
						// the decrypted files do not stay on disk after a successful read.
						fileWriter.ClearUpdatesFolder(true);
						return (string.Empty, PublicSpeakersCongregations, PublicSpeakers);
					}
					else
					{
						return (Language.ProgramUI.FileInvalidOrCorrupted, null!, null!);
					}
				}
			}
			catch (Exception ex)
			{
				DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.ImportPublicSpeakerCongregationsAndSpeakersAsync()", false);
				return (ex.ToString(), null!, null!);
			}
		}
		return ("File not found!", null!, null!);
	}

	/// <summary>
	/// Reads a person transfer package into persons, publisher reports and emergency contacts. Any
	/// one of the three files is enough to accept the package, and each list stays empty when its
	/// file is absent or fails to decrypt.
	/// </summary>
	public (string, List<Person>, List<PublisherReport>, List<EmergencyContact>) ReadPersonTransferPackage(string FilePath, CongregationDataViewModel Language)
	{
		if (File.Exists(FilePath))
		{
			try
			{
				using (var programZip = ZipFile.Read(FilePath))
				{
					bool containsPublicTalkSchedulesFile = programZip.Any(dt => dt.FileName.Contains(UI_Objects.ProgramConstants.TRANSFER_PERSON_FILENAME) || dt.FileName.Contains(UI_Objects.ProgramConstants.TRANSFER_PUBLISHER_REPORTS_FILENAME) || dt.FileName.Contains(UI_Objects.ProgramConstants.TRANSFER_EMERGENCY_CONTACTS_FILENAME));
					if (containsPublicTalkSchedulesFile)
					{
						fileWriter.ClearTempFolder(true);
						programZip.Password = EncryptionHelper.Sha256Hex(appContext.Config.ZIP_KEY);
						EnsureEntriesWithinFolder(programZip, UI_Objects.ProgramConstants.TEMP_FOLDER);
						programZip.ExtractAll(UI_Objects.ProgramConstants.TEMP_FOLDER, ExtractExistingFileAction.OverwriteSilently);

						List<Person> Persons = [];
						List<PublisherReport> PublishersReports = [];
						List<EmergencyContact> EmergencyContacts = [];

						//Load Persons file
						if (File.Exists(UI_Objects.ProgramConstants.TEMP_FOLDER + UI_Objects.ProgramConstants.TRANSFER_PERSON_FILENAME))
						{
							string data = File.ReadAllText(UI_Objects.ProgramConstants.TEMP_FOLDER + UI_Objects.ProgramConstants.TRANSFER_PERSON_FILENAME);
							// All three files use PERSONS_TRANSFER_KEY with an empty third
							// argument, and each gets the same decompress-or-raw fallback.
							Helpers.EncryptionHelper.CryptoResult decryptedPersons = Helpers.EncryptionHelper.DecryptArgon2idAES256_Auto(data, appContext.Config.PERSONS_TRANSFER_KEY, string.Empty);
							if (decryptedPersons.IsSuccess())
							{
								string decryptedData;
								try
								{
									decryptedData = GzipStringCodec.Decompress(decryptedPersons.Value);
								}
								catch
								{
									decryptedData = decryptedPersons.Value;
								}
								Persons = JsonConvert.DeserializeObject<List<Person>>(decryptedData, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })!;
							}
						}

						//Load PublisherReports file
						if (File.Exists(UI_Objects.ProgramConstants.TEMP_FOLDER + UI_Objects.ProgramConstants.TRANSFER_PUBLISHER_REPORTS_FILENAME))
						{
							string data = File.ReadAllText(UI_Objects.ProgramConstants.TEMP_FOLDER + UI_Objects.ProgramConstants.TRANSFER_PUBLISHER_REPORTS_FILENAME);
							Helpers.EncryptionHelper.CryptoResult decryptedPublishersReports = Helpers.EncryptionHelper.DecryptArgon2idAES256_Auto(data, appContext.Config.PERSONS_TRANSFER_KEY, string.Empty);
							if (decryptedPublishersReports.IsSuccess())
							{
								string decryptedData;
								try
								{
									decryptedData = GzipStringCodec.Decompress(decryptedPublishersReports.Value);
								}
								catch
								{
									decryptedData = decryptedPublishersReports.Value;
								}
								PublishersReports = JsonConvert.DeserializeObject<List<PublisherReport>>(decryptedData, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })!;
							}
						}

						//Load EmergencyContacts file
						if (File.Exists(UI_Objects.ProgramConstants.TEMP_FOLDER + UI_Objects.ProgramConstants.TRANSFER_EMERGENCY_CONTACTS_FILENAME))
						{
							string data = File.ReadAllText(UI_Objects.ProgramConstants.TEMP_FOLDER + UI_Objects.ProgramConstants.TRANSFER_EMERGENCY_CONTACTS_FILENAME);
							Helpers.EncryptionHelper.CryptoResult decryptedEmergencyContacts = Helpers.EncryptionHelper.DecryptArgon2idAES256_Auto(data, appContext.Config.PERSONS_TRANSFER_KEY, string.Empty);
							if (decryptedEmergencyContacts.IsSuccess())
							{
								string decryptedData;
								try
								{
									decryptedData = GzipStringCodec.Decompress(decryptedEmergencyContacts.Value);
								}
								catch
								{
									decryptedData = decryptedEmergencyContacts.Value;
								}
								EmergencyContacts = JsonConvert.DeserializeObject<List<EmergencyContact>>(decryptedData)!;
							}
						}

						// Temp cleanup runs on an unawaited task, so the method returns its lists
						// while the extracted files may still be present.
						Task.Run(() =>
						{
							fileWriter.ClearTempFolder(true);
						});
						return (string.Empty, Persons, PublishersReports, EmergencyContacts)!;
					}
					else
					{
						return (Language.ProgramUI.FileInvalidOrCorrupted, null!, null!, null!)!;
					}
				}
			}
			catch (Exception ex)
			{
				DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.ImportPublisherFilesAsync()", false);
				return (ex.ToString(), null!, null!, null!)!;
			}
		}
		return ("File not found!", null!, null!, null!)!;
	}

	/// <summary>
	/// Extracts a maintenance categories package into the updates folder and returns an empty
	/// string when both the categories and tasks files are present. The extracted files stay in
	/// that folder, so a separate reader can load them after this check succeeds.
	/// </summary>
	public string CheckMaintenanceCategoriesPackage(string FilePath, CongregationDataViewModel Language)
	{
		if (File.Exists(FilePath))
		{
			try
			{
				using (var programZip = ZipFile.Read(FilePath))
				{
					bool containsMaintenanceCategoriesFile = programZip.Any(dt => dt.FileName.Contains(UI_Objects.ProgramConstants.EXPORT_MAINTENANCE_CATEGORIES_FILENAME));
					if (containsMaintenanceCategoriesFile)
					{
						fileWriter.ClearUpdatesFolder(true);
						programZip.Password = EncryptionHelper.Sha256Hex(appContext.Config.ZIP_KEY);
						EnsureEntriesWithinFolder(programZip, UI_Objects.ProgramConstants.UPDATES_FOLDER);
						programZip.ExtractAll(UI_Objects.ProgramConstants.UPDATES_FOLDER, ExtractExistingFileAction.OverwriteSilently);

						// Detection above only requires the categories entry, but acceptance also
						// requires the tasks file, so a package holding only categories returns
						// the invalid-file message.
						if (File.Exists(UI_Objects.ProgramConstants.UPDATES_FOLDER + UI_Objects.ProgramConstants.EXPORT_MAINTENANCE_CATEGORIES_FILENAME) && File.Exists(UI_Objects.ProgramConstants.UPDATES_FOLDER + UI_Objects.ProgramConstants.EXPORT_MAINTENANCE_TASKS_FILENAME))
						{
							return string.Empty;
						}
						else
						{
							return Language.ProgramUI.FileInvalidOrCorrupted;
						}
					}
					else
					{
						return Language.ProgramUI.FileInvalidOrCorrupted;
					}
				}
			}
			catch (Exception ex)
			{
				DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.ImportMaintenanceFilesAsync()", false);
				return ex.ToString();
			}
		}
		return "File not found!";
	}

	/// <summary>
	/// Extracts a maintenance task-assignments package into the updates folder and returns an empty
	/// string once the assignments file is present there, leaving the file in place for a later
	/// reader.
	/// </summary>
	public string CheckMaintenanceTaskAssignmentsPackage(string FilePath, CongregationDataViewModel Language)
	{
		if (File.Exists(FilePath))
		{
			try
			{
				using (var programZip = ZipFile.Read(FilePath))
				{
					bool containsMaintenanceCategoriesFile = programZip.Any(dt => dt.FileName.Contains(UI_Objects.ProgramConstants.EXPORT_MAINTENANCE_TASK_ASSIGNMENTS_FILENAME));
					if (containsMaintenanceCategoriesFile)
					{
						fileWriter.ClearUpdatesFolder(true);
						programZip.Password = EncryptionHelper.Sha256Hex(appContext.Config.ZIP_KEY);
						EnsureEntriesWithinFolder(programZip, UI_Objects.ProgramConstants.UPDATES_FOLDER);
						programZip.ExtractAll(UI_Objects.ProgramConstants.UPDATES_FOLDER, ExtractExistingFileAction.OverwriteSilently);

						if (File.Exists(UI_Objects.ProgramConstants.UPDATES_FOLDER + UI_Objects.ProgramConstants.EXPORT_MAINTENANCE_TASK_ASSIGNMENTS_FILENAME))
						{
							return string.Empty;
						}
					}
					else
					{
						return Language.ProgramUI.FileInvalidOrCorrupted;
					}
				}
			}
			catch (Exception ex)
			{
				DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.ImportMaintenanceAssignmentsFilesAsync()", false);
				return ex.ToString();
			}
		}
		return "File not found!";
	}

	/// <summary>
	/// Extracts an update archive into the updates folder and returns the path of a file whose name
	/// starts with "program_data", or false with a message.
	/// </summary>
	public (bool, string) ExtractUpdatePackage(string FilePath)
	{
		if (File.Exists(FilePath))
		{
			try
			{
				using (var programZip = ZipFile.Read(FilePath))
				{
					fileWriter.ClearUpdatesFolder(true);
					// Unlike the other readers, this archive uses the configured key directly as
					// its password, without SHA-256 hashing.
					programZip.Password = appContext.Config.IMPORT_FROM_KHS_KEY;
					EnsureEntriesWithinFolder(programZip, UI_Objects.ProgramConstants.UPDATES_FOLDER);
					programZip.ExtractAll(UI_Objects.ProgramConstants.UPDATES_FOLDER, ExtractExistingFileAction.OverwriteSilently);

					// The search includes subfolders, so a "program_data" file nested inside a
					// folder in the archive is still found; with several matches, the first path
					// GetFiles returns is used.
					var files = Directory.GetFiles(UI_Objects.ProgramConstants.UPDATES_FOLDER, "program_data*", SearchOption.AllDirectories)!;
					if (files.Length > 0)
					{
						return (true, files.First());
					}
					else
					{
						return (false, "*/program_data* not found!");
					}
				}
			}
			catch (Exception ex)
			{
				DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.ImportBackupFilesAsync()", false);
				return (false, "Unzip error:" + ex.ToString());
			}
		}
		return (false, "Backup file not found!");
	}

	/// <summary>
	/// Throws IOException if any zip entry would resolve outside targetFolder once relative
	/// segments are applied. A null or empty target means the current directory.
	/// </summary>
	private static void EnsureEntriesWithinFolder(ZipFile zip, string targetFolder)
	{
		string baseFull = Path.GetFullPath(string.IsNullOrEmpty(targetFolder) ? "." : targetFolder);
		// The trailing separator keeps a sibling folder from passing the prefix test: without it,
		// "C:\Temp2\x" would start with "C:\Temp".
		if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			baseFull += Path.DirectorySeparatorChar;
		}
		foreach (ZipEntry entry in zip)
		{
			// GetFullPath resolves ".." segments. For example, with base "C:\Temp\", the entry
			// "..\x.dat" becomes "C:\x.dat", fails the prefix test and throws.
			string entryFull = Path.GetFullPath(Path.Combine(baseFull, entry.FileName));
			// The comparison ignores case, matching the case-insensitive paths of Windows file
			// systems.
			if (!entryFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
			{
				throw new IOException("Zip entry lies outside the target folder: " + entry.FileName);
			}
		}
	}

	/// <summary>
	/// Returns the version overview text for a language, or an empty string if the file is missing
	/// or cannot be read; there is no English fallback here.
	/// </summary>
	public string ReadVersionOverview(string LanguageCode)
	{
		string releaseNotesFile = UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER + LanguageCode + "\\Version\\" + UI_Objects.ProgramConstants.VERSION_OVERVIEW_FILENAME;
		if (File.Exists(releaseNotesFile))
		{
			try
			{
				return File.ReadAllText(releaseNotesFile);
			}
			catch (Exception ex)
			{
				DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.GetVersionOverview()", false);
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Returns the release notes for a language from its Version folder, with the same empty-string
	/// result on a missing or unreadable file.
	/// </summary>
	public string ReadReleaseNotes(string LanguageCode)
	{
		string releaseNotesFile = UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER + LanguageCode + "\\Version\\" + UI_Objects.ProgramConstants.VERSION_RELEASE_NOTES_FILENAME;
		if (File.Exists(releaseNotesFile))
		{
			try
			{
				return File.ReadAllText(releaseNotesFile);
			}
			catch (Exception ex)
			{
				DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.GetReleaseNotes()", false);
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Lists every file in the automatic backup folder as a ReportFile whose FileName has no
	/// extension. The result is an empty list if the folder is missing.
	/// </summary>
	public List<ReportFile> LoadAutomaticBackups()
	{
		List<ReportFile> backupFiles = [];

		try
		{
			if (Directory.Exists(UI_Objects.ProgramConstants.AUTOMATIC_BACKUP_FOLDER))
			{
				DirectoryInfo d = new(UI_Objects.ProgramConstants.AUTOMATIC_BACKUP_FOLDER);
				foreach (var file in d.GetFiles())
				{
					backupFiles.Add(new ReportFile
					{
						FilePath = file.FullName,
						FileName = Path.GetFileNameWithoutExtension(file.Name)
					});
				}
			}
		}
		catch (Exception ex)
		{
			DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, "DataOperations.GetBackupFiles()", false);
		}
		// Reverse flips the order GetFiles returned. It runs after the catch, so it also applies
		// to a list left partial by an exception.
		backupFiles.Reverse();
		return backupFiles;
	}
}
