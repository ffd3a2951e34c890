using System;

namespace C1.C1Pdf
{
	/// <summary>
	/// Field flags (the /Ff entry) of AcroForm fields, as the PDF reference numbers them.
	/// </summary>
	[Flags]
	internal enum PdfAcrofieldFlags
	{
		None = 0,
		ReadOnly = 1 << 0,
		Required = 1 << 1,
		Multiline = 1 << 12,
		Password = 1 << 13,
		NoToggleToOff = 1 << 14,
		Radio = 1 << 15,
		PushButton = 1 << 16,
		Combo = 1 << 17,
		Edit = 1 << 18,
		Sort = 1 << 19,
		FileSelect = 1 << 20,
		Multiselect = 1 << 21,
		DoNotSpellCheck = 1 << 22,
		DoNotScroll = 1 << 23,
	}

	/// <summary>
	/// Kinds of AcroForm fields.
	/// </summary>
	internal enum PdfFieldType
	{
		Text,
		CheckBox,
		RadioButton,
		Combo,
		List,
		PushButton,
	}

	/// <summary>
	/// Links of a bookmark in the outline tree.
	/// </summary>
	internal enum BookmarkInfoEnum
	{
		Parent,
		FirstChild,
		LastChild,
		Next,
		Previous,
		ChildCount,
	}

	/// <summary>
	/// What a push button does.
	/// </summary>
	internal enum ButtonAction
	{
		CallMenu,
		OpenUrl,
		OpenFile,
		GotoPage,
		ClearFields,
		ShowField,
		HideField,
	}

	/// <summary>
	/// Button events that start actions. Released comes first and Pressed last: the action
	/// enumerator walks the values in this order.
	/// </summary>
	internal enum ButtonStateChange
	{
		Released,
		GotFocus,
		LostFocus,
		MouseEnter,
		MouseLeave,
		Pressed,
	}

	/// <summary>
	/// Placement of the caption and the image of a push button (the /TP entry).
	/// </summary>
	internal enum ButtonLayout
	{
		TextOnly = 0,
		ImageOnly = 1,
		TextBelowImage = 2,
		TextAboveImage = 3,
		TextRightOfImage = 4,
		TextLeftOfImage = 5,
		TextOverImage = 6,
	}

	/// <summary>
	/// Quality of the images stored in the document.
	/// </summary>
	internal enum ImageQualityEnum
	{
		Low,
		Medium,
		Default,
		High,
	}

	/// <summary>
	/// Page layout used when the document is opened.
	/// </summary>
	internal enum PageLayoutEnum
	{
		ViewerDefault,
		SinglePage,
		OneColumn,
		TwoColumnLeft,
		TwoColumnRight,
	}

	/// <summary>
	/// Panes shown when the document is opened.
	/// </summary>
	internal enum PageModeEnum
	{
		Automatic,
		UseNone,
		UseOutlines,
		UseThumbs,
		FullScreen,
	}

	/// <summary>
	/// Mark shown in a checked check box or radio button.
	/// </summary>
	internal enum CheckmarkType
	{
		Default,
		Check,
		Circle,
		Cross,
		Diamond,
		Square,
		Star,
	}

	/// <summary>
	/// Border width of a field, in points.
	/// </summary>
	internal enum FieldBorderWidth
	{
		None = 0,
		Thin = 1,
		Medium = 2,
		Thick = 3,
	}

	/// <summary>
	/// Border style of a field (the /S entry of the border style dictionary).
	/// </summary>
	internal enum FieldBorderStyle
	{
		Solid,
		Dashed,
		Beveled,
		Inset,
		Underline,
	}

	/// <summary>
	/// Whether a field is shown and printed.
	/// </summary>
	internal enum FieldVisibility
	{
		Visible,
		Hidden,
		VisibleNotPrintable,
		HiddenPrintable,
	}

	/// <summary>
	/// Compression of the content streams; the values are zlib levels.
	/// </summary>
	internal enum CompressionEnum
	{
		Default = -1,
		None = 0,
		BestSpeed = 1,
		BestCompression = 9,
	}

	/// <summary>
	/// How fonts are written: by standard font name, as TrueType references, or embedded.
	/// </summary>
	internal enum FontTypeEnum
	{
		Standard,
		TrueType,
		Embedded,
	}
}
