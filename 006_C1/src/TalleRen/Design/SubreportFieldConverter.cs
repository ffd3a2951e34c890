/*
 * Converts a field's subreport between a report object and its name for the property grid, using a
 * localized "(none)" text for null. The names come from the owning report's ReportList, found
 * through Util.GetReport, and the standard values are exclusive, so the grid offers only this
 * list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using C1.Util.Localization;

namespace C1.TalleRen.Design
{
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class SubreportFieldConverter : StringConverter
	{
		/// <summary>
		/// Looked up once, when the class is first used; both conversion directions compare against
		/// this same text.
		/// </summary>
		static private string _strNull				= C1Localizer.GetString("(none)");

		#region TypeConverter
		// this is to compare the text stored in the field with report's report name)
		// the report name is what's in the dropdown of designer
		public override bool CanConvertFrom(ITypeDescriptorContext ctx, Type type)
		{
			return ((type == typeof(string)) || base.CanConvertFrom(ctx, type));
		}

		public override object ConvertFrom(ITypeDescriptorContext ctx, System.Globalization.CultureInfo ci, object value)
		{
			string txt = value as string;
			if (txt == null)
				return base.ConvertFrom(ctx, ci, value);

			// handle "(none)"
			if (txt == _strNull)
				return null;

			TalleRen report = Util.GetReport(ctx);
			if (report != null)
			{
				foreach (TalleRen rpt1 in report.ReportList)
				{
					// Case-insensitive in the current culture, and the first match wins, so "sub1"
					// finds a report named "Sub1".
					if (string.Compare(rpt1.ReportName, txt, true, System.Globalization.CultureInfo.CurrentCulture) == 0)
						return rpt1;
				}
			}
			// Text that names no report, or a context with no report, goes to the base
			// StringConverter.
			return base.ConvertFrom(ctx, ci, value);
		}

		public override bool CanConvertTo(ITypeDescriptorContext ctx, Type type)
		{
			return (type == typeof(string)) || base.CanConvertTo(ctx, type);
		}

		public override object ConvertTo(ITypeDescriptorContext ctx, System.Globalization.CultureInfo ci, object value, Type type)
		{
			if (type == typeof(string)) 
			{
				// handle null values
				if (value == null)
					return _strNull;

				if (value is TalleRen)
					return ((TalleRen)value).ReportName;
			}
			return base.ConvertTo(ctx, ci, value, type);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext ctx)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext ctx)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext ctx)
		{
			TalleRen report = Util.GetReport(ctx);
			if (report == null)
				return base.GetStandardValues(ctx);

			// "(none)" comes first, then every other report with a non-empty name: for ReportList
			// {Main, Sub1, ""} edited on Main the list is "(none)", "Sub1".
			ArrayList list = new ArrayList();

			list.Add(_strNull);	
			if (report.ReportList != null)
			{
				foreach (TalleRen rpt in report.ReportList)
				{
					// you should not be able to select the current report as its own subreport
					if (rpt.Equals(report))
						continue;
					string strRptName = rpt.ReportName;
					if (strRptName != null && strRptName.Length > 0)
						list.Add(strRptName);
				}
			}
			string[] names = (string[])list.ToArray(typeof(string));
			return new StandardValuesCollection(names);
		}
		#endregion
	}
}
