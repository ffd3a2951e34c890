using System;
using C1.FenleVel.Serialization;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Represents a collection of <see cref="SortExpression"/> objects.
  /// </summary>
  public class SortExpressionCollection : OwnedCollection
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SortExpressionCollection"/> class.
    /// </summary>
    /// <param name="owner">Owner.</param>
    public SortExpressionCollection(ICollectionOwner owner)
      : base(owner)
    {
    }

    /// <summary>
    /// Adds a <see cref="SortExpression"/> object to the collection.
    /// </summary>
    /// <param name="expression">Sort expression.</param>
    /// <returns>Added <see cref="SortExpression"/> object.</returns>
    public SortExpression Add(string expression)
    {
      // Expressions added without a direction sort ascending.
      return Add(expression, SortDirectionEnum.Ascending);
    }

    /// <summary>
    /// Adds a <see cref="SortExpression"/> object to the collection.
    /// </summary>
    /// <param name="expression">Sort expression.</param>
    /// <param name="sortDirection">Sort direction.</param>
    /// <returns>Added <see cref="SortExpression"/> object.</returns>
    public SortExpression Add(string expression, SortDirectionEnum sortDirection)
    {
      SortExpression exp = new SortExpression(expression, sortDirection);
      // The index from Add is dropped, and the new item is returned.
      Add(exp);
      return exp;
    }

    /// <summary>
    /// Adds a <see cref="SortExpression"/> object to the collection.
    /// </summary>
    /// <param name="expression">Sort expression.</param>
    /// <returns>Index position in the collection.</returns>
    public int Add(SortExpression expression)
    {
      return AddInt(expression);
    }

    /// <summary>
    /// Gets sort expression by its position in the collection.
    /// </summary>
		public SortExpression this[int index]
		{
			get
			{
        return (SortExpression)GetByIndex(index);
			}
			set
			{
				SetByIndex(index, value);
			}
		}
	}
}
