// Stand-in for Spire.Doc: sections, their bodies and their header and footer.
using DocumentFormat.OpenXml.Wordprocessing;
using Spire.Doc.Collections;
using Paragraph = Spire.Doc.Documents.Paragraph;

namespace Spire.Doc
{
    /// <summary>A run of paragraphs and tables (a section's body, a header, a footer or a table cell).</summary>
    public class Body : DocumentObject
    {
        public ParagraphCollection Paragraphs { get { return new ParagraphCollection(ChildObjects); } }

        public TableCollection Tables { get { return new TableCollection(ChildObjects); } }

        public Paragraph AddParagraph()
        {
            Paragraph paragraph = new Paragraph(Document);
            ChildObjects.Add(paragraph);
            return paragraph;
        }

        public Table AddTable(bool showBorder = false)
        {
            Table table = new Table(Document, showBorder);
            ChildObjects.Add(table);
            return table;
        }

        internal override DocumentObject CloneObject()
        {
            Body body = new Body();
            CloneChildrenTo(body);
            return body;
        }
    }

    public class HeaderFooter : Body
    {
        internal override DocumentObject CloneObject()
        {
            HeaderFooter body = new HeaderFooter();
            CloneChildrenTo(body);
            return body;
        }
    }

    public class HeadersFooters
    {
        private readonly Section section;

        internal HeadersFooters(Section section)
        {
            this.section = section;
        }

        public HeaderFooter Header { get { return (HeaderFooter)section.ChildObjects[1]; } }

        internal HeaderFooter Footer { get { return (HeaderFooter)section.ChildObjects[2]; } }
    }

    public class Section : DocumentObject
    {
        /// <summary>Page size, margins and columns of the section as read from a file, written back unchanged.</summary>
        internal SectionProperties Properties;

        public Section(Document document)
        {
            ChildObjects.Add(new Body());
            ChildObjects.Add(new HeaderFooter());
            ChildObjects.Add(new HeaderFooter());
        }

        public Body Body { get { return (Body)ChildObjects[0]; } }

        public HeadersFooters HeadersFooters { get { return new HeadersFooters(this); } }

        public ParagraphCollection Paragraphs { get { return Body.Paragraphs; } }

        public TableCollection Tables { get { return Body.Tables; } }

        public Paragraph AddParagraph()
        {
            return Body.AddParagraph();
        }

        public Table AddTable(bool showBorder = false)
        {
            return Body.AddTable(showBorder);
        }

        internal override DocumentObject CloneObject()
        {
            Section section = new Section(null);
            section.ChildObjects.Clear();
            CloneChildrenTo(section);
            section.Properties = (SectionProperties)Properties?.CloneNode(true);
            return section;
        }
    }
}
