using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace C1.TalleRen.Design
{
	/// <summary>
	/// Designer of the <see cref="TalleRen"/> component: its "Edit Report..." verb (also the
	/// default action) opens the report in the external report designer, and its smart tag
	/// shows the About box.
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ReportDesigner : ComponentDesigner
	{
		DesignerVerbCollection _verbs;
		DesignerActionListCollection _actionLists;

		public override DesignerVerbCollection Verbs
		{
			get
			{
				if (_verbs == null)
				{
					_verbs = new DesignerVerbCollection();
					_verbs.Add(new DesignerVerb("Edit Report...", new EventHandler(OnEditReport)));
				}
				return _verbs;
			}
		}

		public override DesignerActionListCollection ActionLists
		{
			get
			{
				if (_actionLists == null)
				{
					_actionLists = new DesignerActionListCollection();
					_actionLists.Add(new C1.Util.Design.C1AboutActionList(Component, Component));
				}
				return _actionLists;
			}
		}

		public override void DoDefaultAction()
		{
			OnEditReport(this, EventArgs.Empty);
		}

		void OnEditReport(object sender, EventArgs e)
		{
			TalleRen report = Component as TalleRen;
			if (report == null)
				return;

			// the designer host records the change only when the editor returns OK
			IComponentChangeService ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			if (ccs != null)
				ccs.OnComponentChanging(report, null);
			if (ReportEditor.ShowReportEditor(report) == DialogResult.OK && ccs != null)
				ccs.OnComponentChanged(report, null, null, null);
		}
	}
}
