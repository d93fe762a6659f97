/*
 * Reads the congregation's sharing logs from Firestore, keeps the sharing status properties in
 * sync with the UI, and builds the encrypted request token and shared-data payloads.
 * GetSharingLogsAllCongregation loads every document in the sharing-logs collection. Each document
 * holds a list of encrypted, compressed JSON strings, which pass through
 * DecryptDecompressSharedData and are merged into one list while WaitingProgressPercent advances.
 * The fetch also sets SharingStatus and appends any failure to ErrorMessage.
 * CompressEncryptSharedData and DecryptDecompressSharedData derive the same key from the
 * congregation ID, SC_CODE and TransferKey, so a payload only decrypts when all three match the
 * sender's.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using Spire.Doc.Fields;
using System.Diagnostics;
using MimeKit;
using Syncfusion.Windows.Controls;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector: ObservableObject
    {
        //
        //  SHARING LOG METHODS
        //
        private SharedData CreateCongregationSharingLocalReceiveLogData(SharedDataTypes sharedDataType, DocumentSnapshot document)
        {
            // DataSendReceiveDate is the local time of receipt, while the optional document fields
            // below fill in the sender's details only when present.
            SharedData receiveCongregationLogData = new SharedData()
            {
                DataSendReceiveDate = DateTime.Now,
                DataID = document.Id,
                Type = sharedDataType,
            };

            if (document.ContainsField("timestamp"))
            {
                // The timestamp is a long whose 14 digits read as yyyyMMddHHmmss. If parsing
                // fails, TryParseExact leaves dt at DateTime.MinValue, and that value is stored as
                // the change date.
                DateTime.TryParseExact(document.GetValue<long>("timestamp").ToString(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt);
                receiveCongregationLogData.DataChangeDate = dt;
            }

            if (document.ContainsField("pID"))
            {
                receiveCongregationLogData.SharedPersonID = document.GetValue<int>("pID");
            }

            if (document.ContainsField("v"))
            {
                receiveCongregationLogData.ProgramVersion = document.GetValue<string>("v");
            }

            if (document.ContainsField("des"))
            {
                receiveCongregationLogData.Description = document.GetValue<string>("des");
            }

            return receiveCongregationLogData;
        }


        public async Task<List<SharingLog>> GetSharingLogsAllCongregation()
        {
            try
            {
                // The progress counter restarts at zero for each fetch.
                _nwsDataObject.WaitingProgressPercent = 0;

                List<SharingLog> allSharingLogs = new List<SharingLog>();
                QuerySnapshot snapshot = await _sharingLogsCollectionReference.GetSnapshotAsync();

                int documentCount = snapshot.Documents.Count();
                // Integer division makes the bar stop short: with 3 documents each adds 100 / 3 =
                // 33, ending at 99. With more than 100 documents each step is 0 and the bar stays
                // at zero.
                int documentPercentAdd = documentCount > 0 ? 100 / documentCount : 0;
                foreach (DocumentSnapshot document in snapshot.Documents)
                {
                    _nwsDataObject.WaitingProgressPercent = _nwsDataObject.WaitingProgressPercent + documentPercentAdd;

                    List<string> serializedSharingLogs = new List<string>();

                    // A document without a logs field keeps the empty list and contributes
                    // nothing.
                    if (document.ContainsField("logs"))
                    {
                        serializedSharingLogs = document.GetValue<List<string>>("logs");
                    }
                    
                    if (serializedSharingLogs != null)
                    {
                        foreach(string serializedSharingLog in serializedSharingLogs)
                        {
                            // Each entry is decrypted and parsed on its own, so a bad key or
                            // malformed JSON drops only that entry and the rest are still
                            // collected.
                            try
                            {
                                bool decrypeSuccess = false;
                                string unencryptedSharingLog = "";

                                (decrypeSuccess, unencryptedSharingLog) = DecryptDecompressSharedData(serializedSharingLog);
                                if (decrypeSuccess)
                                {
                                    // A decrypted entry is a JSON array of SharingLog, so entries
                                    // are appended rather than added singly.
                                    allSharingLogs.AddRange(JsonConvert.DeserializeObject<List<SharingLog>>(unencryptedSharingLog));
                                }
                            } 
                            catch(Exception)
                            {

                            }
                        }
                    }
                }

                // Connected is set only after the query and the whole loop finish without an
                // exception escaping.
                SharingStatus = SharingStatusTypes.Connected;
                return allSharingLogs;
            }
            catch (Grpc.Core.RpcException e)
            {
                // The error is classified by searching the exception's text, which decides between
                // an internet problem and a connection problem.
                if (CongregationSharingHelpers.IsInternetError(e.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                // ErrorMessage is appended to, not replaced, so earlier errors stay in the text.
                ErrorMessage = ErrorMessage + $"GetSharingLogsAllCongregation Rpc Error: " + e.ToString();
                return new List<SharingLog>();
            }
            catch (Exception err)
            {
                if (CongregationSharingHelpers.IsInternetError(err.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }

                ErrorMessage = ErrorMessage + $"GetSharingLogsAllCongregation General Error: " + err.ToString();
                return new List<SharingLog>();
            }
        }

        
        //
        // METHODS
        //

        public void UpdateSharingStatus()
        {
            // Only the error flag is re-announced here, while RefreshSharingStatus below
            // re-announces all four derived status properties so bindings re-read them.
            RaisePropertyChanged(nameof(CongregationSharingHasError));
        }

        private void RefreshSharingStatus()
        {
            RaisePropertyChanged(nameof(ShowSharingIcon));
            RaisePropertyChanged(nameof(ShowSharingConnectingIcon));
            RaisePropertyChanged(nameof(CongregationSharingHasError));
            RaisePropertyChanged(nameof(IsNotConnected));
        }

        // -- TOKENS AND ENCRYPTION
        private string CreateCongregationSharingRequestToken(string congregationID, string verificationCode)
        {
            // The fields are joined with TOKEN_DELIMITER in a fixed order. The email is lowercased
            // and trimmed, and spaces are stripped from the code, so "123 456" becomes "123456".
            string tokenContent = congregationID + ProgramConstants.TOKEN_DELIMITER
                + _nwsDataObject.Settings.AuthenticationKey + ProgramConstants.TOKEN_DELIMITER
                + _nwsDataObject.Settings.Email.ToLower().Trim() + ProgramConstants.TOKEN_DELIMITER
                + _nwsDataObject.Settings.VerificationToken + ProgramConstants.TOKEN_DELIMITER
                + verificationCode.Replace(" ", "") + ProgramConstants.TOKEN_DELIMITER
                + ProgramConstants.MAJOR_VERSION + ProgramConstants.TOKEN_DELIMITER
                + ProgramConstants.MINOR_VERSION.ToString();

            // The token is encrypted with the configured SHARING_TOKEN_CODE, not with the
            // per-congregation transfer key.
            return EncryptionHelper.EncryptArgon2idAES256(tokenContent, _nwsDataObject.Config.SHARING_TOKEN_CODE);
        }

        private (bool Success, string CompressedSharedData) CompressEncryptSharedData(string serializedString)
        {
            // The guards return false with a message in the data slot instead of throwing, so
            // callers must check Success before using the string.
            if (string.IsNullOrWhiteSpace(_nwsDataObject.Settings.TransferKey))
            {
                return (false, "Empty Transfer Key");
            }

            if (!HelperMethods.IsCongregationIDValid(_congregationID))
            {
                return (false, "Invalid Congregation ID: " + _congregationID);
            }

            if (string.IsNullOrWhiteSpace(_nwsDataObject.Config.SC_CODE))
            {
                return (false, "Empty SC Code");
            }

            // The data is compressed before it is encrypted, which is the reverse of the order in
            // DecryptDecompressSharedData.
            string compressedString = GzipStringCodec.Compress(serializedString);
            // The key is the SHA-256 hash of congregation ID + SC_CODE + TransferKey concatenated.
            // It must be built identically during decryption or every payload fails.
            string sharedDataKey = EncryptionHelper.GetStringSha256Hash(_congregationID + _nwsDataObject.Config.SC_CODE + _nwsDataObject.Settings.TransferKey);
            // "nWSSharedData" is passed here and again when decrypting, so the two values must
            // stay equal.
            string encryptedString = EncryptionHelper.EncryptV2Argon2idGcm(compressedString, sharedDataKey, "nWSSharedData");

            return (true, encryptedString);
        }

        /// <summary>
        /// This method does not run the transfer-key and congregation-ID checks used when
        /// encrypting. A missing key simply produces a failed decryption result.
        /// </summary>
        private (bool, string) DecryptDecompressSharedData(string dataString)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(dataString))
                {
                    string sharedDataKey = EncryptionHelper.GetStringSha256Hash(_congregationID + _nwsDataObject.Config.SC_CODE + _nwsDataObject.Settings.TransferKey);
                    EncryptionHelper.CryptoResult decryptResult = EncryptionHelper.DecryptArgon2idAES256_Auto(dataString, sharedDataKey, "nWSSharedData");

                    if (decryptResult.Ok)
                    {
                        // Decompression runs only after decryption reports Ok. On failure, the
                        // second item carries error text instead of data.
                        string decompressedString = GzipStringCodec.Decompress(decryptResult.Value);
                        return (true, decompressedString);
                    }

                    return (false, ProgramConstants.UNABLE_TO_DECRYPT + " | " + decryptResult.Value);
                }

                // Null or blank input returns (false, "") without attempting decryption.
                return (false, "");
            }
            catch (CryptographicException e)
            {
                // Every exception type produces the same message format: the localized "could not
                // be decrypted" text followed by the exception type and details in brackets.
                string errorText = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " [" + e.GetType().ToString() + " " + e.ToString() + "]";
                return (false, errorText);
            }
            catch (FormatException e)
            {
                string errorText = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " [" + e.GetType().ToString() + " " + e.ToString() + "]";
                return (false, errorText);
            }
            catch (Exception e)
            {
                string errorText = _nwsDataObject.ProgramUI.DataCouldNotBeDecrypted + " [" + e.GetType().ToString() + " " + e.ToString() + "]";
                return (false, errorText);
            }
        }

        // -- EXCEPTION HANDLING
        private void ShowExceptionMessage(Exception ex)
        {
            var st = new StackTrace(ex, true);
            // This takes the last frame of the exception's trace, the outermost method the
            // exception passed through. The line number is 0 when no debug symbols are available.
            var line = st.GetFrame(st.FrameCount - 1).GetFileLineNumber();

            // Dispatcher.Invoke creates the dialog on the UI thread even when called from a
            // background task. It blocks the caller until the modal dialog is closed.
            Application.Current.Dispatcher.Invoke(new Action(() => { new CustomErrorCrashView("SharingConnector() - Line: " + line.ToString() + Environment.NewLine + ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); }));
        }
    }
}
