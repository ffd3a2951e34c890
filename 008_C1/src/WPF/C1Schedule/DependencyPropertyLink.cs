using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF.C1Schedule
{
	/// <summary>
	/// Makes a dependency property of one object follow a dependency property of another object
	/// through a one-way binding, until the link is disposed.
	/// </summary>
	internal class DependencyPropertyLink : IDisposable
	{
		private DependencyObject _target;
		private readonly DependencyProperty _targetProperty;

		internal DependencyPropertyLink(DependencyObject source, DependencyProperty sourceProperty, DependencyObject target, DependencyProperty targetProperty)
		{
			_target = target;
			_targetProperty = targetProperty;

			Binding binding = new Binding();
			binding.Path = new PropertyPath(sourceProperty);
			binding.Source = source;
			binding.Mode = BindingMode.OneWay;
			BindingOperations.SetBinding(target, targetProperty, binding);
		}

		/// <summary>
		/// Removes the binding; the target property returns to its own value.
		/// </summary>
		public void Dispose()
		{
			if (_target != null)
			{
				BindingOperations.ClearBinding(_target, _targetProperty);
				_target = null;
			}
		}
	}

	/// <summary>
	/// Provides data for the DateTimeChanged event.
	/// </summary>
	public class DateTimePropertyChangeEventArgs : RoutedEventArgs
	{
		private readonly DateTime _oldValue;
		private readonly DateTime _newValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimePropertyChangeEventArgs"/> class.
		/// </summary>
		public DateTimePropertyChangeEventArgs(RoutedEvent routedEvent, DateTime oldValue, DateTime newValue)
			: base(routedEvent)
		{
			_oldValue = oldValue;
			_newValue = newValue;
		}

		/// <summary>
		/// Gets the value before the change.
		/// </summary>
		public DateTime OldValue
		{
			get { return _oldValue; }
		}

		/// <summary>
		/// Gets the value after the change.
		/// </summary>
		public DateTime NewValue
		{
			get { return _newValue; }
		}
	}

	/// <summary>
	/// Provides data for the change of a nullable DateTime property.
	/// </summary>
	public class NullableDateTimePropertyChangeEventArgs : RoutedEventArgs
	{
		private readonly DependencyProperty _property;
		private readonly DateTime? _oldValue;
		private readonly DateTime? _newValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="NullableDateTimePropertyChangeEventArgs"/> class.
		/// </summary>
		public NullableDateTimePropertyChangeEventArgs(RoutedEvent routedEvent, DependencyProperty property, DateTime? oldValue, DateTime? newValue)
			: base(routedEvent)
		{
			_property = property;
			_oldValue = oldValue;
			_newValue = newValue;
		}

		/// <summary>
		/// Gets the changed property.
		/// </summary>
		public DependencyProperty Property
		{
			get { return _property; }
		}

		/// <summary>
		/// Gets the value before the change.
		/// </summary>
		public DateTime? OldValue
		{
			get { return _oldValue; }
		}

		/// <summary>
		/// Gets the value after the change.
		/// </summary>
		public DateTime? NewValue
		{
			get { return _newValue; }
		}
	}

	/// <summary>
	/// Converts a date, a format string and a culture into text, and text back into a date.
	/// </summary>
	public class DateTimeToStringMultiConverter : IMultiValueConverter
	{
		private bool _allowNull;

		/// <summary>
		/// Gets or sets a value indicating whether text of blanks only is taken as no date.
		/// </summary>
		public bool AllowNull
		{
			get { return _allowNull; }
			set { _allowNull = value; }
		}

		/// <summary>
		/// values: the date (a DateTime, a TimeSpan taken as a time of day, or null), the format
		/// string and, optionally, the culture. A missing date gives an empty string.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null || values.Length == 0)
			{
				return string.Empty;
			}

			string format = values.Length > 1 ? values[1] as string : null;
			if (values.Length > 2 && values[2] is CultureInfo)
			{
				culture = (CultureInfo)values[2];
			}
			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}

			object value = values[0];
			if (value is TimeSpan)
			{
				value = DateTime.MinValue.Add((TimeSpan)value);
			}
			if (value is DateTime)
			{
				return ((DateTime)value).ToString(format, culture);
			}
			return string.Empty;
		}

		/// <summary>
		/// Parses the text with the format given as parameter, else in any form the culture knows.
		/// Empty text gives null; text that is no date is returned unchanged.
		/// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			string text = value as string;
			if (string.IsNullOrEmpty(text) || (_allowNull && text.Trim().Length == 0))
			{
				return new object[] { null };
			}
			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}

			DateTime result;
			string format = parameter as string;
			if (!string.IsNullOrEmpty(format)
				&& DateTime.TryParseExact(text.Trim(), format, culture, DateTimeStyles.AllowWhiteSpaces, out result))
			{
				return new object[] { result };
			}
			if (DateTime.TryParse(text, culture, DateTimeStyles.AllowWhiteSpaces, out result))
			{
				return new object[] { result };
			}
			return new object[] { text };
		}
	}

	/// <summary>
	/// A group of framework elements covered by one overlay, with the key of the group.
	/// </summary>
	internal class CoverElementChunk
	{
		private readonly object _key;
		private readonly List<FrameworkElement> _elements;

		internal CoverElementChunk(object key, IEnumerable<FrameworkElement> elements)
		{
			_key = key;
			_elements = new List<FrameworkElement>(elements);
		}

		internal object Key
		{
			get { return _key; }
		}

		internal IList<FrameworkElement> Elements
		{
			get { return _elements; }
		}
	}

	/// <summary>
	/// The element groups of a cover host, one per key.
	/// </summary>
	internal class CoveredElementsCollection : KeyedCollection<object, CoverElementChunk>
	{
		protected override object GetKeyForItem(CoverElementChunk item)
		{
			return item.Key;
		}
	}
}
