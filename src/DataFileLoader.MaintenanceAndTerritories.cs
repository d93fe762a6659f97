/*
 * Reads each stored user-data collection (maintenance tasks and categories, visit activities,
 * schedules, roles, territories with their addresses, apartments, assignments, campaigns,
 * categories, areas and labels, devices, email templates and user tasks) from a JSON file into a
 * typed list. Each loader follows the same path: it builds the file name from the folder, a
 * per-collection name constant, the shared data-version constant and the extension, then logs a
 * read-start event. If the file exists, it gets the text by decryption or by a plain read,
 * deserializes it with Newtonsoft.Json and records the loaded snapshot. An exception raised while
 * reading, parsing or recording the snapshot is logged and swallowed, so callers always receive a
 * non-null list, empty when nothing could be loaded.
 */
using Google.Cloud.Firestore.V1;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

public sealed partial class DataFileLoader
{
    #region Custom (User) Settings Data
    /// <summary>
    /// Returns the maintenance tasks stored under pathToFile, or an empty list when the file is
    /// absent, blank, holds a JSON null, or fails to read or parse. pathToFile is joined by plain
    /// concatenation, so it must already end with a directory separator: given a folder written as
    /// Data rather than Data\, the collection name is glued onto the folder name and the file is
    /// looked up beside that folder instead of inside it.
    /// </summary>
    public List<MaintenanceTask> LoadMaintenanceTasks(string pathToFile, bool isEncrypted)
    {
        // The name is laid out as folder + collection constant + underscore + MY_DATA_VERSION_75 +
        // extension; every loader in this file uses this layout, so a file saved under any other
        // version constant is not found and yields an empty list.
        string finalPathToFile = pathToFile + ProgramConstants.MAINTENANCE_TASKS_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        // This empty list is the result on every path that does not parse data successfully, which
        // is why the method never returns null.
        List<MaintenanceTask> list = new List<MaintenanceTask>();
        // The payload is passed as a lambda, so its fields, including this existence check, are
        // built only if and when the helper evaluates it; the last argument is false here and true
        // on the failure entry in the catch block.
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"MaintenanceTasks", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        // File.Exists is checked again here rather than reusing the logged value; a missing file
        // skips the try block entirely and is not treated as an error, so nothing reaches the
        // error log.
        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                // isEncrypted chooses the reader: DecryptFileContent for encrypted files,
                // ReadDecryptedFile for plain ones. Both calls sit inside the try, so an exception
                // from either ends in the catch block with the list still empty.
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                // Empty or whitespace-only text is skipped without parsing, which keeps the empty
                // list and records no snapshot.
                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    // A file containing only the JSON literal null makes DeserializeObject return
                    // null, which the ?? replaces with a new empty list; malformed JSON throws
                    // instead and goes to the catch block.
                    list = JsonConvert.DeserializeObject<List<MaintenanceTask>>(jsonText) ?? new List<MaintenanceTask>();
                    // The snapshot is recorded only after a successful parse. Because list is
                    // assigned first, an exception thrown from this call still leaves the parsed
                    // items to be returned, while the catch block logs it as a load failure.
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                // The failure entry carries the file name, the exception's type name under the
                // Length key, and its message; this call happens before the method returns.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"MaintenanceTasks", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                // The full error text is written on a thread-pool task whose result is discarded,
                // so the method returns the empty list without waiting, and an exception thrown
                // inside that task is not observed here. The lambda captures ex, keeping it alive
                // until the task runs.
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading MaintenanceTasks - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        // Reached on every path, including after a caught exception: the caller gets either the
        // parsed items or an empty list, and cannot tell a missing file from a failed load by the
        // result alone.
        return list;
    }

