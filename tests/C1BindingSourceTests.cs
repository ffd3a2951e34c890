/*
 * Checks that the binding source hands filtering and sorting to the list it wraps, and raises
 * ListChanged for edits. The first test wraps a DataTable; the second starts with a plain
 * ArrayList and then switches to a DataTable. Rows are read back through the indexer and Count, so
 * what the tests see depends on the filter and sort in force at that moment.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using C1.WPF.C1DataGrid;
using Xunit;

namespace C1.Tests
{
	public class C1BindingSourceTests
	{
		/// <summary>
		/// The four rows are out of name order, and only Dave is under 25, so the filter "Age &gt;=
		/// 25" keeps three rows. Dave is also last by name, so with the sort still applied after
		/// RemoveFilter he comes back at index 3.
		/// </summary>
		static DataTable People()
		{
			DataTable t = new DataTable("People");
			t.Columns.Add("Name", typeof(string));
			t.Columns.Add("Age", typeof(int));
			t.Rows.Add("Carol", 41);
			t.Rows.Add("Alice", 30);
			t.Rows.Add("Bob", 25);
			t.Rows.Add("Dave", 17);
			return t;
		}

		[Fact]
		public void FilterAndSortAreDelegatedToTheInnerList()
		{
			C1BindingSource bs = new C1BindingSource(People(), "");
			IBindingListView view = bs;
			Assert.Equal(4, bs.Count);

			view.Filter = "Age >= 25";
			Assert.Equal(3, bs.Count);

			PropertyDescriptor name = ((ITypedList)bs).GetItemProperties(null)["Name"];
			view.ApplySort(name, ListSortDirection.Ascending);
			Assert.Equal(new[] { "Alice", "Bob", "Carol" }, new[] { Name(bs[0]), Name(bs[1]), Name(bs[2]) });

			view.RemoveFilter();
			Assert.Equal(4, bs.Count);
			Assert.Equal("Dave", Name(bs[3]));
		}

		[Fact]
		public void ListChangesReachTheGridAsListChangedEvents()
		{
			// A plain list raises no events of its own: the binding source raises them.
			C1BindingSource bs = new C1BindingSource(new System.Collections.ArrayList { "a", "b", "c" }, "");
			List<string> seen = new List<string>();
			bs.ListChanged += (s, e) => seen.Add(e.ListChangedType + ":" + e.NewIndex);
			bs.RemoveAt(1);
			bs[0] = "z";
			Assert.Equal(new[] { "ItemDeleted:1", "ItemChanged:0" }, seen);

			// A new data source: columns first, then rows; a binding list's own events are forwarded.
			seen.Clear();
			bs.DataSource = People();
			bs.RemoveAt(0);
			Assert.Equal(new[] { "PropertyDescriptorChanged:0", "Reset:-1", "ItemDeleted:0" }, seen);
			Assert.Equal(3, bs.Count);
		}

		static string Name(object row)
		{
			return (string)((DataRowView)row)["Name"];
		}
	}
}
