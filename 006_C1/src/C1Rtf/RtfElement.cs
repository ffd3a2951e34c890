/*
 * Defines the token kinds an RTF stream is split into: line breaks, semicolons, group braces,
 * plain text, control words, and control words with a numeric parameter. Each subclass reports its
 * kind through Type and rebuilds its RTF text through ToString. Depth starts unset and is read by
 * RtfElementFormater, which prefers it to its own stack count once it is set.
 */
using System;

namespace C1.C1Rtf
{
    abstract class RtfElement
    {
        /// <summary>
        /// -1 means no depth has been assigned yet.
        /// </summary>
        int _depth;
        public abstract RtfElementType Type { get; }
        public RtfElement()
        {
            _depth = -1;
        }
        internal int Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }
    }

    class RtfNewLineElement : RtfElement
    {
        public RtfNewLineElement() { }
        public override RtfElementType Type
        {
            get { return RtfElementType.NewLine; }
        }
        public override string ToString()
        {
            return Environment.NewLine;
        }
    }

    class RtfSemicolonElement : RtfElement
    {
        public RtfSemicolonElement() { }
        public override RtfElementType Type
		{
            get { return RtfElementType.Semicolon; }
        }
        public override string ToString()
        {
            return ";";
        }
    }

    /// <summary>
    /// One element stands for both ends of a group. It keeps the position where the group started,
    /// and setting Closed switches its text from an opening brace to a closing one.
    /// </summary>
    class RtfGroupElement : RtfElement
    {
        long _position;
        bool _closed;
        public RtfGroupElement(long position)
        {
            _position = position;
            _closed = false;
        }

        internal long Position
        {
            get { return _position; }
        }
        internal bool Closed
        {
            get { return _closed; }
            set { _closed = value; }
        }
        public override RtfElementType Type
        {
            get { return RtfElementType.OrdinaryGroup; }
        }
        public override string ToString()
        {
            return !_closed ? "{" : "}";
        }
    }

    class RtfSpecificGroupElement : RtfGroupElement
    {
        public RtfSpecificGroupElement(long position)
            : base(position)
        {
        }
        public override RtfElementType Type
        {
            get { return RtfElementType.SpecificGroup; }
        }
        public override string ToString()
        {
            // An open specific group prints an opening brace, the RTF ignorable-destination marker
            // \* and a backslash, so the control word that follows is written right after it.
            return !Closed ? @"{\*\" : "}";
        }
    }

    abstract class RtfAttributeElement : RtfElement
    {
        public RtfAttributeElement()
        {
        }
        /// <summary>
        /// Returns the number, boxed as an int, for a numeric control word and the string for a
        /// text element. A bare name element, or any other element, returns null.
        /// </summary>
        public object Value
        {
            get
            {
                if (this is RtfNumberElement)
                    return ((RtfNumberElement)this).Number;
                if (this is RtfTextElement)
                    return ((RtfTextElement)this).Text;
                return null;
            }
        }
    }

    class RtfTextElement : RtfAttributeElement
    {
        string _value;
        public RtfTextElement(string value)
        {
            _value = value;
        }
        public string Text
        {
            get { return _value; }
        }
        public override RtfElementType Type
        {
            get { return RtfElementType.TextAttribute; }
        }
        public override string ToString()
        {
            return _value;
        }
    }

    class RtfNameElement : RtfAttributeElement
    {
        string _name;
        public RtfNameElement(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }
        public override RtfElementType Type
        {
            get { return RtfElementType.NameAttribute; }
        }
        public override string ToString()
        {
            return _name;
        }
    }

    /// <summary>
    /// Derives from the name element, so code that reads Name from a numeric control word still
    /// gets the word. Its text is the name followed by the value: a name "fs" with 24 prints
    /// "fs24".
    /// </summary>
    class RtfNumberElement : RtfNameElement
    {
        int _value;
        public RtfNumberElement(string name, int value)
            : base(name)
        {
            _value = value;
        }

        public int Number
        {
            get { return _value; }
        }
        public override RtfElementType Type
        {
            get { return RtfElementType.NumberAttribute; }
        }
        public override string ToString()
        {
            return Name.ToString() + _value.ToString();
        }
    }
 }
