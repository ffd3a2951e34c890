using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace C1.TalleRen
{
	/// <summary>
	/// A record source or filter that may start with a parameter clause:
	/// <c>PARAMETERS [Name] Type ['default' ['option1|option2']], ...; statement</c>.
	/// PromptParameters asks the user for the values (through <see cref="ReportParameterDialog"/>)
	/// and returns the statement with the values in place of the parameter names.
	/// </summary>
	internal class ParamQuery
	{
		const string KEYWORD = "PARAMETERS";

		string _text;			// the text as given
		string _statement;		// the text after the parameter clause
		ArrayList _parms;		// ReportParameter objects, null when there is no clause

		internal ParamQuery(string text)
		{
			_text = text;
			Parse();
		}

		/// <summary>
		/// Returns the statement with the parameter values in place, or null when the user
		/// cancels the parameter dialog. Text without a parameter clause comes back as it is. In
		/// quiet mode no dialog is shown and the default values are used.
		/// </summary>
		internal string PromptParameters(TalleRen report, bool quiet)
		{
			if (_parms == null)
				return _text;

			if (!quiet && _parms.Count > 0)
			{
				using (ReportParameterDialog dlg = new ReportParameterDialog(_parms))
				{
					// handlers may set values through e.Parameters and hide the dialog
					DialogEventArgs e = new DialogEventArgs(dlg);
					if (report != null)
						report.OnInitializeParametersDialog(e);
					if (e.ShowDialog && dlg.ShowDialog() != DialogResult.OK)
						return null;
					foreach (ReportParameter p in _parms)
						p.UpdateValueFromControl();
				}
			}
			return Substitute();
		}

		// split the parameter clause into ReportParameter objects (tab-separated tokens)
		void Parse()
		{
			if (_text == null)
				return;
			string s = _text.TrimStart();
			if (s.Length <= KEYWORD.Length
				|| string.Compare(s, 0, KEYWORD, 0, KEYWORD.Length, true, CultureInfo.InvariantCulture) != 0
				|| !char.IsWhiteSpace(s[KEYWORD.Length]))
				return;

			ArrayList parms = new ArrayList();
			StringBuilder parm = new StringBuilder();
			int i = KEYWORD.Length;
			while (i < s.Length)
			{
				char c = s[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
					continue;
				}
				if (c == ',' || c == ';')
				{
					if (parm.Length > 0)
						parms.Add(new ReportParameter(parm.ToString()));
					parm.Length = 0;
					i++;
					if (c == ';')
					{
						_parms = parms;
						_statement = s.Substring(i).Trim();
						return;
					}
					continue;
				}

				// one token: delimited by [], quotes or #, or up to a blank, comma or semicolon
				int start = i;
				char close = c == '[' ? ']' : (c == '\'' || c == '"' || c == '#') ? c : '\0';
				if (close != '\0')
				{
					int end = s.IndexOf(close, i + 1);
					i = end < 0 ? s.Length : end + 1;
				}
				else
				{
					while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != ',' && s[i] != ';')
						i++;
				}
				if (parm.Length > 0)
					parm.Append('\t');
				parm.Append(s, start, i - start);
			}
			// no semicolon: not a parameter clause
		}

		// put the values into the statement
		string Substitute()
		{
			string stmt = _statement;
			foreach (ReportParameter p in _parms)
			{
				if (p._name.Length == 0)
					continue;
				string value = FormatValue(p);
				if (p._type == typeof(IList))
					stmt = ReplaceName(stmt, "(" + p._name + ")", value, false);
				// where the statement names the parameter in brackets, a bare name is a column
				string bracketed = "[" + p._name + "]";
				if (stmt.IndexOf(bracketed, StringComparison.OrdinalIgnoreCase) > -1)
					stmt = ReplaceName(stmt, bracketed, value, false);
				else
					stmt = ReplaceName(stmt, p._name, value, true);
			}
			return stmt;
		}

		// the value as a literal of the statement
		static string FormatValue(ReportParameter p)
		{
			string value = p._value == null ? string.Empty : p._value;
			if (p._type == typeof(DateTime) || p._type == typeof(TimeSpan))
				return "#" + value.Trim('#') + "#";
			if (p._type == typeof(string))
				return "'" + value.Replace("'", "''") + "'";
			if (p._type == typeof(IList))
				return value.StartsWith("(") && value.EndsWith(")") ? value : "(" + value + ")";
			return value;
		}

		/// <summary>
		/// Replaces the name outside string literals, ignoring case. Bare names are replaced only
		/// as whole words and only after the first WHERE (the whole text when there is none), so
		/// columns of the same name in the select list stay.
		/// </summary>
		static string ReplaceName(string stmt, string name, string value, bool bare)
		{
			int from = 0;
			if (bare)
			{
				int where = FindWord(stmt, "WHERE", 0);
				if (where > -1)
					from = where + 5;
			}
			StringBuilder sb = new StringBuilder(stmt.Substring(0, from));
			char quote = '\0';
			int i = from;
			while (i < stmt.Length)
			{
				char c = stmt[i];
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
					sb.Append(c);
					i++;
					continue;
				}
				if (c == '\'' || c == '"')
				{
					quote = c;
					sb.Append(c);
					i++;
					continue;
				}
				if (string.Compare(stmt, i, name, 0, name.Length, true, CultureInfo.InvariantCulture) == 0
					&& (!bare || IsWordAt(stmt, i, name.Length)))
				{
					sb.Append(value);
					i += name.Length;
					continue;
				}
				sb.Append(c);
				i++;
			}
			return sb.ToString();
		}

		static int FindWord(string s, string word, int start)
		{
			int i = s.IndexOf(word, start, StringComparison.OrdinalIgnoreCase);
			while (i > -1 && !IsWordAt(s, i, word.Length))
				i = s.IndexOf(word, i + 1, StringComparison.OrdinalIgnoreCase);
			return i;
		}

		static bool IsWordAt(string s, int index, int length)
		{
			if (index > 0 && IsNameChar(s[index - 1]))
				return false;
			int end = index + length;
			return end >= s.Length || !IsNameChar(s[end]);
		}

		static bool IsNameChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '[' || c == ']' || c == '.';
		}
	}
}
