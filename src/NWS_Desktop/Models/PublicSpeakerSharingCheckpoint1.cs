/*
 * A plain data holder that pairs a PublicSpeakerSharingCollectionTypes value and a scope string
 * with a seconds count and a separate nanoseconds count. The setters store whatever they are
 * given, with no range or null checks and no change notification.
 */
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Models
{
    public class PublicSpeakerSharingCheckpoint1
    {
        private PublicSpeakerSharingCollectionTypes collection;
        private string scope;
        /// <summary>
        /// Seconds and Nanoseconds are stored independently, and nothing here carries nanoseconds
        /// over into seconds.
        /// </summary>
        private long seconds;
        private int nanoseconds;

        public PublicSpeakerSharingCheckpoint1() { }

        public PublicSpeakerSharingCollectionTypes Collection
        {
            get { return collection; }
            set { collection = value; }
        }

        public string Scope
        {
            get { return scope; }
            set { scope = value; }
        }

        public long Seconds
        {
            get { return seconds; }
            set { seconds = value; }
        }

        public int Nanoseconds
        {
            get { return nanoseconds; }
            set { nanoseconds = value; }
        }
    }
}
