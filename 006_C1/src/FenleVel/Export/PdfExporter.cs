/*
 * Turns a document's page metafiles into a PDF file or stream through C1PdfDocument.
 * InternalExport creates the PDF and applies the settings, then calls EnumeratePages; each page
 * reaches ProcessPage, which installs PdfCallback and draws the page metafile. While the metafile
 * is drawn, the callback reads comment records to build hyperlinks and form fields, collects
 * drawing bounds for open links, and matches fonts against the document's fonts. After the pages
 * are drawn, outlines become bookmarks and button page actions are clamped to the final page
 * count. Per-export state lives in fields shared by these methods, and most of it is cleared when
 * the export ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

using C1.FenleVel.Export;
using C1.C1Pdf;
using PdfFieldType = C1.FenleVel.RenderInputBase.AcrofieldTypeEnum;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// This class exports a document (<see cref="Document"/> property) into PDF file. 
	/// </summary>
	public class PdfExporter : PagesExporter
	{
		/// <summary>
		/// Form field processing, compression and TrueType font embedding all start enabled.
		/// </summary>
		private bool _formFields = true;
		private bool _useCompression = true;
		private bool _embedTrueTypeFonts = true;
		/// <summary>
		/// Security and viewer preferences are created once and only exposed through getters;
		/// InternalExport copies both into every new PDF document, and the options form methods
		/// update them in place.
		/// </summary>
		private PdfSecurity _security = new PdfSecurity();
		private PdfViewerPreferences _viewerPreferences = new PdfViewerPreferences();
		/// <summary>
		/// Null unless assigned; the setter accepts only null or a type derived from
		/// PdfViewerPreferencesForm.
		/// </summary>
		private Type _pdfViewerPreferencesFormClass;

		#region more properties

		/// <summary>
		/// A <see cref="PdfExporter"/> class implements two exporters simultaneously, 
		/// one is ExportProvider for providing information about itself, 
		/// the other is to do the actual export. You can get from this property the exporter 
		/// to which the ExportProvider is connected.
		/// </summary>
		/// <remarks>
		/// You can use this property to get a reference to the ExportProvider object defined in the library and access to it;
		/// for example, you can check/modify ExportProvider.FileFilter.
		/// </remarks>
		public override ExportProvider ExportProvider
		{
			get { return ExportProviders.PdfExportProvider; }
		}

		/// <summary>
		/// Disable (unchecked) or enable (checked) compression of the resulting PDF file.
		/// </summary>
		public bool UseCompression
		{
			get { return _useCompression; }
			set { _useCompression = value; }
		}

		/// <summary>
		/// Disable (unchecked) or enable (checked) embedding TrueType fonts
		/// used in the document into resulting PDF file.
		/// </summary>
		public bool EmbedTrueTypeFonts
		{
			get { return _embedTrueTypeFonts; }
			set { _embedTrueTypeFonts = value; }
		}

		/// <summary>
		/// Disable (unchecked) or enable (checked) processing of the form fields
		/// (hidden text behind each form field created in MS Word)
		/// and export them into appropriate PDF form field.
		/// </summary>
		public bool FormFields
		{
			get { return _formFields; }
			set { _formFields = value; }
		}

		/// <summary>
		/// Allows setting security settings.
		/// </summary>
		public PdfSecurity Security
		{
			get { return _security; }
		}

		/// <summary>
		/// Allows configuring the viewer preferences, that controls how the document should 
		/// be displayed in the Acrobat viewer.
		/// </summary>
		public PdfViewerPreferences ViewerPreferences
		{
			get { return _viewerPreferences; }
		}

		/// <summary>
		/// Specifies class that will be used as an editor of the viewer preferences.
		/// </summary>
		public Type PdfViewerPreferencesFormClass
		{
			get { return _pdfViewerPreferencesFormClass; }
			set 
			{
				// Null clears the editor class; any other type not derived from
				// PdfViewerPreferencesForm throws, and the message names both types.
				if (value != null && !typeof(PdfViewerPreferencesForm).IsAssignableFrom(value))
					throw new Exception(string.Format(Strings.InvalidClass, value, typeof(PdfViewerPreferencesForm)));

				_pdfViewerPreferencesFormClass = value; 
			}
		}

		#endregion

		#region implementation

		/// <summary>
		/// Per-export state, set in InternalExport or ProcessPage and read by PdfCallback while a
		/// page is drawn; the finally block in InternalExport clears the document, metafile info,
		/// open links and pending actions, but not _fonts, _pageNo or the resolutions.
		/// </summary>
		private C1PdfDocument _c1PdfDoc;
		/// <summary>
		/// One-based number of the page being drawn, set by ProcessPage and overwritten by
		/// BuildLinkURL for document-location targets.
		/// </summary>
		private int _pageNo;
		/// <summary>
		/// Loaded on the first font record for a print document and reused from then on.
		/// </summary>
		private C1PrintDocument.UniqueFonts _fonts;	// for fonts
		/// <summary>
		/// Resolutions of the current page image; divided by the metafile DPI, they scale device
		/// rectangles into page coordinates.
		/// </summary>
		private float _metafileHorizontalResolution;
		private float _metafileVerticalResolution;
		private C1MetafileInfo _metafileInfo;
		/// <summary>
		/// Hyperlinks whose begin comment has been read but whose end comment has not; a nested
		/// link sits on top of the one that encloses it.
		/// </summary>
		private Stack<PendingHyperlink> _pendingLinks = null;
		/// <summary>
		/// Every action created for push buttons, kept so that page targets can be clamped once the
		/// total page count is known.
		/// </summary>
		private List<C1.C1Pdf.PdfPushButton.Action> _pendingPdfPushButtonActions = null;

		/// <summary>
		/// Adds outline nodes and their children as bookmarks at the given level, mapping each
		/// node's page index to its index in the exported output. InternalExport starts at level 1,
		/// and each nesting adds one.
		/// </summary>
		private void AddOutlines(OutlineNodeCollection nodes, int level)
		{
			// for Range checking
			if (Range != null)
			{
				// With a page list no bookmarks are written at all, and with a page range only
				// when the range starts at page 1.
				switch (Range.Type)
				{
					case OutputRangeTypeEnum.PageList:
						return;
					case OutputRangeTypeEnum.PageRange:
						if (Range.FromPage != 1)
							return;
						break;
				}
			}

			C1PrintDocument doc = Utils.AsC1PrintDocument(Document);

			foreach (OutlineNode node in nodes)
			{
				// The node's Y position is converted to points, using 96 dpi on both axes.
				float y = (float)Utils.ConvertUnits(node.Location.Location.Y, node.Location.LocationUnit, UnitTypeEnum.Point, 96, 96);
				int pageIndex = node.Location.Page.Index;
				if (Range != null)
				{
					bool inRange = false;
					switch (Range.Type)
					{
						// For All, only inversion changes the index: with 10 pages, inverted index
						// 2 becomes 10 - 2 - 1 = 7.
						case OutputRangeTypeEnum.All:
							if (Range.Inverted)
								pageIndex = doc.Pages.Count - pageIndex - 1;
							inRange = true;
							break;
						case OutputRangeTypeEnum.PageList:
							for (int i = 0; i < Range.PageNumbers.Length; i++)
								if (pageIndex == Range.PageNumbers[i])
								{
									pageIndex = Range.Inverted ? (Range.PageNumbers.Length - i - 1) : i;
									inRange = true;
									break;
								}
							break;
						case OutputRangeTypeEnum.PageRange:
							// Only ranges that start at page 1 reach this point, so the shift
							// leaves the index as it is; with pages 1 to 5 inverted, index 3
							// becomes 5 - 1 - 3 = 1.
							if (pageIndex >= Range.FromPage - 1 && pageIndex <= Range.ToPage - 1)
							{
								pageIndex = pageIndex - Range.FromPage + 1;
								if (Range.Inverted)
									pageIndex = Range.ToPage - Range.FromPage - pageIndex;
								inRange = true;
							}
							break;
					}

					// The continue also skips the recursion, so the children of a node outside the
					// range get no bookmarks.
					if (!inRange)
						continue;
				}

				// A bookmark with the same caption, page and level is not added twice, but the
				// node's children are still visited.
				bool skip = false;
				foreach (C1.C1Pdf.PdfBookmark oldBm in _c1PdfDoc.Bookmarks)
				{
					if (oldBm._text.Equals(node.Caption) && oldBm.PageIndex == pageIndex && oldBm._level == level)
					{
						skip = true;
						break;
					}
				}

				if (!skip)
				{
					_c1PdfDoc.AddBookmark(node.Caption, level, pageIndex, y);
				}

				if (node.HasChildren)
					AddOutlines(node.Children, level + 1);
			}
		}

		/// <summary>
		/// One open hyperlink: its target, whether the begin comment gave a non-zero area, and the
		/// rectangles gathered so far, which become link areas when the end comment arrives.
		/// </summary>
		private class PendingHyperlink
		{
			internal bool AreaSpecified;
			internal C1Hyperlink Hyperlink;
			internal List<RectangleF> Rects;

			internal PendingHyperlink()
			{
				this.Rects = new List<RectangleF>();
			}
		}

		/// <summary>
		/// Adds a rectangle to the innermost open link unless one of that link's rectangles already
		/// contains it, then cuts the overlap out of every other open link so the innermost link
		/// owns the shared area.
		/// </summary>
		private void AddHyperlinkRect(RectangleF rect)
		{
			if (_pendingLinks != null && _pendingLinks.Count > 0)
			{
				PendingHyperlink top = _pendingLinks.Peek();

				bool found = false;
				foreach (RectangleF arect in top.Rects)
				{
					if (arect.Contains(rect))
					{
						found = true;	// avoid duplicates
						break;
					}
				}

				// remove intersected rects within other hyperlinks
				if (!found)
				{
					// ToArray iterates over a snapshot of the stack, leaving the stack itself
					// unchanged.
					foreach (PendingHyperlink ph in _pendingLinks.ToArray())
					{
						if (!object.ReferenceEquals(ph, top))
						{
							foreach (RectangleF rc in ph.Rects)
							{
								RectangleF intersection = RectangleF.Intersect(rc, rect);
								if (!intersection.IsEmpty)
								{
									ph.Rects.Remove(rc);
									// Example: rc (0,0,100,20) cut by an intersection at
									// (40,5,20,10) leaves before (0,0,40,20), above (0,0,100,5),
									// after (60,0,40,20) and below (0,15,100,5); the pieces
									// overlap one another, but none covers the cut, and zero-sized
									// pieces are dropped.
									RectangleF before = new RectangleF(rc.Left, rc.Top, intersection.Left - rc.Left, rc.Height);
									if (!before.IsEmpty)
										ph.Rects.Add(before);

									RectangleF above = new RectangleF(rc.Left, rc.Top, rc.Width, intersection.Top - rc.Top);
									if (!above.IsEmpty)
										ph.Rects.Add(above);

									RectangleF after = new RectangleF(intersection.Right, rc.Top, rc.Right - intersection.Right, rc.Height);
									if (!after.IsEmpty)
										ph.Rects.Add(after);

									RectangleF below = new RectangleF(rc.Left, intersection.Bottom, rc.Width, rc.Bottom - intersection.Bottom);
									if (!below.IsEmpty)
										ph.Rects.Add(below);
									// Only the first intersecting rectangle of each link is split;
									// the break is also required because ph.Rects was just
									// changed, and continuing the foreach would throw.
									break;
								}
							} // for each area of the hyperlink
						}
					}

					top.Rects.Add(rect);
				}
			}
		}

		/// <summary>
		/// Bounds of drawing records matter only while a hyperlink is open; they then become link
		/// areas of the innermost link.
		/// </summary>
		private void CheckHyperlink(RectangleF rect)
		{
			if (_pendingLinks != null && _pendingLinks.Count > 0)
				AddHyperlinkRect(rect);
		}

		/// <summary>
		/// For a print document, its page count; otherwise the number of Metafile items when
		/// Document is enumerable, and 0 when it is not.
		/// </summary>
		private int PageCount
		{
			get
			{
				if (Utils.IsC1PrintDocument(Document))
					return Utils.AsC1PrintDocument(Document).Pages.Count;

				int pageCount = 0;
				IEnumerable im = Document as IEnumerable;
				if (im != null)
				{
					foreach (object obj in im)
						if (obj is Metafile)
							pageCount++;
				}

				return pageCount;
			}
		}

		/// <summary>
		/// Turns a link target into "#pageN", which names a target that ProcessPage adds to each
		/// PDF page; other targets fall through to the link's own URL.
		/// </summary>
		private string BuildLinkURL(C1Hyperlink hlink)
		{
			C1PrintDocument doc = Utils.AsC1PrintDocument(Document);

			int firstPage = 1;
			int lastPage = this.PageCount;
			// A _pageNo outside 1..PageCount is replaced by the current PDF page, made one-based.
			if (_pageNo < firstPage || _pageNo > lastPage)
				_pageNo = _c1PdfDoc.CurrentPage + 1;

			if (hlink.LinkTarget is C1LinkTargetPage)
			{
				C1LinkTargetPage subject = (C1LinkTargetPage)hlink.LinkTarget;
				switch (subject.PageJumpType)
				{
					case PageJumpTypeEnum.First:
						return "#page" + firstPage;
					case PageJumpTypeEnum.Last:
						return "#page" + lastPage;
					// Relative jumps are clamped: on page 3 of 5, Next by 4 gives min(7, 5) =
					// "#page5" and Previous by 4 gives max(-1, 1) = "#page1". Absolute page
					// numbers are used as given.
					case PageJumpTypeEnum.Next:
						return "#page" + Math.Min(_pageNo + subject.PageNo, lastPage);
					case PageJumpTypeEnum.Previous:
						return "#page" + Math.Max(_pageNo - subject.PageNo, firstPage);
					case PageJumpTypeEnum.Absolute:
						return "#page" + subject.PageNo;
					default:
						break;
				}
			}
			else if (hlink.LinkTarget is C1LinkTargetDocumentLocation)
			{
				C1LinkTargetDocumentLocation subject = (C1LinkTargetDocumentLocation)hlink.LinkTarget;
				if (subject != null && subject.Location != null)
				{
					int pageIndex = subject.Location.PageIndex;	// 0-based
					_pageNo = doc != null ? doc.Pages[pageIndex].PageNo : (pageIndex + 1);	// doc could be null in RTF case
					// _pageNo now holds the target's page number until the next ProcessPage call
					// sets it again.
					return "#page" + _pageNo;
				}
			}

			// Other targets, and a document location that wrote no location, use the link's own PDF
			// URL. An empty result makes the caller add no link.
			return hlink.PdfURL.Trim();
		}

		/// <summary>
		/// Decodes the field's extra tag string into input actions and attaches the result of each
		/// one that has a handler to the button state matching its user action. A string that is
		/// empty, fails to decode or holds no actions adds nothing.
		/// </summary>
		private void AddPushButtonActions(C1.C1Pdf.PdfPushButton button, string actions)
		{
			if (string.IsNullOrEmpty(actions))
				return;

			InputActionCollection ic;
			try
			{
				ic = InputActionCollection.DecodeFromString(actions);
			}
			catch
			{
				return;
			}
			if (ic == null || ic.Count == 0)
				return;

			foreach (InputAction action in ic)
			{
				if (action.ActionHandler != null)
				{
					ButtonStateChange change;
					switch(action.UserAction)
					{
						// Click and MouseUp both map to Released; user actions not listed here are
						// skipped.
						case UserActionEnum.Click:
							change = C1.C1Pdf.ButtonStateChange.Released;
							break;
						case UserActionEnum.Enter:
							change = C1.C1Pdf.ButtonStateChange.GotFocus;
							break;
						case UserActionEnum.Leave:
							change = C1.C1Pdf.ButtonStateChange.LostFocus;
							break;
						case UserActionEnum.MouseDown:
							change = C1.C1Pdf.ButtonStateChange.Pressed;
							break;
						case UserActionEnum.MouseUp:
							change = C1.C1Pdf.ButtonStateChange.Released;
							break;
						case UserActionEnum.MouseEnter:
							change = C1.C1Pdf.ButtonStateChange.MouseEnter;
							break;
						case UserActionEnum.MouseLeave:
							change = C1.C1Pdf.ButtonStateChange.MouseLeave;
							break;
						default:
							continue;
					}

					// The current page is passed one-based; any action produced is also recorded
					// so that InternalExport can clamp its page number later.
					C1.C1Pdf.PdfPushButton.Action pdfAction = action.ActionHandler.ToPdfAction(_c1PdfDoc._currentPage + 1, int.MaxValue);
					if (pdfAction != null)
					{
						if (_pendingPdfPushButtonActions == null)
							_pendingPdfPushButtonActions = new List<C1.C1Pdf.PdfPushButton.Action>();
						_pendingPdfPushButtonActions.Add(pdfAction);
						button.Actions[change].Add(pdfAction);
					}
				}
			}
		}

		/// <summary>
		/// Metafile record handler, invoked through the PDF document's callback while ProcessPage
		/// draws a page; it always returns true. Each case reads the record body from br field by
		/// field, so read order and sizes must match the record layout exactly.
		/// </summary>
		private bool PdfCallback(C1.C1Pdf.C1PdfDocument doc, C1.C1Pdf.PdfMetafileConverter meta, EmfPlusRecordType recordType, int flags, System.IO.BinaryReader br)
		{
			switch (recordType)
			{
				case EmfPlusRecordType.EmfGdiComment:
					br.ReadInt32();
					uint commentKind = br.ReadUInt32();

					// hyperlinks and metafile tags
					switch (commentKind)
					{
						// The four ints are read only to test for an all-zero area; the stream is
						// then rewound so the same bytes are read again as a device rectangle,
						// followed by the tag length in UTF-16 characters and the tag.
						case (uint)GdiCommentKind.MyHyperFieldBeg:
							{
								long pos = br.BaseStream.Position;
								float left = br.ReadInt32();
								float top = br.ReadInt32();
								float width = br.ReadInt32();
								float height = br.ReadInt32();
								br.BaseStream.Position = pos;
								RectangleF arect = meta.ReadDeviceRect(br);
								int count = br.ReadInt32();
								byte[] ba = br.ReadBytes(2 * count);
								string tag = Encoding.Unicode.GetString(ba);

								C1Hyperlink hlink = null;
								try
								{
									hlink = C1Hyperlink.FromMetafileTag(tag);
								}
								catch
								{
									hlink = null;
								}

								// A tag that fails to parse opens no link.
								if (hlink != null)
								{
									if (_pendingLinks == null)
										_pendingLinks = new Stack<PendingHyperlink>();

									PendingHyperlink pHlink = new PendingHyperlink();
									pHlink.Hyperlink = hlink;
									// When the area is all zeros, the link gets its areas only
									// from the drawing records that follow, through
									// CheckHyperlink.
									pHlink.AreaSpecified = !(left == 0 && top == 0 && width == 0 && height == 0);
									_pendingLinks.Push(pHlink);

									if (pHlink.AreaSpecified)
									{
										// Scaled by image resolution over metafile DPI; with a
										// resolution of 96 and DpiX of 192, coordinates are
										// halved.
										arect.X = arect.X * _metafileHorizontalResolution / _metafileInfo.DpiX;
										arect.Y = arect.Y * _metafileVerticalResolution / _metafileInfo.DpiY;
										arect.Width = arect.Width * _metafileHorizontalResolution / _metafileInfo.DpiX;
										arect.Height = arect.Height * _metafileVerticalResolution / _metafileInfo.DpiY;

										AddHyperlinkRect(arect);
									}
								}
							}
							break;
					
						// Closes the innermost link and adds one PDF link per gathered rectangle;
						// an empty URL or an empty rectangle list adds nothing, and an end comment
						// with no open link is ignored.
						case (uint)GdiCommentKind.MyHyperFieldEnd:
							if (_pendingLinks != null && _pendingLinks.Count > 0)
							{
								PendingHyperlink pHlink = _pendingLinks.Pop();
								string hlink = BuildLinkURL(pHlink.Hyperlink);
								if (hlink != null && hlink.Length > 0)
								{
									foreach (RectangleF linkRect in pHlink.Rects)
									{
										doc.AddLink(hlink, linkRect);
									}
								}
							}
							break;

						case (uint)GdiCommentKind.MyMetafileTagBeg:
							break;

						// Form fields are read only when FormFields is on; one horizontal factor
						// scales both axes of the field rectangle here.
						case (uint)GdiCommentKind.MyMetafileTagEnd:
							if (_formFields)
							{
								RectangleF rect = meta.ReadDeviceRect(br);
								RectangleF oldRect = rect;

								float scale = _metafileHorizontalResolution / _metafileInfo.DpiX;
								rect.X = rect.X * scale;
								rect.Y = rect.Y * scale;
								rect.Width = rect.Width * scale;
								rect.Height = rect.Height * scale;
								int type = br.ReadInt32();
								br.ReadInt32();		// unused
								br.ReadInt32();		// unused
								br.ReadInt32();		// backColor, unused
								Color foreColor = Color.FromArgb(br.ReadInt32());
								int count = br.ReadInt32();
								byte[] ba = br.ReadBytes(2 * count);
								// The string read here serves as the font family name of the field
								// and of any drawn caption.
								string formatting = Encoding.Unicode.GetString(ba);
								float emSize = br.ReadSingle();
								FontStyle fontStyle = (FontStyle)br.ReadInt32();
								br.ReadInt32();		// charSet, unused
								br.ReadInt32();		// unused
								// Used only by radio buttons, where it names the group.
								int groupId = br.ReadInt32();
								count = br.ReadInt32();
								string value = Encoding.Unicode.GetString(br.ReadBytes(2 * count));
								count = br.ReadInt32();
								string tooltip = Encoding.Unicode.GetString(br.ReadBytes(2 * count));
								count = br.ReadInt32();
								string altValue = Encoding.Unicode.GetString(br.ReadBytes(2 * count));
								count = br.ReadInt32();
								string id = Encoding.Unicode.GetString(br.ReadBytes(2 * count));
								count = br.ReadInt32();
								string tagEx = Encoding.Unicode.GetString(br.ReadBytes(2 * count));

								// Each field is placed at the scaled rectangle, while _rcSkipImage
								// receives the unscaled one; Image fields and unknown types add
								// nothing.
								switch ((PdfFieldType)type)
								{
									case PdfFieldType.Button:
										{
											// Button actions come from the extra tag string; the
											// name is set only for a non-empty id.
											C1.C1Pdf.PdfPushButton btn = new C1.C1Pdf.PdfPushButton();
											AddPushButtonActions(btn, tagEx);
											btn.BorderWidth = C1.C1Pdf.FieldBorderWidth.Thin;
											btn.BorderStyle = C1.C1Pdf.FieldBorderStyle.Solid;
											btn.BorderColor = SystemColors.ControlDarkDark;
											btn.Font = new Font(formatting, emSize, fontStyle);
											btn.ToolTip = tooltip;
											if (!id.Equals(String.Empty))
												btn.Name = id;
											btn.Value = value;
											doc.AddField(btn, rect);
											meta._rcSkipImage = oldRect;
										}
										break;
									case PdfFieldType.CheckBox:
										{
											C1.C1Pdf.PdfCheckBox chb = new C1.C1Pdf.PdfCheckBox();
											chb.BorderWidth = C1.C1Pdf.FieldBorderWidth.Thin;
											chb.BorderStyle = C1.C1Pdf.FieldBorderStyle.Solid;
											chb.BorderColor = SystemColors.ControlDarkDark;
											chb.ToolTip = tooltip;
											if (!id.Equals(String.Empty))
												chb.Name = id;
											// Only "true", in any letter case, checks the box;
											// every other value leaves it unchecked, by default
											// and now.
											if (value.ToLower().Equals("true"))
											{
												chb.DefaultValue = true;
												chb.Value = true;
											}
											else
											{
												chb.DefaultValue = false;
												chb.Value = false;
											}
											// want to protect check box size!!!
											float cbSize = emSize;
											// The box is a square of emSize points centred
											// vertically: in a rect 20 high with emSize 10, it
											// starts 5 below the top.
											float top = rect.Top + ((rect.Height - cbSize) / 2);
											doc.AddField(chb, new RectangleF(rect.Left, top, cbSize, cbSize));

											// draw a caption
											using (SolidBrush brush = new SolidBrush(foreColor))
											{
												// The caption is placed in the unscaled coordinates
												// of oldRect, so box size and font size are divided
												// by scale; with scale 0.5 and emSize 10, the
												// caption starts 21 units right of the left edge.
												float cbSizeUnits = cbSize / scale;
												float x = (float)oldRect.Left + cbSizeUnits + 1;
												float y = (float)oldRect.Top + (oldRect.Height - cbSizeUnits) / 2;
												doc.DrawString(altValue, new Font(formatting, emSize / scale, fontStyle), brush, new PointF(x, y));
											}
											meta._rcSkipImage = oldRect;
										}
										break;
									case PdfFieldType.RadioButton:
										{
											C1.C1Pdf.PdfRadioButton rad = new C1.C1Pdf.PdfRadioButton();
											rad.ToolTip = tooltip;
											// Buttons with the same non-negative groupId receive
											// the same name; a negative groupId leaves the button
											// unnamed, and id is not used.
											if (groupId >= 0)
												rad.Name = String.Format("RadioGroup{0}",
													groupId);
											if (value.ToLower().Equals("true"))
											{
												rad.DefaultValue = true;
												rad.Value = true;
											}
											else
											{
												rad.DefaultValue = false;
												rad.Value = false;
											}
											// want to protect check box size!!!
											float rbSize = emSize;
											// Sized, centred and captioned the same way as the
											// check box.
											float top = rect.Top + ((rect.Height - rbSize) / 2);
											doc.AddField(rad, new RectangleF(rect.Left, top, rbSize, rbSize));

											// draw a caption
											using (SolidBrush brush = new SolidBrush(foreColor))
											{
												float rbSizeUnits = rbSize / scale;
												float x = oldRect.Left + rbSizeUnits + 1;
												float y = oldRect.Top + (oldRect.Height - rbSizeUnits) / 2;
												doc.DrawString(altValue, new Font(formatting, emSize / scale, fontStyle), brush, new PointF(x, y));
											}
											meta._rcSkipImage = oldRect;
										}
										break;
									case PdfFieldType.TextBox:
										{
											C1.C1Pdf.PdfTextBox txt = new C1.C1Pdf.PdfTextBox();
											// Word thin: 8(7?), medium: 25, thick: 57
											txt.BorderWidth = C1.C1Pdf.FieldBorderWidth.Thick;
											txt.BorderStyle = C1.C1Pdf.FieldBorderStyle.Solid;
											txt.BorderColor = SystemColors.ControlDarkDark;
											txt.Font = new Font(formatting, emSize, fontStyle);
											txt.ToolTip = tooltip;
											if (!id.Equals(String.Empty))
												txt.Name = id;
											// The field value becomes both the default and the
											// current text.
											txt.DefaultText = value;
											txt.Text = value;
											doc.AddField(txt, rect);
											meta._rcSkipImage = oldRect;
										}
										break;
									case PdfFieldType.Image:
										break;
									case PdfFieldType.ComboBox:
										{
											C1.C1Pdf.PdfComboBox cmb = new C1.C1Pdf.PdfComboBox();
											// Word thin: 8(7?), medium: 25, thick: 57
											cmb.BorderWidth = C1.C1Pdf.FieldBorderWidth.Thick;
											cmb.BorderStyle = C1.C1Pdf.FieldBorderStyle.Solid;
											cmb.BorderColor = SystemColors.ControlDarkDark;
											cmb.Font = new Font(formatting, emSize, fontStyle);
											// fill items
											List<string> items = new List<string>();
											// Items are separated by '\x01' and empty entries are
											// dropped; the item equal to value is selected by its
											// one-based index, so altValue "\x01A\x01B" with value
											// "B" gives items A and B with selection 2, and with
											// duplicates the last match wins.
											foreach (string s in altValue.Split('\x01'))
											{
												if (!s.Equals(String.Empty))
												{
													int idx = items.Count + 1;
													if (s.Equals(value))
													{
														cmb.DefaultValue = idx;
														cmb.Value = idx;
													}
													items.Add(s);
												}
											}
											// With no items but a non-empty value, the value
											// becomes the only item and is selected.
											if (!value.Equals(String.Empty) && items.Count == 0)
											{
												items.Add(value);
												cmb.DefaultValue = 1;
												cmb.Value = 1;
											}
											cmb.Items.AddRange(items);
											cmb.ToolTip = tooltip;
											if (!id.Equals(String.Empty))
												cmb.Name = id;
											cmb.Text = value;
											doc.AddField(cmb, rect);
											meta._rcSkipImage = oldRect;
										}
										break;
									default:
										break;
								}
							}
							break;
					}
					break;

				// Only the destination location and the size read last are kept; that rectangle,
				// after the converter's transform, joins the innermost open link.
				case EmfPlusRecordType.EmfStretchDIBits:
				{
					RectangleF rect = meta.ReadDeviceRect(br);
					PointF location = meta.ReadPoint(br);
					meta.ReadPoint(br);
					meta.ReadSize(br);
					br.ReadInt32();
					br.ReadInt32();
					br.ReadInt32();
					br.ReadInt32();
					br.ReadInt32();
					br.ReadInt32();
					SizeF layoutSize = meta.ReadSize(br);

					rect = new RectangleF(location, layoutSize);
					rect = meta.ApplyTransform(rect);
					CheckHyperlink(rect);
				}
					break;

				// Location and size are read directly and turned into a transformed rectangle for
				// the innermost open link.
				case EmfPlusRecordType.EmfBitBlt:
				case EmfPlusRecordType.EmfStretchBlt:
				{
					RectangleF rect = meta.ReadDeviceRect(br);
					PointF location = meta.ReadPoint(br);
					SizeF size = meta.ReadSize(br);
					rect = new RectangleF(location, size);
					rect = meta.ApplyTransform(rect);
					CheckHyperlink(rect);
				}
					break;

				// Reads a LOGFONT from the record and, when GDI+ resolves it to another family,
				// registers the closest font of the print document with the converter. Records for
				// non-print documents and the "System" face are left to the converter.
				case EmfPlusRecordType.EmfExtCreateFontIndirect:
					br.ReadInt32();
					
					C1.Util.Win.Win32.LOGFONT logFont = new C1.Util.Win.Win32.LOGFONT();
					logFont.lfHeight = br.ReadInt32();
					logFont.lfWidth = br.ReadInt32();
					logFont.lfEscapement = br.ReadInt32();
					logFont.lfOrientation = br.ReadInt32();
					logFont.lfWeight = br.ReadInt32();
					logFont.lfItalic = br.ReadByte();
					logFont.lfUnderline = br.ReadByte();
					logFont.lfStrikeOut = br.ReadByte();
					logFont.lfCharSet = br.ReadByte();
					logFont.lfOutPrecision = br.ReadByte();
					logFont.lfClipPrecision = br.ReadByte();
					logFont.lfQuality = br.ReadByte();
					logFont.lfPitchAndFamily = br.ReadByte();

					// The face name is LF_FACESIZE UTF-16 characters; it is cut at the first null
					// when that null is not the first character, and otherwise only trailing nulls
					// and spaces are trimmed.
					byte[] fontNameArray = br.ReadBytes(C1.Util.Win.Win32.LF_FACESIZE * 2);
					logFont.lfFaceName = Encoding.Unicode.GetString(fontNameArray, 0, fontNameArray.Length);
					string fontFamilyName = logFont.lfFaceName.TrimEnd ('\0',' ');
					int nullPos = logFont.lfFaceName.IndexOf('\0');
					if (nullPos > 0)
						fontFamilyName = logFont.lfFaceName.Substring(0, nullPos);

					if (fontFamilyName == "System")
						break;

					if (_fonts == null && Utils.IsC1PrintDocument(Document))
						_fonts = Utils.AsC1PrintDocument(Document).GetUniqueFonts();
					if (_fonts == null)
						break;	// do not estimate font

					float fontSize;
					try
					{
						using (Font aFont = Font.FromLogFont(logFont, meta.HdcXform))
						{
							// A matching family name means GDI+ resolved the font as requested, so
							// no substitute is looked up; the break leaves the switch after the
							// font is disposed.
							if (aFont.Name == fontFamilyName)
								break;	// nothing to do

							fontSize = meta.ConvertSize(aFont.Size);
						}
					}
					catch
					{
						// If the LOGFONT cannot be converted, the size comes from the absolute
						// value of lfHeight.
						fontSize = meta.ConvertSize(Math.Abs(logFont.lfHeight));
					}

					// Weights of 500 or more count as bold, and any non-zero italic, underline or
					// strike-out byte turns that style on.
					bool isBold = logFont.lfWeight >= 500;
					bool isItalic = logFont.lfItalic != 0;
					bool isUnderline = logFont.lfUnderline != 0;
					bool isStrikeout = logFont.lfStrikeOut != 0;

					// find
					Font objFont = _fonts.FindFont(fontFamilyName, fontSize, isBold, isItalic, isUnderline, isStrikeout);
					meta.SetKnownFont(objFont);

					break;

				// For these records, only the leading device bounds are read, transformed and
				// added to the innermost open link.
				case EmfPlusRecordType.EmfEllipse:
				case EmfPlusRecordType.EmfRectangle:
				case EmfPlusRecordType.EmfRoundRect:
				case EmfPlusRecordType.EmfExtTextOutA:
				case EmfPlusRecordType.EmfExtTextOutW:
				{
					RectangleF rect = meta.ReadDeviceRect(br);
					rect = meta.ApplyTransform(rect);
					CheckHyperlink(rect);
				}
					break;
			}

			return true;
		}

		/// <summary>
		/// Every page after the first starts a new PDF page, sized in points to the page image. The
		/// named target "page" + pageNo is what "#pageN" links point to. All state the callback
		/// reads is set before DrawImage, because the callback runs during that call.
		/// </summary>
		protected override void ProcessPage(Metafile pageImage, C1MetafileInfo metafileInfo, int pageNo, bool firstPage)
		{
			if (!firstPage)
				_c1PdfDoc.NewPage();

			_metafileHorizontalResolution = pageImage.HorizontalResolution;
			_metafileVerticalResolution = pageImage.VerticalResolution;
			_metafileInfo = metafileInfo;

			// choose page size as in source
			_c1PdfDoc.PageSize = GraphicsUtils.GetImageSize(pageImage, UnitTypeEnum.Point, 0, 0);

			_c1PdfDoc.AddTarget("page" + pageNo, _c1PdfDoc.CurrentPage, new RectangleF(10, 10, 1, 1));
			_pageNo = pageNo;
			_c1PdfDoc._customCallback = new C1.C1Pdf.C1PdfDocument.MetafileCallback(PdfCallback);
			_c1PdfDoc.DrawImage(pageImage, _c1PdfDoc.PageRectangle);
		}

		/// <summary>
		/// Builds a new PDF for each export: settings, document info, security and viewer
		/// preferences go in first, then the pages are drawn, then bookmarks and action clamping
		/// run, since both need the final pages. The finally block clears per-export state even
		/// when saving fails.
		/// </summary>
		protected override void InternalExport()
		{
			_c1PdfDoc = new C1PdfDocument();

			try
			{
				_c1PdfDoc.Compression = _useCompression ? CompressionEnum.Default : CompressionEnum.None;
				// Embedding on gives embedded fonts; off gives TrueType fonts; image quality is
				// always High.
				_c1PdfDoc.FontType = _embedTrueTypeFonts ? FontTypeEnum.Embedded : FontTypeEnum.TrueType;
				_c1PdfDoc.ImageQuality = ImageQualityEnum.High;

				if (DocumentInfo != null)
				{
					_c1PdfDoc.DocumentInfo.Author = DocumentInfo.Author;
					_c1PdfDoc.DocumentInfo.Creator = DocumentInfo.Creator;
					_c1PdfDoc.DocumentInfo.Producer = DocumentInfo.Producer;
					_c1PdfDoc.DocumentInfo.Subject = DocumentInfo.Subject;
					_c1PdfDoc.DocumentInfo.Title = DocumentInfo.Title;
					_c1PdfDoc.DocumentInfo.Keywords = DocumentInfo.GetKeywordsAsText();
				}

				_security.CopyTo(_c1PdfDoc.Security);
				_viewerPreferences.CopyTo(_c1PdfDoc.ViewerPreferences);

				EnumeratePages();

				C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
				if (doc != null)
				{
					if (doc.Outlines.Count > 0)
					{
						AddOutlines(doc.Outlines, 1);
					}
				}

				if (_pendingPdfPushButtonActions != null)
				{
					foreach (C1.C1Pdf.PdfPushButton.Action a in _pendingPdfPushButtonActions)
					{
						// GotoPage targets beyond the last page are lowered to it: an action to
						// page 12 in a 9-page PDF now goes to page 9.
						if (a.ActionType == ButtonAction.GotoPage)
							a.PageNo = Math.Min(a.PageNo, _c1PdfDoc.Pages.Count);		// modify a.PageNo!!
					}
				}

				// A set OutputStream takes priority; otherwise the file name is recorded in
				// OutputFiles before the PDF is saved to it.
				if (OutputStream != null)
				{
					_c1PdfDoc.Save(OutputStream);
				}
				else
				{
					OutputFiles.Add(OutputFileName);
					_c1PdfDoc.Save(OutputFileName);
				}
			}
			finally
			{
				_c1PdfDoc = null;
				_metafileInfo = null;
				_pendingLinks = null;
				_pendingPdfPushButtonActions = null;
			}
		}

		/// <summary>
		/// Fills the PDF options form from the exporter; the cast throws for any form that is not a
		/// PdfOptionsForm. The form receives a clone of the viewer preferences rather than the
		/// exporter's instance.
		/// </summary>
		protected override void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesToOptionsForm(f);

			PdfOptionsForm optionsForm = (PdfOptionsForm) f;
			optionsForm.UseCompression = this.UseCompression;
			optionsForm.EmbedTrueTypeFonts = this.EmbedTrueTypeFonts;
			optionsForm.FormFields = this.FormFields;

			optionsForm.SecurityAllowCopyContent = this.Security.AllowCopyContent;
			optionsForm.SecurityAllowEditAnnotations = this.Security.AllowEditAnnotations;
			optionsForm.SecurityAllowPrint = this.Security.AllowPrint;
			optionsForm.SecurityAllowEditContent = this.Security.AllowEditContent;
			optionsForm.SecurityOwnerPassword = this.Security.OwnerPassword;
			optionsForm.SecurityUserPassword = this.Security.UserPassword;

			if (_viewerPreferences != null)
				optionsForm.ViewerPreferences = _viewerPreferences.Clone();
		}

		/// <summary>
		/// Reads settings back from the PDF options form. Null viewer preferences on the form leave
		/// the exporter's as they are; otherwise AssignFrom updates the existing instance, so the
		/// object returned by ViewerPreferences stays the same.
		/// </summary>
		protected override void CopyPropertiesFromOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesFromOptionsForm(f);

			PdfOptionsForm optionsForm = (PdfOptionsForm) f;
			this.UseCompression = optionsForm.UseCompression;
			this.EmbedTrueTypeFonts = optionsForm.EmbedTrueTypeFonts;
			this.FormFields = optionsForm.FormFields;

			this.Security.AllowCopyContent = optionsForm.SecurityAllowCopyContent;
			this.Security.AllowEditAnnotations = optionsForm.SecurityAllowEditAnnotations;
			this.Security.AllowPrint = optionsForm.SecurityAllowPrint;
			this.Security.AllowEditContent = optionsForm.SecurityAllowEditContent;
			this.Security.OwnerPassword = optionsForm.SecurityOwnerPassword;
			this.Security.UserPassword = optionsForm.SecurityUserPassword;

			if (optionsForm.ViewerPreferences != null)
			{
				if (_viewerPreferences != null)
					_viewerPreferences.AssignFrom(optionsForm.ViewerPreferences);
				else
					_viewerPreferences = optionsForm.ViewerPreferences.Clone();
			}
		}

		#endregion
	}
}
