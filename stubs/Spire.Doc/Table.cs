// Stand-in for Spire.Doc: tables, rows and cells.
using System.Linq;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Formatting;
using Spire.Doc.Interface;

namespace Spire.Doc
{
    public enum CellWidthType { Auto, Percentage, Point }

    public class Table : BodyRegion, ITable
    {
        public Table(IDocument document, bool showBorder = false)
        {
            TableFormat.Borders.BorderType = showBorder ? BorderStyle.Single : BorderStyle.None;
        }

        public RowCollection Rows { get { return new RowCollection(ChildObjects); } }

        public TableFormat TableFormat { get; private set; } = new TableFormat();

        public TableCell this[int row, int column] { get { return Rows[row].Cells[column]; } }

        /// <summary>Indent of the table from the left margin, in points.</summary>
        public float IndentFromLeft { get { return TableFormat.indentFromLeft ?? 0; } set { TableFormat.indentFromLeft = value; } }

        internal TableRow LastRow { get { return Rows.Count > 0 ? Rows[Rows.Count - 1] : null; } }

        public TableRow AddRow()
        {
            return AddRow(true);
        }

        public TableRow AddRow(bool isCopyFormat)
        {
            return AddRow(copyFormat: isCopyFormat);
        }

        /// <summary>Adds a row with as many cells as the last row (or the given number), each holding one empty paragraph.</summary>
        public TableRow AddRow(bool copyFormat, int columnsNumber = -1)
        {
            TableRow last = LastRow;
            TableRow row = new TableRow(Document);
            if (copyFormat && last != null)
            {
                row.Raw = last.Raw?.CloneNode(true);
                row.Height = last.Height;
            }
            int count = columnsNumber >= 0 ? columnsNumber : last?.Cells.Count ?? 0;
            for (int i = 0; i < count; i++)
            {
                TableCell cell = row.AddCell();
                if (copyFormat && last != null && i < last.Cells.Count)
                {
                    TableCell lastCell = last.Cells[i];
                    cell.CellFormat = lastCell.CellFormat.Clone();
                    cell.Width = lastCell.Width;
                    if (lastCell.Paragraphs.Count > 0)
                    {
                        Paragraph paragraph = cell.Paragraphs[0];
                        Paragraph lastParagraph = lastCell.Paragraphs[0];
                        paragraph.Format = lastParagraph.Format.Clone();
                        paragraph.StyleName = lastParagraph.StyleName;
                        paragraph.ParagraphMark = lastParagraph.ParagraphMark?.Clone() ?? (lastParagraph.ChildObjects.Items.FirstOrDefault(x => x is Fields.TextRange) as Fields.TextRange)?.CharacterFormat.Clone();
                    }
                }
            }
            ChildObjects.Add(row);
            return row;
        }

        /// <summary>Replaces every row with the given number of rows of empty cells.</summary>
        public void ResetCells(int rowsNum, int columnsNum)
        {
            ChildObjects.Clear();
            for (int i = 0; i < rowsNum; i++)
            {
                TableRow row = new TableRow(Document);
                for (int j = 0; j < columnsNum; j++)
                {
                    row.AddCell();
                }
                ChildObjects.Add(row);
            }
        }

        public void SetColumnWidth(int columnIndex, float width, CellWidthType widthType)
        {
            foreach (TableRow row in Rows)
            {
                if (columnIndex < row.Cells.Count)
                {
                    row.Cells[columnIndex].SetCellWidth(width, widthType);
                }
            }
        }

        public new Table Clone()
        {
            return (Table)CloneObject();
        }

        internal override DocumentObject CloneObject()
        {
            Table table = new Table(null) { TableFormat = TableFormat.Clone() };
            CloneChildrenTo(table);
            return table;
        }
    }

    public class TableRow : DocumentObject
    {
        /// <summary>The row's properties as read from a file.</summary>
        internal DocumentFormat.OpenXml.OpenXmlElement Raw;

        public TableRow(IDocument document)
        {
        }

        public CellCollection Cells { get { return new CellCollection(ChildObjects); } }

        /// <summary>Row height in points; 0 leaves it to the content.</summary>
        public float Height { get; set; }

        internal TableCell AddCell()
        {
            TableCell cell = new TableCell(Document);
            cell.AddParagraph();
            ChildObjects.Add(cell);
            return cell;
        }

        public new TableRow Clone()
        {
            return (TableRow)CloneObject();
        }

        internal override DocumentObject CloneObject()
        {
            TableRow row = new TableRow(null) { Raw = Raw?.CloneNode(true), Height = Height };
            CloneChildrenTo(row);
            return row;
        }
    }

    public class TableCell : Body
    {
        public TableCell(IDocument document)
        {
        }

        public CellFormat CellFormat { get; internal set; } = new CellFormat();

        /// <summary>Cell width in points; 0 leaves it as it was.</summary>
        internal float Width { get; set; }

        internal CellWidthType WidthType = CellWidthType.Point;

        internal void SetCellWidth(float width, CellWidthType widthType)
        {
            Width = width;
            WidthType = widthType;
        }

        internal override DocumentObject CloneObject()
        {
            TableCell cell = new TableCell(null) { CellFormat = CellFormat.Clone(), Width = Width, WidthType = WidthType };
            CloneChildrenTo(cell);
            return cell;
        }
    }
}
