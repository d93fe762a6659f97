// Stand-in for the GongSolutions.Wpf.DragDrop library: the drop-target contract and what it is handed.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>Implemented by a view model that handles drops onto its views.</summary>
    public interface IDropTarget
    {
        void DragEnter(IDropInfo dropInfo);
        void DragOver(IDropInfo dropInfo);
        void DragLeave(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
        void DropHint(IDropHintInfo dropHintInfo);
    }

    /// <summary>One drag over or drop onto a target.</summary>
    public interface IDropInfo
    {
        /// <summary>The dragged item, or a List&lt;object&gt; of them when several are dragged.</summary>
        object Data { get; }

        /// <summary>The items source of the control under the pointer.</summary>
        IEnumerable TargetCollection { get; }

        /// <summary>The control under the pointer.</summary>
        UIElement VisualTarget { get; }

        /// <summary>The adorner type to show on the target, such as DropTargetAdorners.Highlight.</summary>
        Type DropTargetAdorner { get; set; }

        DragDropEffects Effects { get; set; }
    }

    /// <summary>Passed when targets are hinted at the start of a drag.</summary>
    public interface IDropHintInfo
    {
    }
}
