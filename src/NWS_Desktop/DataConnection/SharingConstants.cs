using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Cloud.Firestore;

namespace NWS_Desktop.DataConnection
{
    /// <summary>Field and property names the sharing connector reads and writes.</summary>
    internal static class SharedConstants
    {
        public const string CongregationID = nameof(CongregationID);
        public const string VerificationCode = nameof(VerificationCode);
        public const string DataChangeDate = nameof(DataChangeDate);
        public const string SharedPersonID = nameof(SharedPersonID);
        public const string ProgramVersion = nameof(ProgramVersion);
        public const string Description = nameof(Description);
        public const string Value = nameof(Value);
        public const string IsConnectionAvailableForSharing = nameof(IsConnectionAvailableForSharing);
        public const string IsConnectionNotAvailableForSharing = nameof(IsConnectionNotAvailableForSharing);
        public const string SharingStatusAsString = nameof(SharingStatusAsString);
        public const string AreConnectionErrorsPresent = nameof(AreConnectionErrorsPresent);
    }

    /// <summary>Collections of the sharing database that are not named after a data type.</summary>
    internal enum CollectionNames
    {
        Congregation,
        CongregationSettings,
        NWSVersions,
        Setting,
        RemoteSetting
    }

    /// <summary>
    /// Hidden values of the sharing requests and texts. Like StringResolver, each stands for its own name and
    /// nothing is decoded.
    /// </summary>
    internal static class OnlineConstants
    {
        public const string bjfv = nameof(bjfv), heiy = nameof(heiy), heej = nameof(heej), hein = nameof(hein), bjjx = nameof(bjjx), biel = nameof(biel), aosz = nameof(aosz), VzkI = nameof(VzkI), axb = nameof(axb);
    }

    /// <summary>Hidden names of the sharing request actions; each stands for its own name.</summary>
    internal static class AppendSharedDataActions
    {
        public const string Z0WJ = nameof(Z0WJ);
    }

    internal static class DataTimestampHelper
    {
        /// <summary>Decodes nothing: a hidden value is handed back as it is.</summary>
        internal static class Base4Helper
        {
            internal static string Decode(string value) => value;

            internal static int DecodeToInt(string value) => int.TryParse(value, out int number) ? number : 0;
        }
    }

    public partial class SharingConnector1
    {
        /// <summary>
        /// Deletes the documents of a collection in batches of batchSize; with a congregation ID only
        /// the documents whose CongregationID field holds it.
        /// </summary>
        private static async Task DeleteCollection(FirestoreDb database, string collectionPath, int batchSize, string congregationID = null)
        {
            Query query = database.Collection(collectionPath);
            if (congregationID != null) query = query.WhereEqualTo(SharedConstants.CongregationID, congregationID);
            IReadOnlyList<DocumentSnapshot> documents = (await query.GetSnapshotAsync()).Documents;
            for (int i = 0; i < documents.Count; i += batchSize)
            {
                WriteBatch batch = database.StartBatch();
                foreach (DocumentSnapshot document in documents.Skip(i).Take(batchSize)) batch.Delete(document.Reference);
                await batch.CommitAsync();
            }
        }
    }
}
