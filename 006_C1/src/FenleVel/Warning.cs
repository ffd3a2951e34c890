using System;
using System.Collections;

namespace C1.FenleVel
{
	/// <summary>
	/// A problem found while the document was generated: its kind, a description and the place in
	/// the document (an IDocumentLocation) it refers to, or null.
	/// </summary>
	public class Warning
	{
		private GenerateErrorEnum _code;
		private string _description;
		private object _location;

		/// <summary>
		/// Initializes a new instance of the Warning class.
		/// </summary>
		public Warning(GenerateErrorEnum code, string description, object location)
		{
			_code = code;
			_description = description;
			_location = location;
		}

		/// <summary>
		/// Gets the kind of the problem.
		/// </summary>
		public GenerateErrorEnum Code
		{
			get { return _code; }
		}

		/// <summary>
		/// Gets the description of the problem.
		/// </summary>
		public string Description
		{
			get { return _description; }
		}

		/// <summary>
		/// Gets the place in the document the warning refers to, or null.
		/// </summary>
		public object Location
		{
			get { return _location; }
		}

		public override string ToString()
		{
			return _description;
		}
	}

	/// <summary>
	/// The warnings of a document, in the order they were found.
	/// </summary>
	public class WarningCollection : CollectionBase
	{
		/// <summary>
		/// Adds a warning; returns its index.
		/// </summary>
		public int Add(Warning warning)
		{
			return List.Add(warning);
		}

		/// <summary>
		/// Gets the warning at index.
		/// </summary>
		public Warning this[int index]
		{
			get { return (Warning)InnerList[index]; }
		}
	}
}
