using System;
using C1.FenleVel.Serialization;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Represents a collection of <see cref="QueryParameter"/> objects.
  /// </summary>
  public class QueryParameterCollection : NamedCollection
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="QueryParameterCollection"/> class.
    /// </summary>
    /// <param name="owner">Owner.</param>
    public QueryParameterCollection(Query owner)
      : base(owner)
    {
    }

    /// <summary>
    /// Adds a query parameter to the collection.
    /// </summary>
    /// <param name="parameter">Query parameter.</param>
    /// <returns>Index position in the collection.</returns>
    public int Add(QueryParameter parameter)
    {
      return AddInt(parameter);
    }

    /// <summary>
    /// Gets owner <see cref="Query"/> object.
    /// </summary>
    new public Query Owner
    {
      get
      {
        return (Query)(base.Owner);
      }
    }

    /// <summary>
    /// Gets a query parameter by its position in the collection.
    /// </summary>
    new public QueryParameter this[int index]
    {
      get
      {
        return (QueryParameter)GetByIndex(index);
      }
    }

    /// <summary>
    /// Gets a query parameter by its name.
    /// </summary>
    public QueryParameter this[string name]
    {
      get
      {
        // Unlike fields, an unknown parameter name gives null.
        int index = IndexOfName(name);
        if (index != -1)
          return this[index];

        return null;
      }
    }
  }
}
