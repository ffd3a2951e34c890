using System;
using C1.FenleVel.Serialization;
using System.Xml.Serialization;
using System.Xml.Schema;
using C1.FenleVel.Design;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Defines an expression to be bind to data in a data query.
  /// </summary>
    [C1ClassSerialization(true)]
    public class Expression : IOwnedCollectionItem, ICloneable
  {
    [C1ParentReference]
    private ExpressionCollection _owner;

		[XmlAttribute("Text")]
		private string _text;

    /// <summary>
    /// Initializes a new instance of the <see cref="Expression"/> class.
    /// </summary>
    public Expression()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Expression"/> class.
    /// </summary>
    /// <param name="expression">Expression.</param>
    public Expression(string expression)
      : this()
    {
      _text = expression;
    }

    internal bool ShouldSerialize()
		{
			// Both null and empty text count as not set, so an empty expression is not written
			// out.
			return !string.IsNullOrEmpty(_text);
		}

    /// <summary>
    /// Assigns the settings of the source expression to this object.
    /// </summary>
    /// <param name="source">Source expression.</param>
    public void AssignFrom(Expression source)
		{
      _text = source._text;
		}

    /// <summary>
    /// Clones this object.
    /// </summary>
    /// <returns>A copy of this object.</returns>
    public Expression Clone()
    {
      // The copy has no owner and can be added to another collection.
      Expression res = new Expression();
      res.AssignFrom(this);
      return res;
    }

		/// <summary>
		/// Gets or sets expression text.
		/// </summary>
    /// <remarks>
    /// The expression may contain the following constructions:
    /// <list type="table">
    /// <listheader>
    /// <term>Syntax</term><description>Meaning</description>
    /// </listheader>
    /// <item>
    /// <term>[:FieldName]</term><description>column <b>FieldName</b> of current dataset record</description>
    /// </item>
    /// <item>
    /// <term>[FieldName],[ParamName]</term><description>data or query parameter <b>FieldName</b>/<b>ParamName</b> value</description>
    /// </item>
    /// <item>
    /// <term>[PageNo],[PageCount],[RecordNo]</term><description>predefined parameters (<b>Current page number, total pages and records</b> respectively)</description>
    /// </item>
    /// <item>
    /// <term>[SQL:SqlExpression]</term><description>SQL expression evaluated using querying database</description>
    /// </item>
    /// <item>
    /// <term>[XmlPath:xpath]</term><description>XPath expression applied to the XmlDocument of source query (<b>available for XmlDataSource only</b>)</description>
    /// </item>
    /// </list>
    /// </remarks>
		public string Text
		{
			get
			{
        // A null value is stored but never returned, so readers see an empty string instead of
        // null.
        if (_text != null)
          return _text;
        else
          return string.Empty;
			}
			set
			{
				_text = value;
			}
		}

		#region IOwnedCollectionItem members
		object IOwnedCollectionItem.Owner
		{
			get
			{
				return _owner;
			}
			set
			{
				_owner = (ExpressionCollection)value;
			}
        }
        #endregion
        #region ICloneable members
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }
}
