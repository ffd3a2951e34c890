/*
 * Enums for the Excel export: back style, content kind, border sides, border styles and field
 * alignment.
 */
using System;

namespace C1.FenleVel.Export.Xls
{
	internal enum XlsBackStyleEnum
	{
		Transparent,
		Opaque,
	}

	public enum XlsBookContentEnum
	{
		Auto,
		Text,
		Table,
	}

	[Flags]
	internal enum XlsBorderFlags : byte
	{
		Left = 1,
		Top = 2,
		Right = 4,
		Bottom = 8,
		/// <summary>
		/// Box is 15, all four side bits, so a single side is tested with a bitwise AND.
		/// </summary>
		Box = Left | Top | Right | Bottom,
	}

	internal enum XlsBorderStyleEnum
	{
		Transparent,
		Solid,
		Dash,
		Dot,
		DashDot,
		DashDotDot,
	}

	internal enum XlsFieldAlignEnum
	{
		/// <summary>
		/// General is -1, so the positioned alignments run from LeftTop at 0 to JustMiddle at 11.
		/// </summary>
		General = -1,
		LeftTop,
		CenterTop,
		RightTop,
		LeftBottom,
		CenterBottom,
		RightBottom,
		LeftMiddle,
		CenterMiddle,
		RightMiddle,
		JustTop,
		JustBottom,
		JustMiddle,
	}
}
