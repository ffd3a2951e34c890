using System;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;
using C1.FenleVel.Design;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Defines sorting expression.
  /// </summary>
    [C1ClassSerialization(true)]
    public class SortExpression : IOwnedCollectionItem, ICloneable
  {
    internal const SortDirectionEnum c_DefDirection = SortDirectionEnum.Ascending;

    [C1ParentReference]
    private SortExpressionCollection _owner;

		[XmlElement("Expression")]
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		private Expression _expression;

    [XmlAttribute("Direction")]
		[System.ComponentModel.DefaultValue(SortDirectionEnum.Ascending)]
		private SortDirectionEnum _direction;

    /// <summary>
    /// Initializes a new instance of the <see cref="SortExpression"/> class.
    /// </summary>
    public SortExpression()
    {
      // The expression object is always created, so ExpressionText never fails on null.
      _expression = new Expression();
			_direction = SortDirectionEnum.Ascending;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SortExpression"/> class.
    /// </summary>
    /// <param name="expression">Sort expression.</param>
    /// <param name="direction">Sort direction.</param>
    public SortExpression(string expression, SortDirectionEnum direction)
      : this()
    {
			_direction = direction;
      _expression.Text = expression;
    }

    /// <summary>
    /// Assigns the settings of the source expression to this object.
    /// </summary>
    /// <param name="source">Source expression.</param>
		public void AssignFrom(SortExpression source)
		{
			// Text and direction are copied into this object's own Expression, which stays
			// separate from the source's.
			_expression.AssignFrom(source._expression);
  		_direction = source._direction;
		}

    /// <summary>
    /// Clones this object.
    /// </summary>
    /// <returns>Copy of this object.</returns>
    public SortExpression Clone()
    {
      // The clone has no owner and can go into another collection.
      SortExpression res = new SortExpression();
      res.AssignFrom(this);
      return res;
    }

    /// <summary>
		/// Gets sort expression.
    /// </summary>
		public Expression Expression
    {
      get
      {
				return _expression;
      }
    }

    /// <summary>
		/// Gets or sets sorting direction.
    /// </summary>
		public SortDirectionEnum Direction
    {
      get
      {
				return _direction;
      }
      set
      {
				_direction = value;
      }
    }

    /// <summary>
    /// Gets or sets <see cref="Expression.Text"/> property of the underlying <see cref="Expression"/> object.
    /// </summary>
    public string ExpressionText
    {
			get
			{
				return _expression.Text;
			}
			set
			{
				_expression.Text = value;
			}
		}

		#region ICloneable members
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion

		#region IOwnedCollectionItem members
		object IOwnedCollectionItem.Owner
		{
			get
			{
				return _owner;
			}
			set
			{
				_owner = (SortExpressionCollection)value;
			}
        }
        #endregion
    }
}
