using System;
using System.Reflection;

namespace C1.TalleRen
{
	/// <summary>
	/// Reaches a data view of another library through reflection: any object with public,
	/// writable string properties RowFilter and Sort is seen as an <see cref="IC1DataView"/>.
	/// </summary>
	internal class LateBindingIC1DataView : IC1DataView
	{
		object _view;
		PropertyInfo _rowFilter;
		PropertyInfo _sort;
		MethodInfo _refresh;

		LateBindingIC1DataView(object view, PropertyInfo rowFilter, PropertyInfo sort)
		{
			_view = view;
			_rowFilter = rowFilter;
			_sort = sort;
			_refresh = view.GetType().GetMethod("Refresh", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
		}

		/// <summary>
		/// Returns the object itself when it implements <see cref="IC1DataView"/>, a late-bound
		/// wrapper when it has the two properties, or null.
		/// </summary>
		internal static IC1DataView GetDataView(object obj)
		{
			if (obj == null)
				return null;
			IC1DataView dv = obj as IC1DataView;
			if (dv != null)
				return dv;
			Type t = obj.GetType();
			PropertyInfo rowFilter = t.GetProperty("RowFilter", BindingFlags.Public | BindingFlags.Instance);
			PropertyInfo sort = t.GetProperty("Sort", BindingFlags.Public | BindingFlags.Instance);
			if (rowFilter == null || sort == null
				|| rowFilter.PropertyType != typeof(string) || sort.PropertyType != typeof(string)
				|| !rowFilter.CanWrite || !sort.CanWrite)
				return null;
			return new LateBindingIC1DataView(obj, rowFilter, sort);
		}

		public string RowFilter
		{
			set { _rowFilter.SetValue(_view, value, null); }
		}

		public string Sort
		{
			set { _sort.SetValue(_view, value, null); }
		}

		public void Refresh()
		{
			if (_refresh != null)
				_refresh.Invoke(_view, null);
		}
	}
}
