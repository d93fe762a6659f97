using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using System.Collections.Generic;

/// <summary>
/// The readers the import/export screen calls, handing on to the program's importers.
/// </summary>
internal static partial class DynamicCallSites2
{
	/// <summary>
	/// The persons of a KHS member list CSV (read by the program's KHS reader) with its error log.
	/// The field service groups the reader makes, which the persons point at, are saved as the
	/// program's other person importers save theirs. The reader reads no dates by format, so the
	/// date format is not used.
	/// </summary>
	public static (string, List<Person>) ReadPersonsFromKHS(string fileName, CongregationDataViewModel data, string dateFormat)
	{
		var (errorLog, groups, persons) = new DataImporterKHSStandard(data).ImportDataFromKHS(fileName);
		foreach (var group in groups)
			data.SaveFieldServiceGroup(group, false);
		return (errorLog, persons);
	}

	/// <summary>The public speakers of a CSV file for the given congregation, with the import log.</summary>
	public static (string, List<Person>) ImportPeople(CongregationDataViewModel data, PublicSpeakerCongregation publicSpeakerCongregation, string fileName)
	{
		return DataImporterCSV.ImportPublicSpeakersFromCSV(data, publicSpeakerCongregation, fileName);
	}

	/// <summary>Imports the territory addresses of the CSV rows into the selected territory; answers the log.</summary>
	public static string ImportFromCSV(List<dynamic> records, CongregationDataViewModel data, Territory selectedTerritory)
	{
		return DataImporterCSV.ImportTerritoryAddressesFromCSV(records, data, selectedTerritory);
	}
}
