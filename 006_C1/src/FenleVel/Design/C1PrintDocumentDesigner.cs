/*
 * Supplies the design-time smart-tag lists for a print document component. The first read of
 * ActionLists builds a collection of three lists (document viewers, localization, about) and
 * caches it, so later reads return the same object.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace C1.FenleVel.Design
{
	public class C1PrintDocumentDesigner : ComponentDesigner
	{
		#region Fields

		DesignerActionListCollection _actionLists;
		#endregion

		#region Overridden implementation

		public override DesignerActionListCollection ActionLists
		{
			get
			{
				if (_actionLists == null)
				{
					_actionLists = new DesignerActionListCollection();
					// The `as` cast gives null when the designed component is not a
					// C1PrintDocument, and the viewers list is still added.
					_actionLists.Add(new DocumentViewersActionList(Component as C1PrintDocument));
					_actionLists.Add(new LocalizeActionList(Component, this));
					_actionLists.Add(new C1.Util.Design.C1AboutActionList(Component, Component));
				}
				return _actionLists;
			}
		}

		public override void Initialize(System.ComponentModel.IComponent component)
		{
			base.Initialize(component);
		}
		#endregion
	}
}
