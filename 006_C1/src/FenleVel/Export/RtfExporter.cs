using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using C1.C1Rtf;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Exports a document to Rich Text Format (.rtf) or, when
	/// <see cref="ComplexExporter.OpenXmlDocument"/> is set, to Microsoft Word Open XML (.docx).
	/// A <see cref="C1PrintDocument"/> exported unpaginated flows from its render objects (see
	/// RtfExporter.Flow.cs). Otherwise each page image is replayed into a <see cref="C1RtfDocument"/>:
	/// on a drawing canvas, whose shapes and text boxes Word can edit, or else as one picture per page.
	/// </summary>
	public partial class RtfExporter : ComplexExporter
	{
		#region ** fields
		private bool? _useDrawingCanvas = null;
		private C1RtfDocument _rtf;
		// C1RtfDocument.SetPageSettings takes hundredths of an inch and stores them times 0.7.
		private const float c_PageSettingsScale = 0.7f;
		#endregion

		#region ** object model

		/// <summary>
		/// Gets or sets whether drawings are written as shapes on a drawing canvas (RTF only; DOCX
		/// gets pictures): the pages, which paginated output always draws so, else the objects with no
		/// text form and, with <see cref="ComplexExporter.FixedPositioning"/>, the placed objects.
		/// </summary>
		public bool UseDrawingCanvas
		{
			get { return Paginated || (_useDrawingCanvas.HasValue ? _useDrawingCanvas.Value : false); }
			set { _useDrawingCanvas = value; }
		}

		public override ExportProvider ExportProvider
		{
			get { return OpenXmlDocument ? (ExportProvider)ExportProviders.DocxExportProvider : ExportProviders.RtfExportProvider; }
		}

		#endregion

		#region ** implementation

		internal override UnitTypeEnum UnitType
		{
			get { return UnitTypeEnum.Point; }
		}

		protected override void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesToOptionsForm(f);
			((RtfOptionsForm)f).UseDrawingCanvas = UseDrawingCanvas;
		}

		protected override void CopyPropertiesFromOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesFromOptionsForm(f);
			UseDrawingCanvas = ((RtfOptionsForm)f).UseDrawingCanvas;
		}

		protected override void InternalExport()
		{
			_rtf = new C1RtfDocument();
			try
			{
				if (DocumentInfo != null && !string.IsNullOrEmpty(DocumentInfo.Creator))
					_rtf.Creator = DocumentInfo.Creator;

				if (!Paginated && Utils.IsC1PrintDocument(Document))
					ExportFlow();
				else
				{
					PageIndex = 0;
					EnumeratePages();
				}

				if (OutputStream != null)
				{
					if (OpenXmlDocument)
					{
						// The Open XML writer packs its parts into a file; the file is then copied
						// to the stream.
						string tempFile = Path.GetTempFileName();
						try
						{
							_rtf.SaveToOpenXml(tempFile);
							using (FileStream fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read))
								Utils.CopyStream(fs, OutputStream);
						}
						finally
						{
							File.Delete(tempFile);
						}
					}
					else
					{
						_rtf.SaveToRtf(OutputStream);
					}
				}
				else
				{
					if (OpenXmlDocument)
						_rtf.SaveToOpenXml(OutputFileName);
					else
						using (FileStream fs = new FileStream(OutputFileName, FileMode.Create, FileAccess.Write))
							_rtf.SaveToRtf(fs);
					OutputFiles.Add(OutputFileName);
				}
			}
			finally
			{
				_rtf = null;
				DisposeFlowResources();
			}
		}

		protected override void ProcessPage(Metafile pageImage, C1MetafileInfo metafileInfo, int pageNo, bool firstPage)
		{
			// The page size, in hundredths of an inch, comes from the page image, which already
			// holds the page margins.
			MetafileHeader mh = pageImage.GetMetafileHeader();
			SizeF pageSize = new SizeF(mh.Bounds.Width * 100f / mh.DpiX, mh.Bounds.Height * 100f / mh.DpiY);
			if (firstPage)
			{
				// The first page is set on the document's own section (a section made by
				// SetPageSettings starts only at a page break), scaled as SetPageSettings scales.
				_rtf.PageSize = new SizeF(pageSize.Width * c_PageSettingsScale, pageSize.Height * c_PageSettingsScale);
				_rtf.LeftMargin = _rtf.TopMargin = _rtf.RightMargin = _rtf.BottomMargin = 0;
			}
			else
			{
				_rtf.PageBreak();
				_rtf.SetPageSettings(pageSize, new Margins(0, 0, 0, 0));
			}

			// Each page gets a bookmark, the target of links to that page.
			_rtf.AddBookmark(GetNewPageBookmark(pageNo, PageIndex));
			// The Open XML writer writes pictures but no drawing canvases.
			if (UseDrawingCanvas && !OpenXmlDocument)
				_rtf.DrawMetafile(pageImage);
			else
				_rtf.AddPicture(pageImage);
			PageIndex++;
		}

		#endregion
	}
}
