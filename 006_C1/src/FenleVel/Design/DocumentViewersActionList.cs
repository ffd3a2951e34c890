/*
 * Builds the smart-tag entries that let a designer link this document to viewer controls in the
 * same container. GetSortedActionItems scans the container's components and keeps each one from
 * the viewer assembly whose "Document" property has a supported type. It records these in _viewers
 * in list order and adds one check-box item per kept component, named Viewer0, Viewer1 and so on.
 * The ViewerN properties then read and write that component's Document through the stored
 * descriptor. _viewers is filled only by GetSortedActionItems, so a ViewerN property reports false
 * until that method has listed at least N+1 viewers.
 */
using System;
using System.Security;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;

namespace C1.FenleVel.Design
{
	/// <summary>
	/// Provides data model the design-time action pane (part of the smart tag).
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class DocumentViewersActionList : System.ComponentModel.Design.DesignerActionList
	{
		/// <summary>
		/// Constructs a new DocumentViewersActionList object.
		/// </summary>
		/// <param name="document">The document.</param>
		public DocumentViewersActionList(C1PrintDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// Constructs a new DocumentViewersActionList object.
		/// </summary>
		/// <param name="document">The document.</param>
		public DocumentViewersActionList(C1.TalleRen.TalleRen document)
			: base(document)
		{
		}

		/// <summary>
		/// Only properties typed exactly as C1PrintDocument, TalleRen or object can hold this
		/// component; a property typed as some other class is skipped even if the component could
		/// be assigned to it.
		/// </summary>
		private bool SupportedPropertyType(Type propertyType)
		{
			if (propertyType != typeof(C1PrintDocument)
				&& propertyType != typeof(C1.TalleRen.TalleRen)
				&& propertyType != typeof(object))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true when the component qualifies as a viewer. Both out values start as null;
		/// when the method returns true, viewer holds the component and pd holds the descriptor to
		/// use.
		/// </summary>
		private bool FindDocumentProperty(object o, IDesignerHost host, out object viewer, out PropertyDescriptor pd)
		{
			viewer = null;
			pd = null;

			Type type = o.GetType();

			// Compares the assembly's short name against the constant, so components from any
			// other assembly are skipped.
			if (type.Assembly.GetName().Name != viewerAssemblyName)
			{
				return false;
			}

			// The collection indexer yields null when the type has no property named "Document".
			pd = TypeDescriptor.GetProperties(type)["Document"];
			if (pd == null)
			{
				return false;
			}

			if (!SupportedPropertyType(pd.PropertyType))
			{
				return false;
			}

			viewer = o;
		
			// If the component's designer exposes its own supported "Document" descriptor, that
			// descriptor is used; otherwise the type's descriptor is kept.
			IDesigner designer = host.GetDesigner(o as IComponent);
			if (designer != null)
			{
				// Try to find pd using the designer.
				PropertyDescriptor pd2 = TypeDescriptor.GetProperties(designer)["Document"];
				if (pd2 != null && SupportedPropertyType(pd2.PropertyType))
				{
					pd = pd2;
				}
			}

			return true;
		}

		#region IDocument Members

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			try
			{
				// Cleared on every call so that each index matches the ViewerN property of the
				// same number.
				_viewers.Clear();

				DesignerActionItemCollection actions = new DesignerActionItemCollection();
				IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;

				// If the component has no site, the exception this throws is caught below and an
				// empty collection is returned.
				ComponentCollection components = this.Component.Site.Container.Components;

				int idx = 0;
				foreach (IComponent c in components)
				{
					object viewer;
					PropertyDescriptor pd;

					if (!FindDocumentProperty(c, host, out viewer, out pd))
					{
						continue;
					}

					// Example: with 12 qualifying components, the first 10 become Viewer0 to
					// Viewer9. The 11th adds the "more viewers" text item and the loop stops.
					if (idx >= MaxViewers)
					{
						actions.Add(new DesignerActionTextItem(Strings.C1PrintDocument.Design.MoreViewersExist, c_category));
						break;
					}

					// The designer binds the item to a public property by this name, so the name
					// must match one of Viewer0 to Viewer9.
					string propertyName = String.Format("Viewer{0}", idx++);

					_viewers.Add(new Viewer(viewer, pd));

					actions.Add(new DesignerActionPropertyItem(propertyName, c.Site.Name, c_category, c.GetType().FullName));
				}

				// The header is added only when at least one item was added.
				if (actions.Count > 0)
				{
					actions.Insert(0, new DesignerActionHeaderItem(Strings.C1PrintDocument.Design.ViewersForDocumentCaption, c_category));
				}

				return actions;
			}
			catch
			{
				return new DesignerActionItemCollection();
			}
		}

		#endregion

		private const string viewerAssemblyName = "C1.Win.TalleRen.2";

		private const int MaxViewers = 10;
		private const string c_category = "Viewers";

		private struct Viewer
		{
			public object ViewerControl;
			public PropertyDescriptor Pd;

			public Viewer(object viewer, PropertyDescriptor pd)
			{
				ViewerControl = viewer;
				Pd = pd;
			}
		}

		private List<Viewer> _viewers = new List<Viewer>();

		/// <summary>
		/// Returns true only when the viewer's Document currently refers to this component. An
		/// index beyond the recorded viewers gives false.
		/// </summary>
		private bool _getViewer(int idx)
		{
			if (idx >= _viewers.Count)
			{
				return false;
			}

			return _viewers[idx].Pd.GetValue(_viewers[idx].ViewerControl) == Component;
		}

		/// <summary>
		/// A true value assigns this component. A false value sets the property to null, whatever
		/// it held before.
		/// </summary>
		private void _setViewer(int idx, bool value)
		{
			if (idx >= _viewers.Count)
			{
				return;
			}

			_viewers[idx].Pd.SetValue(_viewers[idx].ViewerControl, value ? Component : null);
		}

		/// <summary>
		/// Each of the ten ViewerN properties forwards a fixed index to the helpers; MaxViewers
		/// limits the listing to these ten.
		/// </summary>
		public bool Viewer0
		{
			get
			{
				return _getViewer(0);
			}
			set
			{
				_setViewer(0, value);
			}
		}

		public bool Viewer1
		{
			get
			{
				return _getViewer(1);
			}
			set
			{
				_setViewer(1, value);
			}
		}

		public bool Viewer2
		{
			get
			{
				return _getViewer(2);
			}
			set
			{
				_setViewer(2, value);
			}
		}

		public bool Viewer3
		{
			get
			{
				return _getViewer(3);
			}
			set
			{
				_setViewer(3, value);
			}
		}

		public bool Viewer4
		{
			get
			{
				return _getViewer(4);
			}
			set
			{
				_setViewer(4, value);
			}
		}

		public bool Viewer5
		{
			get
			{
				return _getViewer(5);
			}
			set
			{
				_setViewer(5, value);
			}
		}

		public bool Viewer6
		{
			get
			{
				return _getViewer(6);
			}
			set
			{
				_setViewer(6, value);
			}
		}

		public bool Viewer7
		{
			get
			{
				return _getViewer(7);
			}
			set
			{
				_setViewer(7, value);
			}
		}

		public bool Viewer8
		{
			get
			{
				return _getViewer(8);
			}
			set
			{
				_setViewer(8, value);
			}
		}

		/// <summary>
		/// Index 9 is the last slot, equal to MaxViewers minus one.
		/// </summary>
		public bool Viewer9
		{
			get
			{
				return _getViewer(9);
			}
			set
			{
				_setViewer(9, value);
			}
		}
	} // class DocumentViewersActionList
} // namespace C1.FenleVel.Design
