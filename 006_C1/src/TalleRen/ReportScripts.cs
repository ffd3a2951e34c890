/*
 * Resolves names and evaluates expressions and scripts for a report's script engine, and supplies
 * the objects that those names stand for. ReportScript catches evaluation and execution errors and
 * reports them through the owning report. GetObjectByName maps a name to a data field, report
 * field, section, group, page counter, aggregate, the report itself or a parent report's object,
 * in that order. The ScriptObject classes wrap the report or its data source so that scripts read
 * live values through a Value member. ScriptObjectAggregate moves the shared data source cursor,
 * scans records, and restores the cursor before returning.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Data;
using System.Reflection;
using C1.FenleVel;
using C1.TalleRen.Util;
using C1.TalleRen.Util.ScriptEngine;

namespace C1.TalleRen
{
	#region ** class ReportScript

	internal class ReportScript : ScriptEngine
	{
		/// <summary>
		/// Placeholder text returned for "Pages"; each use registers it in the layout's overlay
		/// replacements with "?".
		/// </summary>
		internal const string STR_PAGESTAG = "#\bPages\b#";

		private TalleRen _ownerReport;

		internal ReportScript(TalleRen r)
		{
			_ownerReport = r;
		}

		/// <summary>
		/// Returns onError instead of throwing when evaluation fails. The error is fatal if any
		/// report in the parent chain has IgnoreScriptErrors off.
		/// </summary>
		public object Evaluate(string expr, string onError)
		{
			if (expr == null || expr.Length == 0)
				return string.Empty;

			try
			{
				return base.Evaluate(expr);
			}
			catch (Exception x)
			{
				bool fatal = false;
				for (TalleRen p = _ownerReport; p != null; p = p.ParentReport)
				{
					if (!p.IgnoreScriptErrors)
					{
						fatal = true;
						break;
					}
				}
	
				string msg = string.Format(CultureInfo.CurrentCulture,
					"Expression '{0}': {1}",
					expr,
					x.Message);
				// The exception is re-wrapped so its message names the failing expression.
				x = new ArgumentException(msg);
				_ownerReport.FireReportError(x, fatal);
			}

			return onError;
		}

		/// <summary>
		/// On failure the expression text itself is returned.
		/// </summary>
		public override object Evaluate(string expr)
		{
			return Evaluate(expr, expr);
		}

		/// <summary>
		/// With fireOnError false, a failure is swallowed silently. Otherwise only this report's
		/// IgnoreScriptErrors decides fatality, not the parent chain.
		/// </summary>
		public void Execute(string script, bool fireOnError)
		{
			if (script == null || script.Length == 0)
				return;

			try
			{
				base.Execute(script);
			}
			catch (Exception x)
			{
				if (!fireOnError)
					return;

				// Unwraps reflection-invoked errors so the report sees the script's own exception.
				if (x is TargetInvocationException && x.InnerException != null)
					x = x.InnerException;

				_ownerReport.FireReportError(x, !_ownerReport.IgnoreScriptErrors);
			}
		}

		public override void Execute(string script)
		{
			Execute(script, true);
		}
		
		/// <summary>
		/// Aggregate function names; the lower-case entry from this list, not the caller's
		/// spelling, is passed on, so EvaluateAggregate's exact string tests match any casing.
		/// </summary>
		private static string[] agg = new string[]
		{
			"avg",
			"count",
			"countdistinct",
			"min",
			"max",
			"range",
			"stdev",
			"stdevp",
			"sum",
			"var",
			"varp"
		};

		/// <summary>
		/// First match wins, so a recordset column named "Page" or "Sum" hides the built-in object.
		/// Keywords compare case-insensitively. Parent reports are searched only when they set
		/// ExposeScriptObjects.
		/// </summary>
		public override object GetObjectByName(string name)
		{
			if (_ownerReport == null)
				return null;

			DataSource ds = _ownerReport._dataSource;

			ITalleRenRecordset recSet = ds.Recordset as ITalleRenRecordset;
			if (recSet != null)
			{
				string[] names = recSet.GetFieldNames();
				for (int i = 0; i < names.Length; i++)
				{
					if (Util.Misc.BracketEqual(name, names[i]))
						return new ScriptObjectDBField(ds, i);
				}
			}

			foreach (Field f in _ownerReport._fields)
			{
				if (Util.Misc.BracketEqual(name, f.Name))
					return f;
			}

			foreach (Section s in _ownerReport._sections)
			{
				if (Util.Misc.BracketEqual(name, s.Name))
					return s;
			}

			foreach (Group g in _ownerReport._groups)
			{
				if (Util.Misc.BracketEqual(name, g.Name))
					return g;
			}

			if (string.Compare(name, "Page", true) == 0)
				return new ScriptObjectPageField(_ownerReport);

			if (string.Compare(name, "Pages", true) == 0)
			{
				string s = STR_PAGESTAG;
				Layout l = _ownerReport.GetLayout();
				l._overlayReplacements[s] = "?";
				return s;
			}

			if (string.Compare(name, "GroupPage", true) == 0)
				return new ScriptObjectGroupPageField(_ownerReport, false);

			if (string.Compare(name, "GroupPages", true) == 0)
				return new ScriptObjectGroupPageField(_ownerReport, true);

			for (int i = 0; i < agg.Length; ++i)
				if (string.Compare(name, agg[i], true) == 0)
					return new ScriptObjectAggregate(_ownerReport, agg[i]);

			if (string.Compare(name, "Report", true) == 0)
				return _ownerReport;

			for (TalleRen p = _ownerReport.ParentReport;
				p != null; p = p.ParentReport)
			{
				if (p.ExposeScriptObjects)
				{
					object v = p._script.GetObjectByName(name);
					if (v != null)
						return v;
				}
			}
			return base.GetObjectByName(name);
		}
	}
	
	#endregion

	#region ** class ScriptObjectPageField

	/// <summary>
	/// Exposes the owner's current page number; the setter truncates, so assigning 3.7 sets page 3.
	/// </summary>
	[Obfuscation(
		Exclude=true,
		ApplyToMembers=true)]
	internal class ScriptObjectPageField
	{
		internal TalleRen _ownerReport;

		internal ScriptObjectPageField(TalleRen report)
		{
			_ownerReport = report;
		}

		public object Value
		{
			get
			{
				return _ownerReport.Page;
			}

			set
			{
				int page = (int)(Double)ScriptEngine.CastNumber(value);
				_ownerReport.Page = page;
			}
		}
	}
	
	#endregion

	#region ** class ScriptObjectGroupPageField
	
	/// <summary>
	/// For a group given as a Group, a name or a numeric index, returns its current page count, or
	/// with _count a "pages in group" placeholder.
	/// </summary>
	[Obfuscation(
		Exclude=true,
		ApplyToMembers=true)]
	internal class ScriptObjectGroupPageField
	{
		internal TalleRen _ownerReport;
		internal bool _count;

		internal ScriptObjectGroupPageField(TalleRen report, bool count)
		{
			_ownerReport = report;
			_count = count;
		}

		public object Value(Expression expr)
		{
			object o = expr.Evaluate();

			Group group = o as Group;
			if (group == null && o is string)
				group = _ownerReport.Groups[(string)o];
			if (group == null && o is double)
				group = _ownerReport.Groups[(int)(double)o];

			if (_count)
			{
				// The hex hash of the report keeps tags unique across the parent and its
				// subreports; the tag holds the group index and the last page-count index.
				string hash = _ownerReport.GetHashCode().ToString("x");
				string v = ReportScript.STR_PAGESTAG +
					string.Format("\b{0},{1}\b#_" + hash, group._index, group._pageCounts.Count - 1);

				Layout l = _ownerReport.GetLayout();
				l._overlayReplacements[v] = "?";
				if (_ownerReport.IsSubreport())
					_ownerReport.Layout._overlayReplacements[v] = "?";

				return v;
			}

			ArrayList pc = group._pageCounts;
			if (pc.Count > 0)
				return pc[pc.Count - 1];

			// Reached only when no page count has been recorded yet.
			return 1;
		}
	}
	
	#endregion

	#region ** class ScriptObjectDBField

	/// <summary>
	/// Reads the column at _fieldIndex from the data source's current record each time Value is
	/// read.
	/// </summary>
	[Obfuscation(
		Exclude=true,
		ApplyToMembers=true)]
	internal class ScriptObjectDBField
	{
		internal DataSource _ds;
		internal int _fieldIndex;

		internal ScriptObjectDBField(DataSource ds, int fieldIndex)
		{
			_ds = ds;
			_fieldIndex = fieldIndex;
		}

		public object Value
		{
			get
			{
				return _ds.GetFieldValue(_fieldIndex);
			}
		}
	}

	#endregion

	#region ** class ScriptObjectAggregate

	/// <summary>
	/// Computes one aggregate over the records of the current group, or over all records when no
	/// group of this report is being rendered.
	/// </summary>
	[Obfuscation(
		Exclude=true,
		ApplyToMembers=true)]
	internal class ScriptObjectAggregate
	{
		internal TalleRen _ownerReport;
		internal string _agg;

		internal ScriptObjectAggregate(TalleRen report, string agg)
		{
			_ownerReport = report;
			_agg = agg;
		}

		public object Value(Expression expr)
		{
			return EvaluateAggregate(_agg, expr, null);
		}

		public object Value(Expression expr, Expression domain)
		{
			return EvaluateAggregate(_agg, expr, domain);
		}

		internal object EvaluateAggregate(string agg, Expression expr, Expression domain)
		{
			DataSource ds = _ownerReport != null ? _ownerReport._dataSource : null;
			if (ds == null)
				return null;

			// Get the group bookmark.
			Layout layout = _ownerReport != null ? _ownerReport.GetLayout() : null;
			ArrayList rgs = layout != null ? layout._renderGroup : null;
			RenderGroup rg = rgs != null && rgs.Count > 0 ? (RenderGroup)rgs[rgs.Count - 1] : null;
			Group group = rg != null ? rg._group : null;
			// A render group belonging to another report, such as a parent, is ignored and the
			// whole data source is scanned.
			if (group != null && group._ownerReport != _ownerReport)
			{
				group = null;
				rg = null;
			}
			// The cursor is shared with rendering, so its position is saved here and restored
			// after the scan.
			int saveBkmk = ds.GetBookmark();

			if (group != null)
				ds.SetBookmark(rg._bkmk);
			else
				ds.MoveFirst();

			bool countDistinct = agg == "countdistinct";
			bool isCount = agg == "count";
			bool isDate = false;
			bool isDouble = false;
			object val = null;
			double min, max, sum, sum2, cnt;
			min = max = sum = sum2 = cnt = 0;
			Hashtable coll = null;
			DateTime mindt = new DateTime(0);
			DateTime maxdt = new DateTime(0);
			string minstr = null;
			string maxstr = null;

			// count(*) will include rows with null fields.
			bool countStar = false;
			if (isCount)
			{
				object o = expr.Evaluate();
				countStar = o != null && o.ToString() == "*";
			}

			if (countDistinct)
				coll = new Hashtable();

			// Loop thru all records.
			while (!ds.EOF())
			{
				// First check if the current record is a match.
				bool match = true;
				// The domain expression filters records; any nonzero result counts as a match.
				if (domain != null)
					match = ((int)domain.Evaluate() != 0);
				if (match)
				{
					foreach (Field f in _ownerReport.Fields)
					{
						if (f.Section == SectionTypeEnum.Detail)
							f._isDirty = true;
					}
				}

				if (match)
				{
					// Evaluate the expression.
					val = expr.Evaluate();

					// Add to hashtable for countdistinct.
					if (coll != null && val != null)
						coll[val] = val;

				    // Update the min/max/sum/cnt.
					if (isCount)
					{
						if (countStar || (val != null && val != DBNull.Value))
							++cnt;
					}
					else if (val is DateTime)
					{
						if (!isDate || maxdt.CompareTo(val) < 0)
							maxdt = (DateTime)val;
						if (!isDate || mindt.CompareTo(val) > 0)
							mindt = (DateTime)val;
						isDate = true;
						++cnt;
					}
					else if (val != null && val != DBNull.Value)
					{
						object nval = ScriptEngine.CastNumber(val);
						if (nval is double)
						{
							double dval = (double)nval;
							sum += dval;
							sum2 += dval * dval;
							if (!isDouble || dval > max)
								max = dval;
							if (!isDouble || dval < min)
								min = dval;
							isDouble = true;
							++cnt;
						}
						else
						{
							string sval = val.ToString();
							if (maxstr == null || maxstr.CompareTo(sval) < 0)
								maxstr = sval;
							if (minstr == null || minstr.CompareTo(sval) > 0)
								minstr = sval;
							++cnt;
						}
					}
				}

				// The group-break test runs after moving, so the record that begins the next group
				// is not counted.
				ds.MoveNext();

				// Terminate the loop when reaching the end of a group.
				if (ds.EOF() || group != null && layout.IsGroupBreak())
					break;
			}

			// Restore the bookmark.
			ds.SetBookmark(saveBkmk);

			// Return the value.
			if (agg == "count")
				return cnt;
			// Returns an int count of distinct non-null values, unlike "count", which returns a
			// double.
			if (agg == "countdistinct")
				return coll.Count;
			if (agg == "min")
			{
				if (isDouble || cnt == 0)
					return min;
				if (isDate)
					return mindt;
				return minstr;
			}
			if (agg == "max")
			{
				if (isDouble || cnt == 0)
					return max;
				if (isDate)
					return maxdt;
				return maxstr;
			}
			// Numeric statistics use sum and sum of squares. Example: values 2 and 4 give sum 6,
			// sum2 20 and cnt 2, so var = (20 − 36/2)/1 = 2 and varp = 2/2 = 1. With no rows each
			// returns 0.
			if (isDouble || cnt == 0)
			{
				if (agg == "range")
					return max - min;
				if (agg == "sum")
					return sum;
				if (agg == "avg")
					return cnt > 0 ? sum / cnt : 0;
				if (agg == "var")
					return cnt > 1 ? (sum2 - sum * sum / cnt) / (cnt - 1) : 0;
				if (agg == "varp")
					return cnt > 0 ? (sum2 - sum * sum / cnt) / cnt : 0;
				if (agg == "stdev")
					return cnt > 1 ? Math.Sqrt((sum2 - sum * sum / cnt) / (cnt - 1)) : 0;
				if (agg == "stdevp")
					return cnt > 0 ? Math.Sqrt((sum2 - sum * sum / cnt) / cnt) : 0;
			}

			// For non-numeric data, range, sum, avg and the variances fall back to the last
			// evaluated value.
			return val;
		}
	}
	
	#endregion
}