    /// <summary>
    /// Loads maintenance task categories with the same steps as LoadMaintenanceTasks, from the
    /// MAINTENANCE_TASK_CATEGORIES_FILENAME file, logging under the MaintenanceTaskCategories
    /// label; the same empty-list result covers missing, blank, null and failing input.
    /// </summary>
    public List<MaintenanceTaskCategory> LoadMaintenanceTaskCategories(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.MAINTENANCE_TASK_CATEGORIES_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<MaintenanceTaskCategory> list = new List<MaintenanceTaskCategory>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"MaintenanceTaskCategories", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<MaintenanceTaskCategory>>(jsonText) ?? new List<MaintenanceTaskCategory>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);  
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"MaintenanceTaskCategories", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading MaintenanceTaskCategories - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads visit activities as COVisitActivity objects from the CO_VISIT_ACTIVITIES_FILENAME
    /// file; the log label is COVisitActivities, so diagnostic entries for this file are found
    /// under that name rather than the method name.
    /// </summary>
    public List<COVisitActivity> LoadCoVisitActivities(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.CO_VISIT_ACTIVITIES_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<COVisitActivity> list = new List<COVisitActivity>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"COVisitActivities", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<COVisitActivity>>(jsonText) ?? new List<COVisitActivity>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);  
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"COVisitActivities", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading COVisitActivities - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads schedules from the CUSTOM_SCHEDULES_FILENAME file; both log entries and the error log
    /// text use the label CustomSchedules, while the method and element type say Schedule.
    /// </summary>
    public List<Schedule> LoadSchedules(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.CUSTOM_SCHEDULES_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<Schedule> list = new List<Schedule>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"CustomSchedules", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<Schedule>>(jsonText) ?? new List<Schedule>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"CustomSchedules", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading CustomSchedules - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads roles from the ROLES_FILENAME file through the shared read, parse and snapshot steps;
    /// a read or parse failure gives an empty role list, logged under Roles.
    /// </summary>
    public List<Role> LoadRoles(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.ROLES_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<Role> list = new List<Role>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"Roles", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<Role>>(jsonText) ?? new List<Role>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"Roles", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading Roles - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads territories from TERRITORIES_FILENAME. The address, apartment, assignment, campaign,
    /// category, area and label loaders that follow each read their own file, and nothing here
    /// links their records to these territories, so each list comes back on its own and one failing
    /// file leaves the others unaffected.
    /// </summary>
    public List<Territory> LoadTerritories(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.TERRITORIES_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<Territory> list = new List<Territory>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"Territories", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<Territory>>(jsonText) ?? new List<Territory>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"Territories", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading Territories - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads territory addresses from TERRITORY_ADDRESSES_FILENAME under the TerritoryAddresses
    /// label; an empty result may mean the file is missing, blank or failed to parse, and only the
    /// diagnostic log tells these cases apart.
    /// </summary>
    public List<TerritoryAddress> LoadTerritoryAddresses(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.TERRITORY_ADDRESSES_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<TerritoryAddress> list = new List<TerritoryAddress>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"TerritoryAddresses", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<TerritoryAddress>>(jsonText) ?? new List<TerritoryAddress>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"TerritoryAddresses", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading TerritoryAddresses - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads apartment records from TERRITORY_ADDRESS_APARTMENTS_FILENAME; like every loader here,
    /// it tries only the one folder and versioned name and does not fall back to another version or
    /// location.
    /// </summary>
    public List<TerritoryAddressApartment> LoadTerritoryAddressApartments(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.TERRITORY_ADDRESS_APARTMENTS_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<TerritoryAddressApartment> list = new List<TerritoryAddressApartment>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"TerritoryAddressApartments", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<TerritoryAddressApartment>>(jsonText) ?? new List<TerritoryAddressApartment>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"TerritoryAddressApartments", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading TerritoryAddressApartments - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads territory assignments from TERRITORY_ASSIGNMENTS_FILENAME. The isEncrypted flag must
    /// match how the file was stored, because this code does not inspect the content; it only picks
    /// decryption or a plain read from the flag.
    /// </summary>
    public List<TerritoryAssignment> LoadTerritoryAssignments(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.TERRITORY_ASSIGNMENTS_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<TerritoryAssignment> list = new List<TerritoryAssignment>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"TerritoryAssignments", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<TerritoryAssignment>>(jsonText) ?? new List<TerritoryAssignment>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"TerritoryAssignments", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading TerritoryAssignments - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads territory campaigns from TERRITORY_CAMPAIGNS_FILENAME, returning a new list instance
    /// on every call, so changes made to one returned list do not carry into later loads.
    /// </summary>
    public List<TerritoryCampaign> LoadTerritoryCampaigns(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.TERRITORY_CAMPAIGNS_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<TerritoryCampaign> list = new List<TerritoryCampaign>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"TerritoryCampaigns", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<TerritoryCampaign>>(jsonText) ?? new List<TerritoryCampaign>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"TerritoryCampaigns", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading TerritoryCampaigns - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads territory categories from TERRITORY_CATEGORIES_FILENAME under the TerritoryCategories
    /// label; this is a separate file and element type from the maintenance task categories loaded
    /// by LoadMaintenanceTaskCategories.
    /// </summary>
    public List<TerritoryCategory> LoadTerritoryCategories(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.TERRITORY_CATEGORIES_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<TerritoryCategory> list = new List<TerritoryCategory>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"TerritoryCategories", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<TerritoryCategory>>(jsonText) ?? new List<TerritoryCategory>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"TerritoryCategories", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading TerritoryCategories - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads territory areas from TERRITORY_AREAS_FILENAME; the read-start entry is written before
    /// the existence check, so an absent file still produces that entry, and no other entry follows
    /// it.
    /// </summary>
    public List<TerritoryArea> LoadTerritoryAreas(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.TERRITORY_AREAS_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<TerritoryArea> list = new List<TerritoryArea>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"TerritoryAreas", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<TerritoryArea>>(jsonText) ?? new List<TerritoryArea>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"TerritoryAreas", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading TerritoryAreas - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads territory labels from TERRITORY_LABELS_FILENAME with the same failure handling: a
    /// caught exception is recorded twice, once as a Failed entry labelled TerritoryLabels and once
    /// through the background error log.
    /// </summary>
    public List<TerritoryLabel> LoadTerritoryLabels(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.TERRITORY_LABELS_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<TerritoryLabel> list = new List<TerritoryLabel>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"TerritoryLabels", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<TerritoryLabel>>(jsonText) ?? new List<TerritoryLabel>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"TerritoryLabels", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading TerritoryLabels - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads devices from DEVICES_FILENAME. The steps match the other loaders except in logging:
    /// the read-start payload carries IsEncrypted as the text True or False, and a caught exception
    /// goes only to the background error log, with no Failed entry through DiagnosticLogHelper.
    /// </summary>
    public List<Device> LoadDevices(string pathToFile, bool isEncrypted)
    {
        // lIE is a local copy of isEncrypted, captured by the payload lambda and used to choose
        // the reader.
        bool lIE = isEncrypted;
        List<Device> theDevices = new List<Device>();

        string finalPathToFile = pathToFile + ProgramConstants.DEVICES_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"Devices", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = lIE ? @"True" : @"False" }, false);
        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = lIE ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    // A JSON null here also falls back to an empty list, so theDevices is never
                    // null when returned.
                    theDevices = JsonConvert.DeserializeObject<List<Device>>(jsonText) ?? new List<Device>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, theDevices);  
                }
            }
            catch (System.Exception ex)
            {
                // This fire-and-forget task is the only failure record for devices, so the empty
                // list may be returned before the error is written.
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading Devices - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return theDevices;
    }

    /// <summary>
    /// Loads email templates from EMAIL_TEMPLATES_FILENAME under the EmailTemplates label; an empty
    /// list is returned when the file is missing, blank, null or fails to load.
    /// </summary>
    public List<EmailTemplate> LoadEmailTemplates(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.EMAIL_TEMPLATES_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<EmailTemplate> list = new List<EmailTemplate>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"EmailTemplates", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);

        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<EmailTemplate>>(jsonText) ?? new List<EmailTemplate>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"EmailTemplates", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading EmailTemplates - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        return list;
    }

    /// <summary>
    /// Loads user tasks from TASKS_USER_FILENAME, logging under UserTasks. The JSON must be an
    /// array that fits List&lt;UserTask&gt;, since a JSON object at the top level makes
    /// DeserializeObject throw, which sends the method to its catch block and an empty result.
    /// </summary>
    public List<UserTask> LoadUserTasks(string pathToFile, bool isEncrypted)
    {
        string finalPathToFile = pathToFile + ProgramConstants.TASKS_USER_FILENAME + @"_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        List<UserTask> list = new List<UserTask>();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, @"UserTasks", () => new { FileName = Path.GetFileName(finalPathToFile), Exists = File.Exists(finalPathToFile), IsEncrypted = isEncrypted }, false);
        
        if (File.Exists(finalPathToFile) == true)
        {
            try
            {
                string jsonText = isEncrypted ? DecryptFileContent(finalPathToFile) : ReadDecryptedFile(finalPathToFile);

                if (string.IsNullOrWhiteSpace(jsonText) == false)
                {
                    list = JsonConvert.DeserializeObject<List<UserTask>>(jsonText) ?? new List<UserTask>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(finalPathToFile, jsonText, list);
                }
            }
            catch (System.Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, @"UserTasks", () => new { FileName = Path.GetFileName(finalPathToFile), Length = ex.GetType().Name, Message = ex.Message }, true);
                _ = Task.Run(() => { DiagnosticLogger.WriteErrorLog("Error loading UserTasks - " + System.Environment.NewLine + ex.ToString(), ex, @"Error", false); });
            }
        }

        // Returns either the parsed tasks or the empty list created at the start.
        return list;
    }
    #endregion
}
