using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace C1.TalleRen.Design
{
	/// <summary>
	/// Edits a script expression (a property of type string) in the report's expression editor
	/// (<see cref="TalleRen.EditExpression"/>).
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ExpressionEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext ctx)
		{
			return Util.GetReport(ctx) != null ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext ctx, IServiceProvider provider, object value)
		{
			TalleRen report = Util.GetReport(ctx);
			if (report == null)
				return value;
			return Edit(report, value as string);
		}

		internal virtual string Edit(TalleRen report, string text)
		{
			return report.EditExpression(report, text);
		}
	}

	/// <summary>
	/// Edits a script statement (event scripts) in the report's statement editor
	/// (<see cref="TalleRen.EditStatement"/>).
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class StatementEditor : ExpressionEditor
	{
		internal override string Edit(TalleRen report, string text)
		{
			return report.EditStatement(report, text);
		}
	}
}
