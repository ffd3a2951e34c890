/*
 * Writes each rendered page image of a report into a new zip archive as its own EMF entry, named
 * page1.emf, page2.emf and so on. StartReport only records the report, so it must run before
 * EndReport, which does all the work.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using C1.C1Zip;

namespace C1.TalleRen
{
	public class MetafileFilter : ExportFilter
	{
		private TalleRen _ownerReport;
		private string _fileName = string.Empty;
		private EmfType _emfType = EmfType.EmfOnly;

		public MetafileFilter(string fileName)
		{
			_fileName = fileName;
		}

		public EmfType MetafileType
		{
			get { return _emfType; }
			set { _emfType = value; }
		}

		public override void StartReport(TalleRen report)
		{
			_ownerReport = report;			
		}

		public override void EndReport()
		{
		    C1ZipFile z = new C1ZipFile();
		    z.Create(_fileName);
			// Metafiles are created against the layout's reference device context and sized in
			// pixels to each page image.
			IntPtr dc = _ownerReport.Layout._refDC.Hdc;
			for (int i = 0; i < _ownerReport.PageImages.Count; i++)
			{
				Image pageImg = (Image)_ownerReport.PageImages[i];
				string name = string.Format("page{0}.emf", i + 1);
				Rectangle imgRect = new Rectangle(0, 0, pageImg.Width, pageImg.Height);
				using (MemoryStream ms = new MemoryStream())
				{
					using (Metafile mf =  _ownerReport.Layout._refDC.CreateMetafile(ms, pageImg.Size, MetafileFrameUnit.Pixel, _emfType))
					{
						using (Graphics g = Graphics.FromImage(mf))
						{
							g.PageUnit = GraphicsUnit.Pixel;
							g.DrawImage(pageImg, imgRect);
						}
					}
					// write out to zip file
					ms.Flush();
					using (Stream st = z.OpenWriter(name, true))
					{
						byte[] data = ms.GetBuffer();
						st.Write(data, 0, (int)ms.Length);
					}
				}
			}
		}
	}
}
