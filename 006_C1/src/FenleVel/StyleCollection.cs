using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace C1.FenleVel
{
	#region StyleCollection

	/// <summary>
	/// Class StyleCollection.
	/// </summary>
	public class StyleCollection : CollectionBase
	{
		// objects
		[Serialization.C1Reference]
		private object _owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="StyleCollection"/> class.
		/// </summary>
		internal StyleCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StyleCollection"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		internal StyleCollection(object owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Adds the specified style.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <returns></returns>
		internal int Add(Style style)
		{
			return InnerList.Add(style);
		}

		/// <summary>
		/// Adds this instance.
		/// </summary>
		/// <returns></returns>
		public Style Add()
		{
			// Only an owner that implements IStyleOwner can create styles, so a collection built
			// with the parameterless constructor, or with another owner type, throws here.
			IStyleOwner styleOwner = _owner as IStyleOwner;
			if (styleOwner == null) throw new Exception(Strings.StyleCollection.Errors.NoOwner);
			// The new style is returned but never added to this list by this method; whatever puts
			// it in the list lies elsewhere.
			return new Style(styleOwner);
		}

		/// <summary>
		/// Gets the <see cref="Style"/> with the specified index.
		/// </summary>
		/// <value></value>
		public Style this[int index]
		{
			get
			{
				return (Style)InnerList[index];
			}
		}
	}
	#endregion

	#region SystemInfo

	/// <summary>
	/// This class serializes information about the current state of the system
	/// (resolutions, versions, etc.) into the documents. We need this information
	/// during document deserialization since it affects the font metrics used
	/// for layout calculations.
	/// </summary>
	public class SystemInfo
	{
		// system info
		[XmlAttribute("ScreenCount")]
		private int _screenCount;
		[XmlAttribute("LogicalDpiX")]
		private float _logicalDpiX;
		[XmlAttribute("LogicalDpiY")]
		private float _logicalDpiY;
		[XmlAttribute("PhysicalDpiX")]
		private float _physicalDpiX;
		[XmlAttribute("PhysicalDpiY")]
		private float _physicalDpiY;
		[XmlAttribute("PrimaryScreenBounds")]
		private Rectangle _primaryScreenBounds;
		[XmlAttribute("MeasurementDevice")]
		private MeasurementDeviceEnum _measurementDevice;
		[XmlAttribute("MeasurementPrinterName")]
		private string _measurementPrinterName;
		[XmlAttribute("MeasurementDpi")]
		private float _measurementDpi;
		[XmlAttribute("DocumentFormatVersion")]
		private string _documentFormatVersion;
		[XmlAttribute("AssemblyVersion")]
		private string _assemblyVersion;
		[XmlAttribute("Culture")]
		private string _culture;
		[XmlAttribute("OSVersion")]
		private string _osVersion;

		/// <summary>
		/// Initializes a new instance of the <see cref="SystemInfo"/> class.
		/// </summary>
		public SystemInfo()
		{
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public void Initialize()
		{
			// Each value is captured at save time so that layout on load can be checked against
			// the system that measured the fonts; Initialize must run before the object is
			// serialized, or every field keeps its default.
			_screenCount = System.Windows.Forms.Screen.AllScreens.Length;
			_logicalDpiX = GraphicsUtils.ScreenDpiX;
			_logicalDpiY = GraphicsUtils.ScreenDpiY;
			_physicalDpiX = GraphicsUtils.RealDpiX;
			_physicalDpiY = GraphicsUtils.RealDpiY;
			_primaryScreenBounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			// The measurement printer name may be null, and the MeasurementPrinterName property
			// maps that to an empty string.
			_measurementPrinterName = C1PrintDocument.MeasurementPrinterName;
			_measurementDpi = C1PrintDocument.MeasurementDpi;
			_measurementDevice = C1PrintDocument.MeasurementDevice;
			_documentFormatVersion = C1PrintDocument.DocumentFormatVersion;
			_assemblyVersion = C1PrintDocument.FormatVersion.AssemblyVersion.ToString();
			_culture = System.Windows.Forms.Application.CurrentCulture.ToString();
			_osVersion = System.Environment.OSVersion.VersionString;
		}

		// properties

		/// <summary>
		/// Gets the screen count.
		/// </summary>
		/// <value>The screen count.</value>
		public int ScreenCount
		{
			get { return _screenCount; }
		}

		/// <summary>
		/// Gets the logical DPI X.
		/// </summary>
		/// <value>The logical DPI X.</value>
		public float LogicalDpiX
		{
			get { return _logicalDpiX; }
		}

		/// <summary>
		/// Gets the logical DPI Y.
		/// </summary>
		/// <value>The logical DPI Y.</value>
		public float LogicalDpiY
		{
			get { return _logicalDpiY; }
		}

		/// <summary>
		/// Gets the physical DPI X.
		/// </summary>
		/// <value>The physical DPI X.</value>
		public float PhysicalDpiX
		{
			get { return _physicalDpiX; }
		}

		/// <summary>
		/// Gets the physical DPI Y.
		/// </summary>
		/// <value>The physical DPI Y.</value>
		public float PhysicalDpiY
		{
			get { return _physicalDpiY; }
		}

		/// <summary>
		/// Gets the primary screen bounds.
		/// </summary>
		/// <value>The primary screen bounds.</value>
		public Rectangle PrimaryScreenBounds
		{
			get { return _primaryScreenBounds; }
		}

		/// <summary>
		/// Gets the measurement device.
		/// </summary>
		/// <value>The measurement device.</value>
		public MeasurementDeviceEnum MeasurementDevice
		{
			get { return _measurementDevice; }
		}

		/// <summary>
		/// Gets the name of the measurement printer.
		/// </summary>
		/// <value>The name of the measurement printer.</value>
		public string MeasurementPrinterName
		{
			// A null name, for example from a document that was saved without this attribute,
			// reads as an empty string, never as null.
			get { return _measurementPrinterName != null ? _measurementPrinterName : string.Empty; }
		}

		/// <summary>
		/// Gets the measurement DPI.
		/// </summary>
		/// <value>The measurement DPI.</value>
		public float MeasurementDpi
		{
			get { return _measurementDpi; }
		}

		/// <summary>
		/// Gets the measurement device description.
		/// </summary>
		/// <value>The measurement device description.</value>
		public string MeasurementDeviceDescription
		{
			get
			{
				// For a screen device the description is the fixed text "Screen"; for a printer it
				// is the printer name, which may be empty.
				return _measurementDevice == MeasurementDeviceEnum.Screen ? "Screen" : MeasurementPrinterName;
			}
		}

		/// <summary>
		/// Gets the document format version.
		/// </summary>
		/// <value>The document format version.</value>
		public string DocumentFormatVersion
		{
			get { return _documentFormatVersion; }
		}

		/// <summary>
		/// Gets the assembly version.
		/// </summary>
		/// <value>The assembly version.</value>
		public string AssemblyVersion
		{
			get { return _assemblyVersion; }
		}

		/// <summary>
		/// Gets the culture.
		/// </summary>
		/// <value>The culture.</value>
		public string Culture
		{
			get { return _culture; }
		}

		/// <summary>
		/// Gets the OS version.
		/// </summary>
		/// <value>The OS version.</value>
		public string OSVersion
		{
			get { return _osVersion; }
		}
	}
	#endregion

	#region Tag

	/// <summary>
	/// Class TagBase.
	/// </summary>
	[Serialization.C1ClassSerialization(true)]
	public abstract class TagBase : NamedCollectionItem
	{
		internal TagBase()
		{
		}

		/// <summary>
		/// Returns C1PrintDocument object for the tag.
		/// </summary>
		/// <value>The document.</value>
		public C1PrintDocument Document
		{
			get
			{
				// This is null both when the tag belongs to no collection and when that
				// collection's owner is not a C1PrintDocument.
				return (Owner == null ? null : Owner.Owner as C1PrintDocument);
			}
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public abstract object Value
		{
			get;
			set; 
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="value">The value.</param>
		/// <param name="dependencies">The dependencies.</param>
		/// <returns></returns>
		internal abstract bool GetValue(Scripting.IScriptContext context, out object value, 
			out Scripting.DependenciesEnum dependencies);
	}

	/// <summary>
	/// Class TagSys.
	/// </summary>
	public abstract class TagSys : TagBase
	{
		internal TagSys()
		{
			// The name is fixed at construction from GetName, which is abstract, so a subclass
			// must return a constant that does not depend on its own constructor having run.
			SetNameInt(GetName());
		}

		/// <summary>
		/// Sets the name.
		/// </summary>
		/// <param name="newName">The new name.</param>
		protected override void SetName(string newName)
		{
			// System tag names are constant, so any rename attempt throws; the constructor sets
			// the name through SetNameInt, which bypasses this override.
			throw new Exception(string.Format(Strings.TagSys.Errors.NameCantBeChanged, GetName()));
		}

		/// <summary>
		/// Returns name of tag. For TagSys name can't be changed.
		/// </summary>
		/// <returns></returns>
		protected abstract string GetName();

		/// <summary>
		/// Left empty because system tags carry no state beyond their fixed name.
		/// </summary>
		public override void AssignFrom(NamedCollectionItem source)
		{

		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public override object Value
		{
			get
			{
				C1PrintDocument doc = Document;
				// A tag that is not attached to a document has no script context, so it reads as
				// null rather than throwing.
				if (doc == null) return null;
				object value;
				Scripting.DependenciesEnum dependencies;
				// When GetValue fails, the dependency flags decide which exception is thrown, in
				// the order usage info, then data binding, then page; if none of these flags is
				// set, the result is null.
				if (GetValue(doc.ScriptEngine.CurrentScriptContext, out value, out dependencies))
				{
					return value;
				}
				if ((dependencies & Scripting.DependenciesEnum.DependsOnUsageInfo) != 0)
				{
					throw new Scripting.ScriptEngineBase.UsageInfoNotAvailableException();
				}
				if ((dependencies & Scripting.DependenciesEnum.DependsOnDataBinding) != 0)
				{
					throw new Scripting.ScriptEngineBase.DataBindingNotAvailableException();
				}
				if ((dependencies & Scripting.DependenciesEnum.DependsOnPage) != 0)
				{
					throw new Scripting.ScriptEngineBase.PageNotAvailableException();
				}
				return null;
			}
			set
			{
				// System tag values are computed and never stored, so any assignment throws.
				throw new Exception(string.Format(Strings.TagSys.Errors.ValueCantBeChanged, GetName()));
			}
		}
	}

	/// <summary>
	/// Class TagPage.
	/// </summary>
	public abstract class TagPage : TagSys
	{
		internal TagPage()
		{
		}

		/// <summary>
		/// Gets the page value.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected abstract object GetPageValue(C1Page page);

		internal override bool GetValue(Scripting.IScriptContext context, out object value, out Scripting.DependenciesEnum dependencies)
		{
			if (context.Page == null)
			{
				// With no current page, for example while the layout is still being calculated,
				// the "XXX" placeholder is returned and the call reports a page dependency, so the
				// caller can treat the value as unresolved.
				dependencies = Scripting.DependenciesEnum.DependsOnPage;
				value = "XXX";
				return false;
			}
			dependencies = Scripting.DependenciesEnum.None;
			value = GetPageValue(context.Page);
			return true;
		}
	}

	/// <summary>
	/// Class TagPageNo.
	/// </summary>
	public class TagPageNo : TagPage
	{
		internal TagPageNo()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "PageNo";
		}

		/// <summary>
		/// Gets the page value.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetPageValue(C1Page page)
		{
			return page.PageNo;
		}
	}

	/// <summary>
	/// Class TagPageCount.
	/// </summary>
	public class TagPageCount : TagPage
	{
		internal TagPageCount()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "PageCount";
		}

		/// <summary>
		/// Gets the page value.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetPageValue(C1Page page)
		{
			return page.PageCount;
		}
	}

	/// <summary>
	/// Class TagPageX.
	/// </summary>
	public class TagPageX : TagPage
	{
		internal TagPageX()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "PageX";
		}

		/// <summary>
		/// Gets the page value.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetPageValue(C1Page page)
		{
			// X and Y are zero-based page positions and are shown one-based: X = 0 displays as 1.
			return page.X + 1;
		}
	}

	/// <summary>
	/// Class TagPageXCount.
	/// </summary>
	public class TagPageXCount : TagPage
	{
		internal TagPageXCount()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "PageXCount";
		}

		/// <summary>
		/// Gets the page value.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetPageValue(C1Page page)
		{
			// MaxPageX is the largest zero-based index, so the count is that index plus one:
			// MaxPageX = 2 gives 3.
			return page.Owner.MaxPageX + 1;
		}
	}

	/// <summary>
	/// Class TagPageY.
	/// </summary>
	public class TagPageY : TagPage
	{
		internal TagPageY()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "PageY";
		}

		/// <summary>
		/// Gets the page value.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetPageValue(C1Page page)
		{
			return page.Y + 1;
		}
	}

	/// <summary>
	/// Class TagPageYCount.
	/// </summary>
	public class TagPageYCount : TagPage
	{
		internal TagPageYCount()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "PageYCount";
		}

		/// <summary>
		/// Gets the page value.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetPageValue(C1Page page)
		{
			return page.Owner.MaxPageY + 1;
		}
	}

	/// <summary>
	/// Class TagHyperlinkPageNo.
	/// </summary>
	public class TagHyperlinkPageNo : TagSys
	{
		internal TagHyperlinkPageNo()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "HyperlinkPageNo";
		}

		internal override bool GetValue(Scripting.IScriptContext context, out object value, out Scripting.DependenciesEnum dependencies)
		{
			var hyperlink = context.Hyperlink;
			// A missing hyperlink or link target reports no dependency, so the Value getter
			// returns null instead of throwing.
			if (hyperlink == null || hyperlink.LinkTarget == null)
			{
				value = null;
				dependencies = Scripting.DependenciesEnum.None;
				return false;
			}
			string caption = hyperlink.LinkTarget.GetPageNoCaption(context.Page, context.Document);
			// An empty caption means the target page is not yet known, so the same "XXX"
			// placeholder and page dependency as TagPage are reported.
			if (string.IsNullOrEmpty(caption))
			{
				value = "XXX";
				dependencies = Scripting.DependenciesEnum.DependsOnPage;
				return false;
			}
			value = caption;
			dependencies = Scripting.DependenciesEnum.None;
			return true;
		}
	}

	/// <summary>
	/// Class TagUsageInfo.
	/// </summary>
	public abstract class TagUsageInfo : TagSys
	{
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected abstract object GetUsageInfoValue(UsageInfo usageInfo);

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected abstract object GetSubstitutionValue(UsageInfo usageInfo);

		internal TagUsageInfo()
		{
		}

		internal override bool GetValue(Scripting.IScriptContext context, out object value, out Scripting.DependenciesEnum dependencies)
		{
			// While the document is generating, the stored usage info is not final, so a
			// substitute value is returned together with a usage-info dependency and a false
			// result.
			if (context.Document.IsGenerating)
			{
				dependencies = Scripting.DependenciesEnum.DependsOnUsageInfo;
				value = GetSubstitutionValue(context.Document.UsageInfo);
				return false;
			}
			dependencies = Scripting.DependenciesEnum.None;
			value = GetUsageInfoValue(context.Document.UsageInfo);
			return true;
		}
	}

	/// <summary>
	/// Class TagGeneratedDateTime.
	/// </summary>
	public class TagGeneratedDateTime : TagUsageInfo
	{
		internal TagGeneratedDateTime()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "GeneratedDateTime";
		}

		/// <summary>
		/// Gets the substitution value.
		/// </summary>
		/// <param name="usageInfo">The usage info.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetSubstitutionValue(UsageInfo usageInfo)
		{
			// The substitute is the current time as a string, while the final value comes from the
			// usage info.
			return DateTime.Now.ToString();
		}

		/// <summary>
		/// Gets the usage info value.
		/// </summary>
		/// <param name="usageInfo">The usage info.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetUsageInfoValue(UsageInfo usageInfo)
		{
			return usageInfo.GeneratedDateTime;
		}
	}

	/// <summary>
	/// Class TagPrintedDateTime.
	/// </summary>
	public class TagPrintedDateTime : TagUsageInfo
	{
		internal TagPrintedDateTime()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "PrintedDateTime";
		}

		/// <summary>
		/// Gets the substitution value.
		/// </summary>
		/// <param name="usageInfo">The usage info.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetSubstitutionValue(UsageInfo usageInfo)
		{
			return DateTime.Now.ToString();
		}

		/// <summary>
		/// Gets the usage info value.
		/// </summary>
		/// <param name="usageInfo">The usage info.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetUsageInfoValue(UsageInfo usageInfo)
		{
			return usageInfo.PrintedDateTime;
		}
	}

	/// <summary>
	/// Class TagLastFileName.
	/// </summary>
	public class TagLastFileName : TagUsageInfo
	{
		internal TagLastFileName()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "LastFileName";
		}

		/// <summary>
		/// Gets the substitution value.
		/// </summary>
		/// <param name="usageInfo">The usage info.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetSubstitutionValue(UsageInfo usageInfo)
		{
			return usageInfo.LastFileName;
		}

		/// <summary>
		/// Gets the usage info value.
		/// </summary>
		/// <param name="usageInfo">The usage info.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetUsageInfoValue(UsageInfo usageInfo)
		{
			return usageInfo.LastFileName;
		}
	}

	/// <summary>
	/// Class TagLastPrinterName.
	/// </summary>
	public class TagLastPrinterName : TagUsageInfo
	{
		internal TagLastPrinterName()
		{
		}

		/// <summary>
		/// Returns name of tag.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return "LastPrinterName";
		}

		/// <summary>
		/// Gets the substitution value.
		/// </summary>
		/// <param name="usageInfo">The usage info.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetSubstitutionValue(UsageInfo usageInfo)
		{
			return usageInfo.LastPrinterName;
		}

		/// <summary>
		/// Gets the usage info value.
		/// </summary>
		/// <param name="usageInfo">The usage info.</param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override object GetUsageInfoValue(UsageInfo usageInfo)
		{
			return usageInfo.LastPrinterName;
		}
	}
	#endregion
}
