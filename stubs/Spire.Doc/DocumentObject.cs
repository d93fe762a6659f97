// Stand-in for Spire.Doc: the base of every part of the in-memory document model (sections, bodies, paragraphs, tables, text).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc.Collections;

namespace Spire.Doc
{
    public abstract class DocumentObject
    {
        private DocumentObjectCollection childObjects;

        internal DocumentObject Owner { get; set; }

        internal Document Document
        {
            get
            {
                DocumentObject item = this;
                while (item != null && !(item is Document))
                {
                    item = item.Owner;
                }
                return item as Document;
            }
        }

        public DocumentObjectCollection ChildObjects
        {
            get { return childObjects ??= new DocumentObjectCollection(this); }
        }

        public DocumentObject Clone()
        {
            return CloneObject();
        }

        internal abstract DocumentObject CloneObject();

        internal void CloneChildrenTo(DocumentObject target)
        {
            foreach (DocumentObject child in ChildObjects)
            {
                target.ChildObjects.Add(child.CloneObject());
            }
        }

        internal static Regex TextPattern(string matchString, bool caseSensitive, bool wholeWord)
        {
            string pattern = Regex.Escape(matchString);
            if (wholeWord && matchString.Length > 0)
            {
                pattern = (IsWordChar(matchString[0]) ? @"(?<!\w)" : "") + pattern + (IsWordChar(matchString[matchString.Length - 1]) ? @"(?!\w)" : "");
            }
            return new Regex(pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        /// <summary>Replaces every match with the given text (taken as it is) in every paragraph, also where a
        /// match spans several text ranges; the text keeps the format of the range where the match starts.</summary>
        internal int ReplaceText(Regex pattern, string replace)
        {
            int count = 0;
            foreach (Paragraph paragraph in Descendants<Paragraph>().ToList())
            {
                List<TextRange> ranges = paragraph.ChildObjects.Items.OfType<TextRange>().ToList();
                string text = string.Concat(ranges.Select(x => x.Text));
                List<Match> matches = pattern.Matches(text).Cast<Match>().Where(x => x.Length > 0).ToList();
                count += matches.Count;
                matches.Reverse();
                foreach (Match match in matches)
                {
                    int start = 0;
                    int end = match.Index + match.Length;
                    TextRange first = null;
                    foreach (TextRange range in ranges)
                    {
                        int rangeEnd = start + range.Text.Length;
                        if (first == null && match.Index < rangeEnd)
                        {
                            first = range;
                        }
                        if (first != null && start < end)
                        {
                            string before = range == first ? range.Text.Substring(0, match.Index - start) + replace : "";
                            range.Text = before + (end < rangeEnd ? range.Text.Substring(end - start) : "");
                        }
                        start = rangeEnd;
                    }
                }
            }
            return count;
        }

        internal IEnumerable<T> Descendants<T>() where T : DocumentObject
        {
            foreach (DocumentObject child in ChildObjects)
            {
                if (child is T found)
                {
                    yield return found;
                }
                foreach (T inner in child.Descendants<T>())
                {
                    yield return inner;
                }
            }
        }
    }

    /// <summary>A part of a body in which text can be replaced.</summary>
    public abstract class BodyRegion : DocumentObject
    {
        public int Replace(string matchString, string newValue, bool caseSensitive, bool wholeWord)
        {
            return ReplaceText(TextPattern(matchString, caseSensitive, wholeWord), newValue);
        }
    }
}
