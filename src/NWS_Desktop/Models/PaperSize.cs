/*
 * Pairs a territory master-map paper size and quality setting with the pixel height and width used
 * for them.
 */
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Models
{
    public class PaperSize
    {
        private TerritoryMasterMapPaperSizes size;
        private TerritoryMasterMapQualityTypes quality;
        private int heightPixels;
        private int widthPixels;

        public PaperSize() { }

        public TerritoryMasterMapPaperSizes Size { get => size; set => size = value; }
        public TerritoryMasterMapQualityTypes Quality { get => quality; set => quality = value; }
        /// <summary>
        /// Nothing here links the pixel values to Size or Quality, so callers must set all four
        /// consistently.
        /// </summary>
        public int HeightPixels { get => heightPixels; set => heightPixels = value; }
        public int WidthPixels { get => widthPixels; set => widthPixels = value; }
    }
}
