/*
 * Base for classes that walk RTF elements, keeping them on a stack whose top is the current
 * element. The properties read the current element's kind, name and value. When the stack is empty
 * or the element lacks that data, they return Unknown or an empty string. Culture and Document
 * come from the C1RtfDocument passed to the constructor.
 */
using System;
using System.Collections;
using System.Globalization;

namespace C1.C1Rtf
{
    abstract class RtfElementFormater : IDisposable
    {
        protected Stack _stack;
        protected C1RtfDocument _document;

        public RtfElementFormater(C1RtfDocument document)
        {
            _document = document;
            _stack = new Stack();
        }

        public abstract void Dispose();

        public CultureInfo Culture
        {
            get
            {
                return _document.CurrentCulture;
            }
        }

        public int Depth
        {
            get
            {
                // An element with an assigned depth reports that depth; otherwise the number of
                // stacked elements is used.
                if (Element != null && Element.Depth != -1)
                {
                    return Element.Depth;
                }
                return _stack.Count;
            }
        }

        public RtfElement Element
        {
            get
            {
                if (_stack.Count <= 0)
                {
                    return null;
                }
                return (RtfElement)_stack.Peek();
            }
        }

        public RtfElementType ElementType
        {
            get
            {
                if (Element != null)
                {
                    return Element.Type;
                }
                return RtfElementType.Unknown;
            }
        }

        public string Name
        {
            get
            {
                // RtfNumberElement derives from RtfNameElement, so numeric control words also
                // yield their name here.
                return Element is RtfNameElement ? ((RtfNameElement)Element).Name : "";
            }
        }

        public string Value
        {
            get
            {
                if (Element is RtfTextElement)
                {
                    return ((RtfTextElement)Element).Text;
                }
                if (Element is RtfNumberElement)
                {
                    return ((RtfNumberElement)Element).Number.ToString();
                }
                return "";
            }
        }

        public C1RtfDocument Document
        {
            get
            {
                return _document;
            }
        }

        public bool IsDepthCompleted(int depth)
        {
            return false;
        }
    }
}
