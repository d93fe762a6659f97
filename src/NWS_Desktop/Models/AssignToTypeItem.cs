/*
 * Pairs an AssignToTypes value with display text; it is a plain holder with no change
 * notifications.
 */
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Models
{
    public class AssignToTypeItem
    {
        private AssignToTypes type;
        private string text;

        public AssignToTypeItem() { }

        public AssignToTypes Type { get => type; set => type = value; }
        public string Text { get => text; set => text = value; }
    }
}
