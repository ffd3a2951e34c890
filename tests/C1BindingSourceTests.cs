using System.ComponentModel;
using System.Data;
using C1.WPF.C1DataGrid;
using Xunit;

namespace C1.Tests
{
	public class C1BindingSourceTests
	{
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

		static string Name(object row)
		{
			return (string)((DataRowView)row)["Name"];
		}
	}
}
