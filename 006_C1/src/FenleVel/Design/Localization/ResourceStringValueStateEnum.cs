/*
 * Flags for a resource string's state; New and Changed can combine as 3.
 */
using System;

namespace C1.FenleVel.Design.Localization
{
	[Flags]
	internal enum ResourceStringValueStateEnum
	{
		None = 0,
		New = 1,
		Changed = 2,
	}
}
