using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

using C1.FenleVel.Export;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Implements <see cref="C1PrintDocument"/> exporter to a series of Emf files (one per page). 
	/// If an exported document contains multiple pages, page number will be appended to the file name for 
	/// each page after the first one (e.g. fileName.ext, fileName.1.ext, fileName.2.ext etc).
	/// </summary>
	public class EmfExporter : PagesExporter
	{
		bool _emfPlusToEmfOnly;
        /// <summary>
        /// Default constructor.
        /// </summary>
        public EmfExporter()
		{
		}

		public override ExportProvider ExportProvider
		{
			get { return ExportProviders.EmfExportProvider; }
		}

		/// <param name="metafileInfo">Information about the metafile.</param>
		protected override void ProcessPage(Metafile pageImage, C1MetafileInfo metafileInfo, int pageNo, bool firstPage)
		{
			// Stream output writes the page count once, then each page as a length-prefixed block,
			// so a reader can split pages back out.
			if (OutputStream != null)
			{
				//write out total page count upon first page
				if(firstPage)
				{
					// Written from the range, so it matches the number of pages only if every page
					// in the range is processed.
					ExportUtil.WriteInt(OutputStream, this.Range.PageCount);
				}
				
				//prepare each page in memory
				Byte[] pageData = GraphicsUtils.WriteMetafileToMemory(pageImage);

				//write out the page data stream length, so reader can reconstitute it.
				ExportUtil.WriteInt(OutputStream, pageData.Length);
							
				//write out the stream, length prefixed
				OutputStream.Write((byte[])pageData, 0, pageData.Length);

				return;
			}
			// Without a stream each page goes to its own file, recorded in OutputFiles.
			string pageFileName = GetPageFileName(pageNo);
			OutputFiles.Add(pageFileName);
			
			GraphicsUtils.WriteMetafileToFile(pageImage, pageFileName);
		}

		protected override bool ConvertEmfPlusToEmfOnly()
		{
			return _emfPlusToEmfOnly;
		}

		protected override void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesToOptionsForm(f);
			// The options form must be an EmfOptionsForm; any other form throws
			// InvalidCastException.
			EmfOptionsForm ef = (EmfOptionsForm)(object)f;
			ef.EmfPlusToEmfOnly = _emfPlusToEmfOnly;
		}

		protected override void CopyPropertiesFromOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesFromOptionsForm(f);
			EmfOptionsForm ef = (EmfOptionsForm)(object)f;

			_emfPlusToEmfOnly = ef.EmfPlusToEmfOnly;
		}

		/// <summary>
		/// Gets or sets a value indicating whether EMF+ page images are converted to EMF-only format.
		/// </summary>
		public bool EmfPlusToEmfOnly
		{
            get { return _emfPlusToEmfOnly; }
            set { _emfPlusToEmfOnly = value; }
		}
	}
}
