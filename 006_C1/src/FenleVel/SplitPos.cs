using System.ComponentModel;

namespace C1.FenleVel
{
#if AVNAMESPACE
	[EditorBrowsable(EditorBrowsableState.Never)]
#else
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
#endif
	public struct SplitPos
	{
		public double Pos;
		public double SpaceForHardBreak;
		public bool HardBreak;

		public SplitPos(double pos, bool hardBreak, double spaceForHardBreak)
		{
			Pos = pos;
			HardBreak = hardBreak;
			SpaceForHardBreak = spaceForHardBreak;
		}
	}
}
