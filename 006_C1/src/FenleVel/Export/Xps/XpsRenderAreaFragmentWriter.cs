using System.Drawing;
using C1.FenleVel.Scripting;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsRenderAreaFragmentWriter : XpsRenderFragmentWriter
	{
		public XpsRenderAreaFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		/// <summary>
		/// An area has no content of its own; only its children are written.
		/// </summary>
		public override void WriteContent(Rectangle draw, Rectangle clip)
		{
			WriteChildren(draw, clip);
		}
	}
	/// <summary>
	/// Skips the background if the script language is TalleRen and the back color is white.
	/// Otherwise, behavior is the same as for XpsRenderAreaFragmentWriter.
	/// </summary>
	internal class XpsRenderSectionFragmentWriter : XpsRenderAreaFragmentWriter
	{
		public XpsRenderSectionFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		public override void WriteBackground(RectangleD draw, RoundRectangleD clip)
		{
			if (_rf.Document.ScriptingOptions.Language == ScriptLanguageEnum.TalleRen
				&& _rf.RenderObject.Style.GetBackColor(_rf) == Utils.WhiteColor)
			{
				return;
			}
			base.WriteBackground(draw, clip);
		}
	}
}
