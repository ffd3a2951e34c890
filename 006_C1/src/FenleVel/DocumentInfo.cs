namespace C1.FenleVel
{
	/// <summary>
	/// Contains information about a document.
	/// </summary>
	public class DocumentInfo : System.ICloneable
	{
		/// <summary>
		/// Default for Creator. ShouldSerializeCreator compares against this exact string, so
		/// changing it changes which saved documents persist the creator.
		/// </summary>
		private const string c_DefaultCreator = "VelteNor Document Engine";

		private string _title = string.Empty;
		private string _author = string.Empty;
		private string _operator = string.Empty;
		private string _manager = string.Empty;
		private string _company = string.Empty;
		private string _subject = string.Empty;
		private string _comment = string.Empty;
		/// <summary>
		/// MinValue marks "not set". ShouldSerializeCreationTime and ShouldSerializeRevisionTime
		/// skip a time equal to it.
		/// </summary>
		private System.DateTime _creationTime = System.DateTime.MinValue;
		private System.DateTime _revisionTime = System.DateTime.MinValue;
		private string _creator = DocumentInfo.c_DefaultCreator;
		private string _producer = string.Empty;
		/// <summary>
		/// Starts as an empty array rather than null, so GetKeywordsAsText and
		/// ShouldSerializeKeywords see "no keywords" without a null case.
		/// </summary>
		private string[] _keywords = new string[0];

		/// <summary>
		/// Exposed only through a getter. AssignFrom never copies it and ShouldSerialize never
		/// checks it, so a clone starts with an empty dictionary.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> _userData = new System.Collections.Generic.Dictionary<string, string>();

		/// <summary>
		/// Initializes a new instance of the DocumentInfo class.
		/// </summary>
		public DocumentInfo()
		{
		}
		/// <summary>
		/// True when at least one property differs from its default, so the whole info block can be
		/// skipped when nothing is set. UserData is not part of this check.
		/// </summary>
		protected internal bool ShouldSerialize()
		{
			return ShouldSerializeTitle() ||
			ShouldSerializeAuthor() ||
			ShouldSerializeOperator() ||
			ShouldSerializeSubject() ||
			ShouldSerializeCreator() ||
			ShouldSerializeProducer() ||
			ShouldSerializeCompany() ||
			ShouldSerializeCreationTime() ||
			ShouldSerializeRevisionTime() ||
			ShouldSerializeManager() ||
			ShouldSerializeComment() ||
			ShouldSerializeKeywords();
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTitle()
		{
			return _title != null && _title.Length > 0;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeAuthor()
		{
			return _author != null && _author.Length > 0;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeOperator()
		{
			return _operator != null && _operator.Length > 0;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeSubject()
		{
			return _subject != null && _subject.Length > 0;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeCreator()
		{
			// Creator is persisted only when it differs from c_DefaultCreator. An empty string
			// counts as non-default and is saved.
			return _creator != null && _creator != DocumentInfo.c_DefaultCreator;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeProducer()
		{
			return _producer != null && _producer.Length > 0;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeCompany()
		{
			return _company != null && _company.Length > 0;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeCreationTime()
		{
			return _creationTime != System.DateTime.MinValue;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeRevisionTime()
		{
			return _revisionTime != System.DateTime.MinValue;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeManager()
		{
			return _manager != null && _manager.Length > 0;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeComment()
		{
			return _comment != null && _comment.Length > 0;
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeKeywords()
		{
			// An empty keyword array is treated the same as null.
			return _keywords != null && _keywords.Length > 0;
		}

		/// <summary>
		/// Strings and times are copied by value. Keywords is cloned so the two objects never share
		/// one array. UserData is not copied. A null source throws.
		/// </summary>
		public void AssignFrom(DocumentInfo source)
		{
			_title = source.Title;
			_author = source.Author;
			_operator = source.Operator;
			_creationTime = source.CreationTime;
			_revisionTime = source.RevisionTime;
			_subject = source.Subject;
			_creator = source.Creator;
			_producer = source.Producer;
			_company = source.Company;
			_manager = source.Manager;
			_comment = source.Comment;
			// A null source Keywords leaves this object's current keywords untouched instead of
			// setting them to null.
			if (source.Keywords != null)
			{
				_keywords = (string[])source.Keywords.Clone();
			}
		}
		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns>A copy of this object.</returns>
		public DocumentInfo Clone()
		{
			// The copy is made through AssignFrom, so it carries the same limits: UserData starts
			// empty.
			DocumentInfo result = new DocumentInfo();
			result.AssignFrom(this);
			return result;
		}
		/// <summary>
		/// Returns list of keywords in string format.
		/// </summary>
		/// <returns>List of keywords separated by spaces.</returns>
		public string GetKeywordsAsText()
		{
			// Each keyword is followed by one space and the last trailing space is cut off. For
			// example, {"a","b"} gives "a b".
			if (_keywords != null)
			{
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				foreach (string word in _keywords)
				{
					stringBuilder.Append(word + " ");
				}
				// Guards the trim for an empty array, where nothing was appended.
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Remove(stringBuilder.Length - 1, 1);
				}
				return stringBuilder.ToString();
			}
			return string.Empty;
		}
		/// <summary>
		/// Sets the list of keywords.
		/// </summary>
		/// <param name="value">List of keywords separated by spaces.</param>
		public void SetKeywordsAsText(string value)
		{
			// Null or empty input resets the keywords to an empty array, never to null.
			if (value == null || value.Length <= 0)
			{
				_keywords = new string[0];
			}
			else
			{
				// Splits on single spaces only, so runs of spaces produce empty entries. For
				// example, "a  b" gives {"a","","b"}. Trim does not remove those entries.
				_keywords = value.Split(' ');
				for (int i = 0; i < _keywords.Length; ++i)
				{
					_keywords[i] = _keywords[i].Trim();
				}
			}
		}

		/// <summary>
		/// Gets or sets the title of a document.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.Title", "Gets or sets the title of a document.")]
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}
		/// <summary>
		/// Gets or sets the author of a document.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.Author", "Gets or sets the author of a document.")]
		public string Author
		{
			get { return _author; }
			set { _author = value; }
		}
		/// <summary>
		/// Gets or sets the person who last made changes to a document.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.Operator", "Gets or sets the person who last made changes to a document.")]
		public string Operator
		{
			get { return _operator; }
			set { _operator = value; }
		}
		/// <summary>
		/// Gets or sets the date and time when a document was created.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.CreationTime", "Gets or sets the date and time when a document was created.")]
		public System.DateTime CreationTime
		{
			get { return _creationTime; }
			set { _creationTime = value; }
		}
		/// <summary>
		/// Gets or sets the date and time when a document was last modified.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.RevisionTime", "Gets or sets the date and time when a document was last modified.")]
		public System.DateTime RevisionTime
		{
			get { return _revisionTime; }
			set { _revisionTime = value; }
		}
		/// <summary>
		/// Gets or sets the subject of a document.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.Subject", "Gets or sets the subject of a document.")]
		public string Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}
		/// <summary>
		/// Gets or sets the application that created a document.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.Producer", "Gets or sets the application that created a document.")]
		public string Producer
		{
			get { return _producer; }
			set { _producer = value; }
		}
		/// <summary>
		/// Gets or sets the application that created the original document.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.Creator", "Gets or sets the application that created the original document.")]
		public string Creator
		{
			get { return _creator; }
			set { _creator = value; }
		}
		/// <summary>
		/// Gets or sets the company of a document's author.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.Company", "Gets or sets the company of a document's author.")]
		public string Company
		{
			get { return _company; }
			set { _company = value; }
		}
		/// <summary>
		/// Gets or sets the keywords for a document.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ArrayConverter))]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.Keywords", "Gets or sets the keywords for a document.")]
		public string[] Keywords
		{
			// Returns the live array, not a copy, so changes made by the caller go straight into
			// this object.
			get { return _keywords; }
			set { _keywords = value; }
		}
		/// <summary>
		/// Gets or sets the manager of the author.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.Manager", "Gets or sets the manager of the author.")]
		public string Manager
		{
			get { return _manager; }
			set { _manager = value; }
		}
		/// <summary>
		/// Gets or sets the comment associated with a document.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[Localization.C1Description(typeof(Strings), "DocumentInfo.Comment", "Gets or sets the comment associated with a document.")]
		public string Comment
		{
			get { return _comment; }
			set { _comment = value; }
		}
		/// <summary>
		/// The getter returns the live dictionary. Callers fill it in place, since there is no
		/// setter.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		public System.Collections.Generic.Dictionary<string, string> UserData
		{
			get { return _userData; }
		}

		/// <summary>
		/// Explicit ICloneable implementation that forwards to the strongly typed Clone.
		/// </summary>
		object System.ICloneable.Clone()
		{
			return Clone();
		}
	}
}
