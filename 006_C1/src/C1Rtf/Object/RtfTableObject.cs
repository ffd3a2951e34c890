/*
 * Adds a content alignment to the border, pattern and fill state of RtfBorderObject; Reset
 * restores it to TopLeft.
 */
using System;
using System.Drawing;

namespace C1.C1Rtf.Object
{
	internal abstract class RtfTableObject : RtfBorderObject
	{
		private ContentAlignment _align;

		internal RtfTableObject(RtfObject owner) : base(owner)
		{
		}

		internal RtfTableObject()
		{
		}

		#region ** newly added property 

		public ContentAlignment Alignment
		{
			get { return this._align; }
			set { this._align = value; }
		}

		#endregion

		internal override void Reset()
		{
			base.Reset();
			this._align = ContentAlignment.TopLeft;
		}
	}
}
