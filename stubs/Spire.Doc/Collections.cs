// Stand-in for Spire.Doc: the collections of the in-memory document model; typed views (paragraphs, tables) read and change the owner's child list.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spire.Doc.Documents;

namespace Spire.Doc.Collections
{
    public class DocumentObjectCollection : IEnumerable
    {
        internal readonly List<DocumentObject> Items = new List<DocumentObject>();
        private readonly DocumentObject owner;

        internal DocumentObjectCollection(DocumentObject owner)
        {
            this.owner = owner;
        }

        public int Count { get { return Items.Count; } }

        public DocumentObject this[int index] { get { return Items[index]; } }

        internal int Add(DocumentObject entity)
        {
            Insert(Items.Count, entity);
            return Items.Count - 1;
        }

        internal void Insert(int index, DocumentObject entity)
        {
            entity.Owner?.ChildObjects.Items.Remove(entity);
            entity.Owner = owner;
            Items.Insert(index, entity);
        }

        internal int IndexOf(DocumentObject entity)
        {
            return Items.IndexOf(entity);
        }

        internal void Remove(DocumentObject entity)
        {
            if (Items.Remove(entity))
            {
                entity.Owner = null;
            }
        }

        public void RemoveAt(int index)
        {
            Remove(Items[index]);
        }

        internal void Clear()
        {
            foreach (DocumentObject item in Items.ToList())
            {
                Remove(item);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Items.ToList().GetEnumerator();
        }
    }

    /// <summary>The items of one kind among an owner's children, in document order.</summary>
    public class DocumentSubsetCollection<T> : IEnumerable<T> where T : DocumentObject
    {
        private readonly DocumentObjectCollection children;

        internal DocumentSubsetCollection(DocumentObjectCollection children)
        {
            this.children = children;
        }

        private List<T> List { get { return children.Items.OfType<T>().ToList(); } }

        public int Count { get { return List.Count; } }

        public T this[int index] { get { return List[index]; } }

        public int Add(T entity)
        {
            children.Add(entity);
            return Count - 1;
        }

        public void Insert(int index, T entity)
        {
            List<T> list = List;
            children.Insert(index < list.Count ? children.IndexOf(list[index]) : children.Count, entity);
        }

        public int IndexOf(T entity)
        {
            return List.IndexOf(entity);
        }

        public void Remove(T entity)
        {
            children.Remove(entity);
        }

        public void RemoveAt(int index)
        {
            children.Remove(List[index]);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ParagraphCollection : DocumentSubsetCollection<Paragraph>
    {
        internal ParagraphCollection(DocumentObjectCollection children) : base(children) { }
    }

    public class TableCollection : DocumentSubsetCollection<Table>
    {
        internal TableCollection(DocumentObjectCollection children) : base(children) { }
    }

    public class SectionCollection : DocumentSubsetCollection<Section>
    {
        internal SectionCollection(DocumentObjectCollection children) : base(children) { }
    }

    public class RowCollection : DocumentSubsetCollection<TableRow>
    {
        internal RowCollection(DocumentObjectCollection children) : base(children) { }
    }

    public class CellCollection : DocumentSubsetCollection<TableCell>
    {
        internal CellCollection(DocumentObjectCollection children) : base(children) { }
    }

    public class StyleCollection : IEnumerable<Style>
    {
        internal readonly List<Style> Items = new List<Style>();

        public int Count { get { return Items.Count; } }

        public Style this[int index] { get { return Items[index]; } }

        public Style this[string name] { get { return Items.FirstOrDefault(x => x.Name == name); } }

        public int Add(Style style)
        {
            Items.RemoveAll(x => x.Name == style.Name);
            Items.Add(style);
            return Items.Count - 1;
        }

        public IEnumerator<Style> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
