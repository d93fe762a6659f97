/*
 * Walks WPF element trees: finding a parent, including for content elements, and pushing bound
 * values back to their sources across a visual subtree.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

public static class BindingTreeHelper
{
	public static DependencyObject GetParentElement(DependencyObject d)
	{
		if (d == null) return null;
		if (d is ContentElement ce)
		{
			// The content parent is tried first, then the logical Parent; a plain ContentElement
			// with neither yields null.
			DependencyObject p = ContentOperations.GetParent(ce);
			if (p != null) return p;
			var fce = ce as FrameworkContentElement;
			return fce?.Parent;
		}
		return VisualTreeHelper.GetParent(d);
	}

	public static void UpdateBindingSources(DependencyObject root, DependencyProperty[] properties)
	{
		foreach (var prop in properties)
		{
			var expr = BindingOperations.GetBindingExpression(root, prop);
			// A property with no binding on this element gives null and is skipped.
			expr?.UpdateSource();
		}
		// Recursion follows only visual children, so logical-only children are not visited.
		int cnt = VisualTreeHelper.GetChildrenCount(root);
		for (int i = 0; i < cnt; i++)
		{
			var child = VisualTreeHelper.GetChild(root, i);
			UpdateBindingSources(child, properties);
		}
	}
}
