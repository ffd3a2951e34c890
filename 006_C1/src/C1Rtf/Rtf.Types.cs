/*
 * Shared types for the RTF code: a read-write document-info contract, enums for alignment, border
 * styles, RTF element kinds, languages and merged cells, and the delegate for a page-added event.
 * Nothing here runs; the types only fix the names and integer values that other code compares and
 * switches on.
 */
using System;

namespace C1.C1Rtf
{
	/// <summary>
	/// Keywords is a string array, so several keywords are held as separate items rather than as
	/// one delimited string.
	/// </summary>
	internal interface IC1RtfInfo
	{
		string Title { get; set; }
		string Author { get; set; }
		string Operator { get; set; }
		DateTime CreationTime { get; set; }
		DateTime RevisionTime { get; set; }
		string Subject { get; set; }
		string[] Keywords { get; set; }
		string Company { get; set; }
		string Manager { get; set; }
		string Comment { get; set; }
	}

	/// <summary>
	/// Undefined is -1, below the 0 to 3 range of the real alignments, so a test for a set
	/// alignment can check for a non-negative value.
	/// </summary>
	internal enum RtfAlignmentEnum
	{
		Left = 0,
		Right = 1,
		Center = 2,
		Justify = 3,
		Undefined = -1,
	}

	internal enum RtfBorderStyleEnum
	{
		Undefined,
		Single,
		DoubleThick,
		Shadowed,
		Dotted,
		Dashed,
		DashSmall,
		Hairline,
		Double,
		DotDash,
		DotDotDash,
		Triple,
		ThickThin,
		ThinThick,
		ThinThickThin,
		ThickThinMedium,
		ThinThickMedium,
		ThinThickThinMedium,
		ThickThinLarge,
		ThinThickLarge,
		ThinThickThinLarge,
		Wavy,
		DoubleWavy,
		DashDotStroked,
		Emboss,
		Engrave,
	}

	/// <summary>
	/// Byte-sized.
	/// </summary>
	internal enum RtfElementType : byte
	{
		/// <summary>
		/// Unknown is 0, so an element whose type was never assigned reads as Unknown.
		/// </summary>
		Unknown,
		NewLine,
		Semicolon,
		OrdinaryGroup,
		SpecificGroup,
		NameAttribute,
		NumberAttribute,
		TextAttribute,
	}

	/// <summary>
	/// Values are not in numeric order (Albanian 1052 comes before Arabic 1025), and NoLanguage is
	/// 1024, not 0, so a default-initialized field of this type matches no member.
	/// </summary>
	internal enum RtfLanguageEnum
	{
		NoLanguage = 1024,
		Albanian = 1052,
		Arabic = 1025,
		Bahasa = 1057,
		BelgianDutch = 2067,
		BelgianFrench = 2060,
		BrazilianPortuguese = 1046,
		Bulgarian = 1026,
		Catalan = 1027,
		CroatoSerbianLatin = 1050,
		Czech = 1029,
		Danish = 1030,
		Dutch = 1043,
		EnglishAustralia = 3081,
		EnglishUK = 2057,
		EnglishUS = 1033,
		Finnish = 1035,
		French = 1036,
		FrenchCanadian = 3084,
		German = 1031,
		Greek = 1032,
		Hebrew = 1037,
		Hungarian = 1038,
		Icelandic = 1039,
		Italian = 1040,
		Japanese = 1041,
		Korean = 1042,
		NorwegianBokmal = 1044,
		NorwegianNynorsk = 2068,
		Polish = 1045,
		Portuguese = 2070,
		RhaetoRomanic = 1047,
		Romanian = 1048,
		Russian = 1049,
		SerboCroatianCyrillic = 2074,
		SimplifiedChinese = 2052,
		Slovak = 1051,
		SpanishCastilian = 1034,
		SpanishMexican = 2058,
		Swedish = 1053,
		SwissFrench = 4108,
		SwissGerman = 2055,
		SwissItalian = 2064,
		Thai = 1054,
		TraditionalChinese = 1028,
		Turkish = 1055,
		Urdu = 1056,
	}

	internal enum RtfMergeCellEnum
	{
		None,
		HorizontalFirst,
		VerticalFirst,
		BothFirst,
		HorizontalPrevious,
		VerticalPrevious,
		BothPrevious,
	}

	internal delegate void RtfPageAddedHandler(object sender, RtfPageAddedArgs e);
}
