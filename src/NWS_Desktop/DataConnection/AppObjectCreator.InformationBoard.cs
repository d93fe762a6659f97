/*
 * Builds the encrypted information-board payload from congregation announcements and documents.
 * Each item becomes a dynamic object with short property keys. The announcement list goes under cA
 * and the document list under cD. The combined object is serialized with Json.NET, then passed
 * with the congregation data key to CompressEncryptAppData. Announcement attachments may be
 * uploaded during the build through one of two sharing connectors. The first failure stops the
 * announcement loop and comes back as log text rather than as an exception.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        public static async Task<(string, string)> CreateInformationBoardObject(NWSDataObject _nwsDataObject, List<CongregationAnnouncement> congregationAnnouncements,
            List<CongregationDocument> documentsAndLetters)
        {
            dynamic informationBoardObject = new ExpandoObject();
            // Collects the log text from both builders, so the caller gets one string. An empty
            // string means neither builder reported anything.
            string allLogs = "";

            (List<ExpandoObject> congregationAnnouncementObjects, string logs) = await CreateAnnouncementsObject(_nwsDataObject, congregationAnnouncements);
            allLogs += logs;
            // The list is stored even if the builder stopped early, so the payload can hold only
            // the announcements processed before a failure.
            informationBoardObject.cA = congregationAnnouncementObjects;

            (List<ExpandoObject> documentsObjects, string logs2) = await CreateDocumentsObject(_nwsDataObject, documentsAndLetters);
            allLogs += logs2;
            informationBoardObject.cD = documentsObjects;
            

            // The whole object is serialized and encrypted regardless of the log contents. Callers
            // must inspect the returned logs to detect a partial payload.
            string jsonAppObject = JsonConvert.SerializeObject(informationBoardObject, jsonSettings);
            dynamic appObject = CompressEncryptAppData(jsonAppObject, _nwsDataObject.AppCongregationDataKey);
            
            return (appObject, allLogs);
        }


        /// <summary>
        /// Maps each announcement in order and stops at the first attachment problem or exception.
        /// It returns the objects built so far together with an error message, or an empty message
        /// when every item succeeded.
        /// </summary>
        private static async Task<(List<ExpandoObject>, string logs)> CreateAnnouncementsObject(NWSDataObject _nwsDataObject, List<CongregationAnnouncement> congregationAnnouncements)
        {
            List<ExpandoObject> congregationAnnouncementObjects = new();

            try
            {
                foreach (var congregationAnnouncement in congregationAnnouncements)
                {
                    dynamic announcementObject = new ExpandoObject();

                    announcementObject.ID = congregationAnnouncement.ID.ToString();
                    announcementObject.ti = congregationAnnouncement.Title;
                    announcementObject.des = congregationAnnouncement.Announcement;
                    announcementObject.o = congregationAnnouncement.Order;
                    // The t and dAD keys are added only when their dates are set, whereas eD is
                    // always added and holds null when there is no expiry date.
                    if (congregationAnnouncement.SendToAppDate != null)
                        announcementObject.t = ((DateTime)congregationAnnouncement.SendToAppDate).ToString("yyyy-MM-dd HH\':\'mm\':\'ss", CultureInfo.InvariantCulture);
                    if (congregationAnnouncement.DisplayAfterDate != null)
                        announcementObject.dAD = ((DateTime)congregationAnnouncement.DisplayAfterDate).ToString("yyyy-MM-dd HH\':\'mm\':\'ss", CultureInfo.InvariantCulture);
                    announcementObject.eD = congregationAnnouncement.ExpiryDate?.ToString("yyyy-MM-dd HH\':\'mm\':\'ss", CultureInfo.InvariantCulture);
                    announcementObject.l = NWS_Desktop.Helpers.HelperMethods.CreateLink(congregationAnnouncement.Link);

                    string announcementAttachmentLocalFileName = "";
                    string announcementAttachmentDownloadURL = "";

                    // With no local attachment path, aFN and aDURL stay empty strings.
                    if (!string.IsNullOrWhiteSpace(congregationAnnouncement.AttachmentLocalPath))
                    {
                        // An announcement that already has both a server file name and a download
                        // URL is reused without uploading again.
                        if (!string.IsNullOrWhiteSpace(congregationAnnouncement.AttachmentDownloadURL)
                            && !string.IsNullOrWhiteSpace(congregationAnnouncement.ServerFileName))
                        {
                            announcementAttachmentLocalFileName = congregationAnnouncement.ServerFileName;
                            announcementAttachmentDownloadURL = congregationAnnouncement.AttachmentDownloadURL;
                        }
                        else if (File.Exists(congregationAnnouncement.AttachmentLocalPath))
                        {
                            bool uploaded = false;
                            string errorMessage = "";

                            // The Settings flag chooses which sharing connector performs the
                            // upload.
                            if (_nwsDataObject.Settings.IsNewSharingServer)
                                (uploaded, errorMessage) = await _nwsDataObject.SharingConnector1.UploadAnnouncementAttachment(congregationAnnouncement);
                            else
                                (uploaded, errorMessage) = await _nwsDataObject.SharingConnector.UploadAnnouncementAttachment(congregationAnnouncement);

                            // Both values are read back from the announcement after the upload
                            // call, so whatever the connector set on it is what gets sent.
                            if (uploaded)
                            {
                                announcementAttachmentLocalFileName = congregationAnnouncement.ServerFileName;
                                announcementAttachmentDownloadURL = congregationAnnouncement.AttachmentDownloadURL;
                            }
                            else
                            {
                                // Ends the whole loop here. Later announcements are skipped, and
                                // the connector's message becomes the log text.
                                return (congregationAnnouncementObjects, errorMessage);
                            }
                        }
                        else
                        {
                            // Builds a localized message naming the announcement and its missing
                            // file path, followed by the user's options.
                            string errMessage = Environment.NewLine + _nwsDataObject.ProgramUI.CongregationAnnouncement + " " + _nwsDataObject.ProgramUI.Error +
                                ": " + congregationAnnouncement.Title + Environment.NewLine + _nwsDataObject.ProgramUI.CongregationAnnouncementAttachmentNotExistMessage1 + Environment.NewLine + 
                                "(" + congregationAnnouncement.AttachmentLocalPath + ")" + Environment.NewLine + Environment.NewLine + 
                                _nwsDataObject.ProgramUI.YouHaveTheFollowingOptions + Environment.NewLine + 
                                _nwsDataObject.ProgramUI.CongregationAnnouncementAttachmentNotExistMessage3 + Environment.NewLine + 
                                _nwsDataObject.ProgramUI.CongregationAnnouncementAttachmentNotExistMessage4;
                            return (congregationAnnouncementObjects, errMessage);
                        }
                    }

                    // aN carries LocalFileName even when no attachment path is set.
                    announcementObject.aN = congregationAnnouncement.LocalFileName;
                    announcementObject.aFN = announcementAttachmentLocalFileName;
                    announcementObject.aDURL = announcementAttachmentDownloadURL;

                    congregationAnnouncementObjects.Add(announcementObject);
                }

                return (congregationAnnouncementObjects, "");
            }
            catch (Exception e)
            {
                // Any exception also ends the build, returning the partial list plus the exception
                // text.
                Debug.WriteLine(e.ToString());
                return (congregationAnnouncementObjects, "Error CreateAnnouncementObject: " + e.ToString());
            }

            
        }
    }

}
