/*
 * A render area section that accepts only RenderField children and runs two scripts. The format
 * script runs before each data-bound copy is made. The print script runs once that copy's fragment
 * has been resolved. When a print script is set and data binding is defined, the data handler's
 * position at copy time is saved in a dictionary on the original section, keyed by the copy.
 * FragmentResolvingFinished restores that position before it runs the print script, so the script
 * sees the record the copy was made from. The copy must therefore be created before its fragment
 * finishes resolving. Under TalleRen scripting, copies are forced for original sections.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using C1.FenleVel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using System.Xml;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <exclude/>
	[C1ClassSerialization(true)]
	public class RenderSection : RenderArea
	{
		[XmlAttribute("OnFormatScript")]
		private string _onFormatScript;
		[XmlAttribute("OnPrintScript")]
		private string _onPrintScript;

		internal const int c_flgCanGrow = 0x10;
		internal const int c_flgCanShrink = 0x20;

		[XmlAttribute("Type")]
		[DefaultValue(SectionTypeEnum.Undefined)]
		private SectionTypeEnum _type = SectionTypeEnum.Undefined;

		internal const SectionTypeEnum c_DefType = SectionTypeEnum.Undefined;

		/// <summary>
		/// Maps each copy to the data position it was made at. Dictionary.Add throws if the same
		/// copy is added twice. InternalClearTemporaryInfo sets the dictionary back to null.
		/// </summary>
		private Dictionary<RenderObject, DataHandlerPosition> _states;

		/// <exclude/>
		public RenderSection()
			: this(null)
		{
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderSection(C1PrintDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// Walks up through the parents. At each level it steps back over earlier siblings whose
		/// Visibility is Collapse, and any earlier sibling that is not collapsed makes the result
		/// false. For example, at index 2 with sibling 0 collapsed and sibling 1 visible, the
		/// result is false. With both siblings collapsed, the walk moves on to the parent. Reaching
		/// the root gives true.
		/// </summary>
		private bool IsFirstInTree()
		{
			RenderObject r = this;
			while (r.Parent != null)
			{
				int i = r.IndexInOwner - 1;
				while (i >= 0 && r.OwnerInt[i].Visibility == VisibilityEnum.Collapse)
					i--;
				if (i >= 0)
					return false;
				r = r.Parent;
			}
			return true;
		}

		/// <exclude/>
		protected override SplitBehaviorEnum GetDefaultSplitHorzBehavior()
		{
			// A section is never split horizontally unless a caller sets another behavior.
			return SplitBehaviorEnum.Never;
		}


		/// <exclude/>
		protected internal override void OnChildAdd(RenderObject child)
		{
			base.OnChildAdd(child);
			// The base add has already run when an invalid child causes this throw.
			if (!(child is RenderField))
				throw new Exception(string.Format(Strings.RenderSection.Errors.InvalidChild, child.GetType().Name));
		}

		/// <exclude/>
		protected override int GetDefaultFlags()
		{
			// CanGrow is on by default and CanShrink is off.
			return base.GetDefaultFlags() | c_flgCanGrow;
		}

		/// <exclude/>
		protected override RenderObject CreateDataBindingCopy(OutlineNode parentOutline)
		{
			// Runs before the copy is built, so whatever the script changes on the section is
			// carried into the copy.
			if (_onFormatScript != null && _onFormatScript.Length > 0)
				Document.ScriptEngine.Execute(_onFormatScript, this);

			RenderObject frg = base.CreateDataBindingCopy(parentOutline);
			if (Document.ScriptingOptions.Language == Scripting.ScriptLanguageEnum.TalleRen)
			{
				if (this.Type == SectionTypeEnum.GroupFooter1 || this.Type == SectionTypeEnum.GroupFooter2 ||
				    this.Type == SectionTypeEnum.GroupFooter3 || this.Type == SectionTypeEnum.GroupFooter4 ||
				    this.Type == SectionTypeEnum.GroupHeader1 || this.Type == SectionTypeEnum.GroupHeader2 ||
				    this.Type == SectionTypeEnum.GroupHeader3 || this.Type == SectionTypeEnum.GroupHeader4 ||
				    this.Type == SectionTypeEnum.TopLevelControl)
				{
					// No copies yet means this is the first copy being made from the section.
					if (this.Copies == null || this.Copies.Count <= 0)
					{
						if (IsFirstInTree())
						{
							// For the first group header, group footer or top-level section in the
							// tree, the copy gets no layout change before it.
							frg.LayoutChangeBefore = null;
						}
					}
				}
			}

			// The position is taken now because the data handler moves on before the copy's
			// fragment is resolved.
			if (_onPrintScript != null && _onPrintScript.Length > 0 && DataBindingDefined)
			{
				DataHandlerPosition state = DataBinding.DataHandler.GetPosition();
				// The dictionary is created lazily, so sections without a print script never
				// allocate it.
				if (_states == null)
					_states = new Dictionary<RenderObject,DataHandlerPosition>();
				_states.Add(frg, state);
			}

			return frg;
		}

		/// <exclude/>
		protected override void InternalClearTemporaryInfo()
		{
			_states = null;
			base.InternalClearTemporaryInfo();
		}

		/// <summary>
		/// Scripts run against this section see the document's current page.
		/// </summary>
		internal override C1Page IScriptContext_Page()
		{
			return Document.CurrentPage;
		}

		internal override RenderFragment InternalBuildFragment()
		{
			RenderSectionFragment res = new RenderSectionFragment(this);
			BuildMainFragmentProcessChildren(res);
			return res;
		}

		internal void FragmentResolvingFinished(RenderFragment rf)
		{
			// Runs on a copy. The scripts and saved positions live on the original, Original, so
			// for the original itself, or for a copy without a print script, this method returns
			// without doing anything.
			RenderSection osec = Original as RenderSection;
			if (osec == null || osec._onPrintScript == null || osec._onPrintScript.Length <= 0)
				return;

			DataHandlerPosition pos;
			// If no position was saved for this copy, the script runs at whatever position the
			// data handler currently holds.
			if (osec._states != null && osec.DataBindingDefined && osec._states.TryGetValue(this, out pos))
				osec.DataBinding.DataHandler.SetPosition(pos);

			// The script's context is the resolved fragment, not the section.
			Document.ScriptEngine.Execute(osec._onPrintScript, rf);
		}

		internal override bool ForceCopyCreation
		{
			// The copy is forced only for originals, because a copy's Original is not null, and
			// only when the language is TalleRen.
			get
			{
				// TalleRen scripting needs a copy of each original section, even when it has no
				// data binding.
				return Document.ScriptingOptions.Language == Scripting.ScriptLanguageEnum.TalleRen && Original == null;
			}
		}

		/// <exclude/>
		public override void AssignFrom(RenderObject source, bool assignDataBinding,
			bool assignChildren, bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			// The base members are copied first here. RenderSection's own fields are copied after
			// the base call.
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderSection src = source as RenderSection;
			if (src != null)
			{
				// The section type is copied on every call, even when data binding is not
				// assigned.
				_type = src._type;
				if (assignDataBinding)
				{
					this._onFormatScript = src._onFormatScript;
					this._onPrintScript = src._onPrintScript;
				}
			}
		}

		/// <exclude/>
		public bool CanGrow
		{
			get { return GetFlag(c_flgCanGrow); }
			set { SetFlag(c_flgCanGrow, value); }
		}

		/// <exclude/>
		public bool CanShrink
		{
			get { return GetFlag(c_flgCanShrink); }
			set { SetFlag(c_flgCanShrink, value); }
		}

		/// <exclude/>
		public string OnFormatScript
		{
			get { return _onFormatScript == null ? string.Empty : _onFormatScript; }
			set { _onFormatScript = value; }
		}

		/// <exclude/>
		public string OnPrintScript
		{
			get { return _onPrintScript == null ? string.Empty : _onPrintScript; }
			set { _onPrintScript = value; }
		}

		internal SectionTypeEnum Type
		{
			get { return _type; }
			set { _type = value; }
		}
	}
}
