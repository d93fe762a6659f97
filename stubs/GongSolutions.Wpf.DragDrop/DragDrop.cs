// Stand-in for the GongSolutions.Wpf.DragDrop library: the attached properties that make a list a drag
// source and a drop target, handing each drag over and drop to the DropHandler, over WPF's own drag and drop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement element) => (bool)element.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement element, bool value) => element.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(UIElement element) => (bool)element.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement element, bool value) => element.SetValue(IsDropTargetProperty, value);
        public static IDropTarget GetDropHandler(UIElement element) => (IDropTarget)element.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement element, IDropTarget value) => element.SetValue(DropHandlerProperty, value);

        private const string DataFormat = "GongSolutions.Wpf.DragDrop";
        private static Point dragStart;

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ItemsControl list || !(bool)e.NewValue) return;
            list.PreviewMouseLeftButtonDown += (s, a) => dragStart = a.GetPosition(list);
            list.PreviewMouseMove += (s, a) =>
            {
                Vector moved = a.GetPosition(list) - dragStart;
                if (a.LeftButton != MouseButtonState.Pressed || (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)) return;
                // The selected rows are dragged: one item alone, several as a List<object>.
                List<object> items = list is MultiSelector grid ? grid.SelectedItems.Cast<object>().ToList() : list is ListBox box ? box.SelectedItems.Cast<object>().ToList() : new List<object>();
                if (items.Count == 0) return;
                object data = items.Count == 1 ? items[0] : items;
                System.Windows.DragDrop.DoDragDrop(list, new DataObject(DataFormat, data), DragDropEffects.Copy | DragDropEffects.Move);
            };
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ItemsControl list || !(bool)e.NewValue) return;
            list.AllowDrop = true;
            list.DragEnter += (s, a) => Handle(list, a, (handler, info) => handler.DragEnter(info));
            list.DragOver += (s, a) => Handle(list, a, (handler, info) => handler.DragOver(info));
            list.DragLeave += (s, a) => Handle(list, a, (handler, info) => handler.DragLeave(info));
            list.Drop += (s, a) => Handle(list, a, (handler, info) => handler.Drop(info));
        }

        private static void Handle(ItemsControl list, DragEventArgs args, Action<IDropTarget, DropInfo> call)
        {
            IDropTarget handler = GetDropHandler(list) ?? list.DataContext as IDropTarget;
            if (handler == null || !args.Data.GetDataPresent(DataFormat)) return;
            var info = new DropInfo(args.Data.GetData(DataFormat), list.ItemsSource, list);
            call(handler, info);
            args.Effects = info.Effects;
            args.Handled = true;
        }

        private sealed class DropInfo : IDropInfo
        {
            public DropInfo(object data, IEnumerable targetCollection, UIElement visualTarget)
            {
                Data = data;
                TargetCollection = targetCollection;
                VisualTarget = visualTarget;
            }

            public object Data { get; }
            public IEnumerable TargetCollection { get; }
            public UIElement VisualTarget { get; }
            public Type DropTargetAdorner { get; set; }
            public DragDropEffects Effects { get; set; } = DragDropEffects.None;
        }
    }
}
