/*
 * Enums for imported report settings: column layout, keep-together mode, page-break flags and sort
 * order.
 */
using System;
using System.Reflection;

namespace C1.FenleVel.Import
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal enum ColumnLayoutEnum
	{
		Down,
		Accross,
		Labels,
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal enum KeepTogetherEnum
	{
		KeepNothing,
		KeepWholeGroup,
		KeepFirstDetail,
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[Flags]
	internal enum PageBreakFlags
	{
		/// <summary>
		/// ForcePage is 256 and Post is 512, above the Break bit, so a value can carry Break
		/// together with either; for example, Break with ForcePage is 257.
		/// </summary>
		Break = 1,
		ForcePage = 256,
		Post = 512,
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal enum SortEnum
	{
		NoSort,
		Ascending,
		Descending,
	}
}
