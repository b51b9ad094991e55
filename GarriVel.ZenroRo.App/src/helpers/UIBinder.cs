/*
 * Static helpers for wiring values into WPF elements: a one-time binding from a source object to a
 * dependency property, setting a non-empty string as content or data context, and reading an
 * element's data context as a given type.
 */
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace GarriVel.ZenroRo.App.helpers
{
	public class UIBinder
	{
		public static Binding bind(object source, DependencyObject target, DependencyProperty property)
		{
			Binding binding = new Binding();
			binding.Source = source;
			binding.Mode = BindingMode.OneTime;
			BindingOperations.SetBinding(target, property, binding);
			return binding;
		}
		public static void bind(string content, ContentControl target)
		{
			// An empty string leaves the target's current content untouched.
			if (content.Length == 0) return;
			target.Content = content;
		}
		public static void bind(string content, FrameworkElement target)
		{
			if (content.Length == 0) return;
			target.DataContext = content;
		}

		public static T getDataContext<T>(object sender)
		{
			try
			{
				// Any failure, such as a sender that isn't a FrameworkElement or a data context of
				// another type, yields default(T) instead of an exception.
				return (T)(sender as FrameworkElement).DataContext;
			}
			catch
			{
				return default(T);
			}
		}
	}
}
