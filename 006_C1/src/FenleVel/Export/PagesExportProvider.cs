/*
 * Shared base for exporters that work page by page. It accepts a C1PrintDocument, any
 * PrintDocument or a metafile list as the object to export, and it accepts only the all, page list
 * and page range output ranges.
 */
using System;
using System.Drawing.Printing;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Base class for export providers that export document pages.
	/// </summary>
	public abstract class PagesExportProvider : ExportProvider
	{
		#region Overrides
		/// <exclude/>
		public override bool CanExportObject(object obj)
		{
			// Metafile lists pass this object check, but CanExportType below does not accept any
			// type for them.
			return Utils.IsC1PrintDocument(obj) || obj is PrintDocument || Utils.ObjectIsMetafileList(obj, false);
		}
		/// <exclude/>
		public override bool CanExportType(Type documentType)
		{
			return Utils.IsC1PrintDocumentType(documentType) || typeof(PrintDocument).IsAssignableFrom(documentType);
		}
		/// <exclude/>
		public override bool CanExportRange(OutputRangeTypeEnum documentRange)
		{
			return documentRange == OutputRangeTypeEnum.All ||
				documentRange == OutputRangeTypeEnum.PageList ||
				documentRange == OutputRangeTypeEnum.PageRange;
		}
		/// <exclude/>
		protected internal override bool ShouldEnsureGeneratedDocument
		{
			get { return true; }
		}
		#endregion
	}
}
