using System;

namespace C1.FenleVel
{
	/// <summary>
	/// Flags naming the <see cref="DocumentInfo"/> fields that an export format can store
	/// (see ExportProvider.SupportedDocumentInfoFields); the document info dialog enables only
	/// these.
	/// </summary>
	[Flags]
	public enum DocumentInfoFields
	{
		None = 0,
		Title = 0x0001,
		Author = 0x0002,
		Subject = 0x0004,
		Keywords = 0x0008,
		Creator = 0x0010,
		Producer = 0x0020,
		Comment = 0x0040,
		Company = 0x0080,
		Manager = 0x0100,
		Operator = 0x0200,
		CreationTime = 0x0400,
		RevisionTime = 0x0800,
		All = Title | Author | Subject | Keywords | Creator | Producer | Comment | Company | Manager | Operator | CreationTime | RevisionTime,
	}
}
