/*
 * Holds the document's properties (title, author, times, keywords and others), reads them from an
 * RTF info group or from XML, and writes them back in both forms. RTF reading remembers the last
 * control word seen and assigns the next text token to the matching field, while creatim and
 * revtim are parsed by RtfDateTime and version comes from a number token. String getters turn null
 * into "" and Keywords turns null into an empty array, so the writers can test Length to leave out
 * empty properties. The XML side covers fewer properties than the RTF side: title, author, company
 * and the two times. Reset sets title "Unknown", author and operator "C1Rtf" and both times to
 * now.
 */
using System;
using System.ComponentModel;

namespace C1.C1Rtf.Object
{
    internal class RtfInfo : RtfObject, IC1RtfInfo
    {
        private string _title;
        private string _author;
        private string _operator;
        private DateTime _create;
        private DateTime _revision;
        private string _subject;
        private string[] _keywords;
        private string _company;
        private string _manager;
        private string _comment;
        /// <summary>
        /// Zero means the version is left out of the RTF output.
        /// </summary>
        private int _version;

        internal RtfInfo(RtfInnerDocument owner) : base(owner) { }

        /// <summary>
        /// Designer metadata; the default shown for Title, Author and Operator matches what Reset
        /// assigns, and the "" defaults match the getters' view of unset fields.
        /// </summary>
        [DefaultValue("Unknown")]
        [Description("The title of the RTF document.")]
        [Browsable(true)]
        public string Title
        {
            // Turning null into "" lets Write and callers test Length without a null check.
            get { return _title == null ? "" : _title; }
            set { _title = value; }
        }
        [Browsable(true)]
        [DefaultValue("C1Rtf")]
        [Description("The author name of the RTF document.")]
        public string Author
        {
            get { return _author == null ? "" : _author; }
            set { _author = value; }
        }
        [Browsable(true)]
        [DefaultValue("C1Rtf")]
        [Description("The operator name of the RTF document.")]
        public string Operator
        {
            get { return _operator == null ? "" : _operator; }
            set { _operator = value; }
        }
        [Browsable(true)]
        [Description("The creation time of the RTF document.")]
        public DateTime CreationTime
        {
            // The times are stored as given and are always written, even when never set after
            // Reset.
            get { return _create; }
            set { _create = value; }
        }
        [Browsable(true)]
        [Description("The modified time of the RTF document.")]
        public DateTime RevisionTime
        {
            get { return _revision; }
            set { _revision = value; }
        }
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The subject of the RTF document.")]
        public string Subject
        {
            get { return _subject == null ? "" : _subject; }
            set { _subject = value; }
        }
        [Browsable(true)]
        [Description("The keywords array for the RTF document.")]
        [TypeConverter(typeof(ArrayConverter))]
        public string[] Keywords
        {
            // A new empty array is returned on each call while no keywords are set.
            get { return _keywords == null ? new string[0] : _keywords; }
            set { _keywords = value; }
        }
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The company name for the RTF document.")]
        public string Company
        {
            get { return _company == null ? "" : _company; }
            set { _company = value; }
        }
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The manager name of the author.")]
        public string Manager
        {
            get { return _manager == null ? "" : _manager; }
            set { _manager = value; }
        }
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The comment for the RTF document.")]
        public string Comment
        {
            get { return _comment == null ? "" : _comment; }
            set { _comment = value; }
        }
        [Browsable(true)]
        [DefaultValue(0)]
        [Description("The version number for the RTF document.")]
        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }
        internal override void Read(RtfReader reader)
        {
            // Name of the last control word seen; a later text token goes to the field it names.
            // For example {\title Report} gives the name title then the text Report, so _title
            // becomes "Report". The name is not cleared, so further text before another control
            // word goes to the same field.
            string attr = "";
            int baseDepth = reader.Depth;

            while (reader.Read())
            {
                RtfElementType type = reader.ElementType;
                switch (type)
                {
                    case RtfElementType.NameAttribute:
                        RtfNameElement nameElement = (RtfNameElement)reader.Element;
                        switch (nameElement.Name)
                        {
                            case "creatim":
                                RtfDateTime create = new RtfDateTime();
                                // RtfDateTime is handed the same reader and reads the date from
                                // it.
                                create.Read(reader); _create = create.DateTime;
                                break;
                            case "revtim":
                                RtfDateTime revision = new RtfDateTime();
                                revision.Read(reader); _revision = revision.DateTime;
                                break;
                            default: attr = nameElement.Name; break;
                        }
                        break;
                    case RtfElementType.NumberAttribute:
                        // Only version is taken from number tokens; other numbers are ignored.
                        RtfNumberElement element = (RtfNumberElement)reader.Element;
                        string name = reader.Name;
                        switch (name)
                        {
                            case "version":
                                _version = element.Number;
                                break;
                        }
                        break;
                    case RtfElementType.TextAttribute:
                        RtfTextElement textElement = (RtfTextElement)reader.Element;
                        string s = attr;
                        switch (s)
                        {
                            case "title": _title = textElement.Text; break;
                            case "author": _author = textElement.Text; break;
                            case "operator": _operator = textElement.Text; break;
                            case "subject": _subject = textElement.Text; break;
                            case "keywords":
                                // Split on commas and semicolons with spaces kept, so "a;b, c"
                                // gives "a", "b" and " c"; Write trims them.
                                _keywords = textElement.Text.Split(new char[] { ',', ';' });
                                break;
                            case "company": _company = textElement.Text; break;
                            case "manager": _manager = textElement.Text; break;
                            case "doccomm": _comment = textElement.Text; break;
                        }
                        break;
                    case RtfElementType.OrdinaryGroup:
                        RtfGroupElement group = (RtfGroupElement)reader.Element;
                        // A closed group below the entry depth ends the info group; any other
                        // ordinary group must not be shallower, which RtfTest checks.
                        if (baseDepth > reader.Depth && group.Closed) return;
                        C1RtfDocument.RtfTest(baseDepth <= reader.Depth);
                        break;
                    case RtfElementType.SpecificGroup:
                        // Specific groups pass without the depth check.
                        RtfGroupElement sgroup = (RtfGroupElement)reader.Element;
                        break;
                    case RtfElementType.NewLine:
                    case RtfElementType.Semicolon: break;
                }
            }
        }
        internal override void Write(RtfWriter writer)
        {
            writer.WriteStartGroup();
            writer.WriteName("info");

            // Each optional text property becomes its own group only when non-empty, e.g. {\title
            // Report}.
            if (Title.Length > 0)
            {
                writer.WriteStartGroup();
                writer.WriteName("title");
                writer.WriteText(Title);
                writer.WriteEndGroup();
            }
            if (Author.Length > 0)
            {
                writer.WriteStartGroup();
                writer.WriteName("author");
                writer.WriteText(Author);
                writer.WriteEndGroup();
            }
            if (Operator.Length > 0)
            {
                writer.WriteStartGroup();
                writer.WriteName("operator");
                writer.WriteText(Operator);
                writer.WriteEndGroup();
            }

            // Creation and revision times are always written, whatever their value.
            writer.WriteStartGroup();
            writer.WriteName("creatim");
            RtfDateTime create = new RtfDateTime(this.CreationTime);
            create.Write(writer);
            writer.WriteEndGroup();

            writer.WriteStartGroup();
            writer.WriteName("revtim");
            RtfDateTime revision = new RtfDateTime(this.RevisionTime);
            revision.Write(writer);
            writer.WriteEndGroup();

            if (Subject.Length > 0)
            {
                writer.WriteStartGroup();
                writer.WriteName("subject");
                writer.WriteText(Subject);
                writer.WriteEndGroup();
            }
            if (Keywords.Length > 0)
            {
                writer.WriteStartGroup();
                writer.WriteName("keywords");
                // Blank or null keys are skipped and the rest trimmed, with a comma before every
                // key after index 0; for example {"a", " b "} gives "a,b".
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                for (int i = 0; i < Keywords.Length; i++)
                {
                    string key = Keywords[i];
                    if (key == null || key.Trim().Length == 0) continue;
                    if (i > 0) builder.Append(',');
                    builder.Append(key.Trim());
                }
                writer.WriteText(builder.ToString());
                writer.WriteEndGroup();
            }
            // Written as {\version N} only when not 0.
            if (Version != 0)
            {
                writer.WriteStartGroup();
                writer.WriteNumber("version", Version);
                writer.WriteEndGroup();
            }
            if (Company.Length > 0)
            {
                writer.WriteStartGroup();
                writer.WriteName("company");
                writer.WriteText(Company);
                writer.WriteEndGroup();
            }
            if (Manager.Length > 0)
            {
                writer.WriteStartGroup();
                writer.WriteName("manager");
                writer.WriteText(Manager);
                writer.WriteEndGroup();
            }
            if (Comment.Length > 0)
            {
                writer.WriteStartGroup();
                writer.WriteName("doccomm");
                writer.WriteText(Comment);
                writer.WriteEndGroup();
            }
            writer.WriteEndGroup();
        }
        /// <summary>
        /// Scans every remaining element in the reader, not just those inside DocumentProperties,
        /// and keeps only five names; other elements are ignored.
        /// </summary>
        internal override void Read(System.Xml.XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "Title": _title = reader.ReadString(); break;
                        case "Author": _author = reader.ReadString(); break;
                        case "Created":
                            RtfDateTime create = new RtfDateTime();
                            create.Read(reader); _create = create.DateTime;
                            break;
                        case "LastSaved":
                            RtfDateTime revision = new RtfDateTime();
                            revision.Read(reader); _revision = revision.DateTime;
                            break;
                        case "Company": _company = reader.ReadString(); break;
                    }
                }
            }
        }
        internal override void Write(System.Xml.XmlWriter writer)
        {
            // Properties go in the Office namespace under the prefix o, inside one
            // DocumentProperties element.
            string ns = "urn:schemas-microsoft-com:office:office";
            writer.WriteStartElement("o", "DocumentProperties", ns);
            // The getters never return null, so only the Length test decides whether the element
            // is written.
            if (this.Title != null && this.Title.Length > 0)
            {
                writer.WriteStartElement("o", "Title", ns);
                writer.WriteString(this.Title);
                writer.WriteEndElement();
            }
            if (this.Author != null && this.Author.Length > 0)
            {
                // The author is written twice, as Author and as LastAuthor.
                writer.WriteStartElement("o", "Author", ns);
                writer.WriteString(this.Author);
                writer.WriteEndElement();
                writer.WriteStartElement("o", "LastAuthor", ns);
                writer.WriteString(this.Author);
                writer.WriteEndElement();
            }
            // Created and LastSaved are always written, like creatim and revtim on the RTF side.
            writer.WriteStartElement("o", "Created", ns);
            RtfDateTime create = new RtfDateTime(this.CreationTime);
            create.Write(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("o", "LastSaved", ns);
            RtfDateTime revision = new RtfDateTime(this.RevisionTime);
            revision.Write(writer);
            writer.WriteEndElement();
            if (this.Company != null && this.Company.Length > 0)
            {
                writer.WriteStartElement("o", "Company", ns);
                writer.WriteString(this.Company);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        internal override void Reset()
        {
            base.Reset();
            // Defaults after Reset; subject, company and the others stay null, and their getters
            // show them as "".
            _title = "Unknown"; _author = _operator = "C1Rtf";
            _create = _revision = System.DateTime.Now;
        }
    }
}
