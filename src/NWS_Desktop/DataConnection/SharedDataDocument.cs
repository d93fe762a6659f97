using Google.Cloud.Firestore;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// A shared-data document as stored in Firestore: one field "data" holding the compressed,
    /// encrypted payload that the readers take back with GetValue&lt;string&gt;("data").
    /// </summary>
    [FirestoreData]
    public class SharedDataDocument<T>
    {
        public SharedDataDocument()
        {
        }

        public SharedDataDocument(T data)
        {
            Data = data;
        }

        [FirestoreProperty("data")]
        public T Data { get; set; }
    }
}
