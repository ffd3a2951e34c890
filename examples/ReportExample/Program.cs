using System;
using System.Data;
using System.IO;
using C1.TalleRen;

namespace ReportExample
{
	/// <summary>
	/// Loads the report definition shipped beside the program, gives it data and renders it to
	/// PDF and HTML files. Usage: ReportExample [output folder]
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			string definition = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Products.xml");
			string outDir = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
			Directory.CreateDirectory(outDir);

			string[] names = TalleRen.GetReportList(definition);
			Console.WriteLine("Reports in {0}: {1}", Path.GetFileName(definition), string.Join(", ", names));

			using (TalleRen report = new TalleRen())
			{
				report.Load(definition, "Products");
				report.DataSource.Recordset = CreateData();

				string pdf = Path.Combine(outDir, "Products.pdf");
				string html = Path.Combine(outDir, "Products.html");
				report.RenderToFile(pdf, FileFormatEnum.PDF);
				report.RenderToFile(html, FileFormatEnum.HTML);
				Console.WriteLine("Wrote {0} ({1} pages) and {2}", pdf, report.PageImages.Count, html);
			}
			return 0;
		}

		// the data the report's fields and groups name: Category, Product, Quantity, UnitPrice
		static DataTable CreateData()
		{
			DataTable t = new DataTable("Products");
			t.Columns.Add("Category", typeof(string));
			t.Columns.Add("Product", typeof(string));
			t.Columns.Add("Quantity", typeof(int));
			t.Columns.Add("UnitPrice", typeof(decimal));
			t.Rows.Add("Beverages", "Green tea", 24, 4.50m);
			t.Rows.Add("Beverages", "Lemonade", 40, 2.25m);
			t.Rows.Add("Beverages", "Mineral water", 120, 0.80m);
			t.Rows.Add("Condiments", "Mustard", 18, 3.10m);
			t.Rows.Add("Condiments", "Pepper sauce", 12, 5.75m);
			t.Rows.Add("Dairy", "Cheddar", 30, 7.20m);
			t.Rows.Add("Dairy", "Butter", 45, 2.95m);
			t.Rows.Add("Dairy", "Yoghurt", 60, 1.15m);
			return t;
		}
	}
}
