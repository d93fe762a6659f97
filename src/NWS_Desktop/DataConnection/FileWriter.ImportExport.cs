using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ionic.Zip;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// What the import/export screen reads and writes through the file writer: the data object's
    /// congregation, persons and contacts, the field service reports, and the person transfer file.
    /// </summary>
    public partial class FileWriter
    {
        public string CurrentCongregation => DataObject.Congregation?.Name;

        /// <summary>The congregation with its own persons (moved and removed persons left out).</summary>
        public Task<(Congregation Congregation, List<Person> Persons)> GetCongregation(LoadCongregationTypes loadTypes)
        {
            return Task.FromResult((DataObject.Congregation, DataObject.PersonsListHere));
        }

        /// <summary>
        /// The program keeps no record of work beyond its reports: the record holds no territory
        /// code, so nothing blocks the exports.
        /// </summary>
        public Task<RecordOfWork> LoadRecordOfWork(DateTime? date = null) => Task.FromResult(new RecordOfWork());

        public Task<List<EmergencyContact>> LoadEmergencyContacts() => Task.FromResult(DataObject.EmergencyContactsList);

        /// <summary>The neighbour congregations and the persons of this congregation who give talks away.</summary>
        public Task<PublicSpeakerInfo> GetPublicCongregationContactsInfo()
        {
            return Task.FromResult(new PublicSpeakerInfo
            {
                OutspeakerCongregations = DataObject.PublicSpeakerCongregationsList,
                SpeakersInCongregation = DataObject.PersonsListHere.Where(a => a.UseForPublicTalksAway).ToList()
            });
        }

        /// <summary>Writes the publisher and congregation reports into the folder as JSON files.</summary>
        public void ExportFieldServiceReportsToFixedFormat(string folder)
        {
            File.WriteAllText(Path.Combine(folder, ProgramConstants.EXPORT_PUBLISHER_RECORDS_FILENAME + ".json"), JsonConvert.SerializeObject(DataObject.PublisherReportsList));
            File.WriteAllText(Path.Combine(folder, ProgramConstants.EXPORT_CONGREGATION_FIELD_SERVICE_REPORTS_FILENAME + ".json"), JsonConvert.SerializeObject(DataObject.CongregationFieldServiceReportsList));
        }

        /// <summary>
        /// Writes a person transfer package as the program's person import reads it: a zip under the
        /// backup password holding the persons, reports and emergency contacts, each encrypted with
        /// the transfer key.
        /// </summary>
        public void TransferPersonsToNWScheduler(List<Person> persons, List<PublisherReport> publisherReports, List<EmergencyContact> emergencyContacts, string filePath)
        {
            using ZipFile zip = new ZipFile { Password = EncryptionHelper.Sha256Hex(DataObject.Config.ZIP_KEY), Encryption = EncryptionAlgorithm.WinZipAes256 };
            zip.AddEntry(ProgramConstants.TRANSFER_PERSON_FILENAME, EncryptionHelper.EncryptArgon2idAES256(JsonConvert.SerializeObject(persons), DataObject.Config.PERSONS_TRANSFER_KEY));
            zip.AddEntry(ProgramConstants.TRANSFER_PUBLISHER_REPORTS_FILENAME, EncryptionHelper.EncryptArgon2idAES256(JsonConvert.SerializeObject(publisherReports), DataObject.Config.PERSONS_TRANSFER_KEY));
            zip.AddEntry(ProgramConstants.TRANSFER_EMERGENCY_CONTACTS_FILENAME, EncryptionHelper.EncryptArgon2idAES256(JsonConvert.SerializeObject(emergencyContacts), DataObject.Config.PERSONS_TRANSFER_KEY));
            zip.Save(filePath);
        }
    }
}
