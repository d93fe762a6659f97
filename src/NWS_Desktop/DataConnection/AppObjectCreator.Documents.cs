/*
 * Turns each congregation document into a dynamic object with short property names and returns the
 * list with an error string that is empty on success. Documents are handled in order. An
 * attachment that has a local path but no server file name or download URL yet is uploaded first,
 * through one of two sharing connectors chosen by a setting. The first failed upload or missing
 * local file stops the loop and returns the objects built so far with a message, and any exception
 * is caught and reported the same way.
 */
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;


namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        /// <summary>
        /// Callers must check the string: when it is non-empty, the list holds only the documents
        /// before the one that failed.
        /// </summary>
        private static async Task<(List<ExpandoObject>, string)> CreateDocumentsObject(NWSDataObject _nwsDataObject, List<CongregationDocument> congregationDocuments)
        {
            var congregationDocumentObjects = new List<ExpandoObject>();

            try
            {
                foreach (var congregationDocument in congregationDocuments)
                {
                    dynamic documentObject = new ExpandoObject();
                    documentObject.ID = congregationDocument.ID.ToString();
                    documentObject.ti = congregationDocument.Title;
                    documentObject.o = congregationDocument.Order;

                    // t and dAD are added only when their dates have values, so otherwise the
                    // property is absent. eD is always added, with a null value when there is no
                    // expiry date.
                    if (congregationDocument.SendToAppDate.HasValue)
                    {
                        // The invariant culture keeps the date format independent of the machine's
                        // locale settings.
                        documentObject.t = congregationDocument.SendToAppDate.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                    }

                    if (congregationDocument.DisplayAfterDate.HasValue)
                    {
                        documentObject.dAD = congregationDocument.DisplayAfterDate.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                    }

                    documentObject.eD = congregationDocument.ExpiryDate?.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                    documentObject.l = HelperMethods.CreateLink(congregationDocument.Link);

                    // Both values stay empty strings when the document has no local attachment
                    // path, and they are written that way into aFN and aDURL.
                    var attachExt = "";
                    var attachDownloadURL = "";
                    if (!string.IsNullOrWhiteSpace(congregationDocument.AttachmentLocalPath))
                    {
                        // An existing server file name and download URL mean the attachment is
                        // already on the server, so it is not uploaded again.
                        if (!string.IsNullOrWhiteSpace(congregationDocument.AttachmentDownloadURL)
                            && !string.IsNullOrWhiteSpace(congregationDocument.ServerFileName))
                        {
                            attachExt = congregationDocument.ServerFileName;
                            attachDownloadURL = congregationDocument.AttachmentDownloadURL;
                        }
                        else if (File.Exists(congregationDocument.AttachmentLocalPath))
                        {
                            var uploadSuccessful = false;
                            var uploadError = "";

                            // After a successful upload, the server file name and URL are read
                            // back from the same document object, just as in the already-uploaded
                            // branch.
                            if (_nwsDataObject.Settings.IsNewSharingServer)
                            {
                                (uploadSuccessful, uploadError) = await _nwsDataObject.SharingConnector1.UploadDocumentAttachment(congregationDocument);
                            }
                            else
                            {
                                (uploadSuccessful, uploadError) = await _nwsDataObject.SharingConnector.UploadDocumentAttachment(congregationDocument);
                            }

                            if (uploadSuccessful)
                            {
                                attachExt = congregationDocument.ServerFileName;
                                attachDownloadURL = congregationDocument.AttachmentDownloadURL;
                            }
                            else
                            {
                                return (congregationDocumentObjects, uploadError);
                            }
                        }
                        else
                        {
                            // The message is built from localized UI texts and names both the
                            // document title and the missing local path.
                            var errorMsg = Environment.NewLine + _nwsDataObject.ProgramUI.CongregationDocument + " " + _nwsDataObject.ProgramUI.Error + ": " + congregationDocument.Title + Environment.NewLine +
                                            _nwsDataObject.ProgramUI.CongregationDocumentAttachmentNotExistMessage1 + Environment.NewLine +
                                            "(" + congregationDocument.AttachmentLocalPath + ")" + Environment.NewLine + Environment.NewLine +
                                            _nwsDataObject.ProgramUI.YouHaveTheFollowingOptions + Environment.NewLine +
                                            _nwsDataObject.ProgramUI.CongregationDocumentAttachmentNotExistMessage3 + Environment.NewLine +
                                            _nwsDataObject.ProgramUI.CongregationDocumentAttachmentNotExistMessage4;

                            return (congregationDocumentObjects, errorMsg);
                        }
                    }
                    
                    // aN is set from LocalFileName even when there is no attachment.
                    documentObject.aN = congregationDocument.LocalFileName;
                    documentObject.aFN = attachExt;
                    documentObject.aDURL = attachDownloadURL;

                    congregationDocumentObjects.Add(documentObject);
                }

                return (congregationDocumentObjects, "");
            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, is returned as the error
                // message.
                return (congregationDocumentObjects, "Error CreateDocumentObject: " + e.ToString());
            }
        }
    }
}
