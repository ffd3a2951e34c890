/*
 * Holds a document's form fields, each wrapped in a PdfAcrofield, and finds them by position, by
 * name or by the wrapped field. Resolve sets each entry's page index, default font and chosen
 * document font, registers push-button images and names unnamed fields. Write emits the fields,
 * with radio buttons grouped by name, then the Acroform dictionary.
 */
using System;
using System.Collections;
using System.Text;

namespace C1.C1Pdf
{
	internal class PdfAcrofieldCollection : ArrayList
	{
		internal C1PdfDocumentBase	_doc;
		internal int	_zadbObjID;
		/// <summary>
		/// Object number of the Acroform dictionary, set when Write emits it.
		/// </summary>
		internal int	_objID;

		internal PdfAcrofieldCollection(C1PdfDocumentBase doc)
		{
			_doc = doc;
		}

		public new PdfAcrofield this[int index]
		{
			get
			{
				return (PdfAcrofield)base[index];
			}
			set
			{
				base[index] = value;
			}
		}

		/// <summary>
		/// Returns the first entry whose Name equals name by ordinal comparison, or null when none
		/// does.
		/// </summary>
		public PdfAcrofield this[string name]
		{
			get
			{
				foreach (PdfAcrofield af in this)
				{
					if (af.Name.Equals(name))
						return af;
				}
				return null;
			}
		}

		/// <summary>
		/// A field object is matched against each entry's wrapped field; any other value, or a
		/// field that is not found, falls back to matching the entries themselves.
		/// </summary>
		public override int IndexOf(object value)
		{
			PdfFieldBase field = value as PdfFieldBase;
			if (field != null)
			{
				for (int i = 0; i < Count; i++)
				{
					PdfFieldBase f = this[i]._field;
					if (f != null && f.Equals(field))
						return i;
				}
			}
			return base.IndexOf(value);
		}

		/// <summary>
		/// Unlike the name indexer, this skips entries with a null Name and returns -1 when nothing
		/// matches.
		/// </summary>
		public int IndexOf(string fieldName)
		{
			for (int i = 0; i < Count; i++)
			{
				string s = this[i].Name;
				if (s != null && s.Equals(fieldName))
					return i;
			}
			return -1;
		}

		internal void Write()
		{
			if (Count == 0)
				return;
			
			// Radio buttons that share a name are written together, and the SortedList emits the
			// groups in key order.
			SortedList radioButtonGroups = new SortedList();
			foreach (PdfAcrofield af in this)
			{
				if (af._field is PdfRadioButton)
				{
					ArrayList l;
					if (radioButtonGroups.ContainsKey(af.Name))
						l = (ArrayList)radioButtonGroups[af.Name];
					else
					{
						l = new ArrayList();
						radioButtonGroups.Add(af.Name, l);
					}
					l.Add(af);
				}
				else
					af.Write(_doc, null);
			}
			foreach (string groupName in radioButtonGroups.Keys)
			{
				ArrayList g = ((ArrayList)radioButtonGroups[groupName]);
				// Each button gets a back reference to its entry, and every member of the group
				// receives the whole array; a button alone in its group gets null, like other
				// fields.
				PdfRadioButton[] aRB = new PdfRadioButton[g.Count];
				for (int i = 0; i < g.Count; i++)
				{
					aRB[i] = ((PdfAcrofield)g[i])._field as PdfRadioButton;
					aRB[i]._af = g[i] as PdfAcrofield;
				}
				for (int i = 0; i < g.Count; i++)
					((PdfAcrofield)g[i]).Write(_doc, g.Count > 1 ? aRB : null);
			}

			_objID = _doc.BeginObj("Acroform");
			_doc.BeginDict();
			ArrayList objs = new ArrayList();
			StringBuilder objIds = new StringBuilder();
			// Entries that share a parent add the parent's reference only once, so three entries
			// with _parentID 12 add a single reference to 12.
			foreach (PdfAcrofield af in this)
			{
				int objId = af._objID;
				if (af._parentID != -1)
				{
					if (objs.Contains(af._parentID))
						continue;
					objs.Add(af._parentID);
					objId = af._parentID;
				}
				if (objIds.Length > 0)
					objIds.Append(" ");
				objIds.AppendFormat(_doc.FmtReference(objId));
			}
			_doc.AddDictEntry("Fields", "[" + objIds.ToString() + "]");
			// the fonts viewers draw edited field text with (the fields' DA entries name them)
			_doc.AddDictEntry("DR", "<< /Font " + _doc.GetFontResources() + " >>");

			_doc.EndDict();
			_doc.EndObj();
		}

		internal void Resolve()
		{
			// Counts every entry, named or not, so an unnamed third entry becomes Field3.
			int fieldName = 0;
			foreach (PdfFont font in _doc._fonts)
				font._closed = true;

			foreach (PdfAcrofield f in this)
			{
				if (_doc.Pages.Contains(f._page))
					f._pageIndex = _doc.Pages.IndexOf(f._page);
				else
					f._pageIndex = -1;

				// Only text fields and push buttons get a font; other fields skip font selection.
				System.Drawing.Font initialFont = null;
				if (f._field is PdfTextFieldBase)
				{
					initialFont = f._field.Font;
					if (initialFont == null)
						initialFont = f._field.Font = new System.Drawing.Font("Helvetica", 12);
				}
				else if (f._field is PdfPushButton)
				{
					initialFont = f._field.Font;
					if (initialFont == null)
						initialFont = f._field.Font = new System.Drawing.Font("Helvetica", 12, System.Drawing.FontStyle.Bold);

					System.Drawing.Image img = ((PdfPushButton)f._field).Image;
					if (img != null)
					{
						PdfPushButton pb = (PdfPushButton)f._field;
						// The image is added to the document once, and later calls reuse the
						// stored PdfImage.
						if (pb._img == null)
						{
							PdfImage pi = new PdfImage(img);
							pb._imageIndex = _doc.AddImage(pi);
							pb._img = pi;
						}
					}
				}

				if (initialFont != null)
				{
					StringBuilder text = new StringBuilder(f._field.Text);
					if (f._field is PdfComboListBase)
					{
						foreach (string s in ((PdfComboListBase)f._field).Items)
							text.Append(s);
					}
					_doc.SetFont(initialFont);
					int currentFont = _doc._currentFont;
					int maxCount = 0;
					string sText = text.ToString();
					// Slot 3 of each block is a font index. The font whose subset covers the most
					// characters of the whole text wins, and the search stops once one covers all
					// of them.
					foreach (object[] block in _doc.GetFontBlocks(sText, null))
					{
						string s = (string)block[0];
						_doc._currentFont = (int)block[3];
						PdfFont font = (PdfFont)_doc._fonts[_doc._currentFont];
						if (font._fss != null && ! string.IsNullOrEmpty(s))
						{
							int cm = font._fss.GetCountMetrics(sText);
							if (cm > maxCount)
							{
								currentFont = _doc._currentFont;
                                if (cm == sText.Length)
                                {
                                    break; //optimization
                                }
								maxCount = cm;
							}
						}
					}
					// If no font reports any coverage, this is the font that SetFont(initialFont)
					// selected.
					f._font = (PdfFont)_doc._fonts[currentFont];
					if (f._font._fss != null && !string.IsNullOrEmpty(sText))
					{
						f._font._fss.GetBytes(sText, null, _doc.EmbedTrueTypeFonts);
						f._font._fss._dbcs = true;
					}
					f._font._used = true;
				}
				if (f.Name == string.Empty)
					f._field._fieldName = string.Format("Field{0}", fieldName + 1);
				fieldName++;
			}
		}
	}
}
