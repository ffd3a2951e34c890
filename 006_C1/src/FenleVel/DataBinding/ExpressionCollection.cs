using System;
using C1.FenleVel.Serialization;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Represents a collection of <see cref="Expression"/> objects.
  /// </summary>
  public class ExpressionCollection : OwnedCollection
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ExpressionCollection"/> class.
    /// </summary>
    /// <param name="owner">Owner.</param>
	public ExpressionCollection(ICollectionOwner owner)
		: base(owner)
	{
    }

    /// <summary>
    /// Adds an expression to the collection.
    /// </summary>
    /// <param name="expression">Expression to be added.</param>
    /// <returns>Added <see cref="Expression"/> object.</returns>
    public Expression Add(string expression)
    {
      // A new Expression is always created, so adding the same text twice gives two separate
      // items.
      Expression exp = new Expression();
      exp.Text = expression;
      // The index from AddInt is dropped, and the item itself is returned for chaining.
      AddInt(exp);
      return exp;
    }

    /// <summary>
    /// Adds an expression to the collection.
    /// </summary>
    /// <param name="expression">Expression to be added.</param>
    /// <returns>Index position in the collection.</returns>
    public int Add(Expression expression)
    {
      return AddInt(expression);
    }

    /// <summary>
    /// Gets an expression by its position in the collection.
    /// </summary>
		public Expression this[int index]
		{
			get
			{
        return (Expression)GetByIndex(index);
			}
			set
			{
				SetByIndex(index, value);
			}
		}
	}
}
