using System;
using System.Collections;
using System.ComponentModel;

namespace C1.TalleRen.Design
{
	/// <summary>
	/// Offers the named formats of the script's Format function, and a few patterns, for a
	/// field's Format property; any other text may be typed.
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class FormatConverter : StringConverter
	{
		static string[] _formats = new string[]
		{
			"General Number", "Currency", "Fixed", "Standard", "Percent", "Scientific",
			"Yes/No", "True/False", "On/Off",
			"General Date", "Long Date", "Medium Date", "Short Date",
			"Long Time", "Medium Time", "Short Time",
			"#,##0", "#,##0.00", "0.00%", "@",
		};

		public override bool GetStandardValuesSupported(ITypeDescriptorContext ctx)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext ctx)
		{
			return false;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext ctx)
		{
			return new StandardValuesCollection(_formats);
		}
	}
}
