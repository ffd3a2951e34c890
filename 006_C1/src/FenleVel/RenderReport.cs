/*
 * A render area that runs optional scripts around data-binding resolution. The starting script
 * runs through the document's script engine before the base resolution, and the finished script
 * runs after it; both use this report as context. The report also holds a grow/shrink mode, a flag
 * bit that exposes script objects, and a script wrapper object that is cached and dropped again
 * when temporary info is cleared. AssignFrom always copies the mode but copies the scripts only
 * when data binding is assigned.
 */
using System.Drawing.Design;
using System.ComponentModel;
using C1.FenleVel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using System.Xml;
using C1.FenleVel.DataBinding;
using GrowShrinkModeEnum = C1.TalleRen.GrowShrinkModeEnum;

namespace C1.FenleVel
{
	/// <exclude/>
	public class RenderReport : RenderArea
	{
		/// <summary>
		/// A null script field means that no script is set. The public properties turn null into an
		/// empty string, so callers never receive null.
		/// </summary>
		[XmlAttribute("DataProcessingStartingScript")]
		private string _dataProcessingStartingScript;
		[XmlAttribute("DataProcessingFinishedScript")]
		private string _dataProcessingFinishedScript;

		/// <summary>
		/// This default matches the DefaultValue attribute on the _growShrinkMode field below.
		/// </summary>
		internal const GrowShrinkModeEnum c_DefGrowShrinkMode = GrowShrinkModeEnum.TalleRen;
		[XmlAttribute("GrowShrinkMode")]
		[DefaultValue(GrowShrinkModeEnum.TalleRen)]
		private GrowShrinkModeEnum _growShrinkMode;

		/// <summary>
		/// A bit in the flag word that the inherited GetFlag and SetFlag manage. RenderSection uses
		/// the same bit value for CanGrow, so a bit's meaning depends on the class.
		/// </summary>
		internal const int c_flgExposeScriptObjects = 0x10;

		/// <summary>
		/// Cached per resolution. InternalClearTemporaryInfo resets it to null.
		/// </summary>
		private C1.FenleVel.Scripting.TalleRenScript.Wrappers.TalleRen _wrapper;

		/// <exclude/>
		public RenderReport()
			: this(null)
		{
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderReport(C1PrintDocument document)
			: base(document)
		{
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalClearTemporaryInfo()
		{
			base.InternalClearTemporaryInfo();
			_wrapper = null;
		}

		internal override RenderObject ResolveDataBinding(RenderObject copiesParent, OutlineNode parentOutline)
		{
			// An empty or null script is skipped. The copy that the base resolution returns is
			// passed back unchanged, even after the finished script runs.
			if (_dataProcessingStartingScript != null && _dataProcessingStartingScript.Length > 0)
				Document.ScriptEngine.Execute(_dataProcessingStartingScript, this);

			RenderObject frg = base.ResolveDataBinding(copiesParent, parentOutline);

			if (_dataProcessingFinishedScript != null && _dataProcessingFinishedScript.Length > 0)
				Document.ScriptEngine.Execute(_dataProcessingFinishedScript, this);

			return frg;
		}

		internal C1.FenleVel.Scripting.TalleRenScript.Wrappers.TalleRen Wrapper
		{
			get { return _wrapper; }
			set { _wrapper = value; }
		}


		/// <exclude/>
		public override void AssignFrom(RenderObject source, bool assignDataBinding,
			bool assignChildren, bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			// A source that is not a RenderReport leaves the report's own fields untouched, and
			// only the base members are copied. The report's fields are copied before the base
			// call.
			RenderReport src = source as RenderReport;
			if (src != null)
			{
				_growShrinkMode = src._growShrinkMode;
				if (assignDataBinding)
				{
					_dataProcessingFinishedScript = src._dataProcessingFinishedScript;
					_dataProcessingStartingScript = src._dataProcessingStartingScript;
				}
			}

			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
		}

		/// <exclude/>
		public bool ExposeScriptObjects
		{
			get { return GetFlag(c_flgExposeScriptObjects); }
			set { SetFlag(c_flgExposeScriptObjects, value); }
		}

		/// <exclude/>
		public string DataProcessingStartingScript
		{
			// Maps a null script to an empty string so that callers can test Length without a null
			// check.
			get { return _dataProcessingStartingScript == null ? string.Empty : _dataProcessingStartingScript; }
			set { _dataProcessingStartingScript = value; }
		}

		/// <exclude/>
		public string DataProcessingFinishedScript
		{
			get { return _dataProcessingFinishedScript == null ? string.Empty : _dataProcessingFinishedScript; }
			set { _dataProcessingFinishedScript = value; }
		}

		/// <exclude/>
		public GrowShrinkModeEnum GrowShrinkMode
		{
			get { return _growShrinkMode; }
			set { _growShrinkMode = value; }
		}
	}
}
