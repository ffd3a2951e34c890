using System;
using C1.FenleVel.Serialization;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Represents a collection of <see cref="DataSource"/> objects.
  /// </summary>
  public class DataSourceCollection : OwnedCollection
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DataSourceCollection"/> class.
    /// </summary>
    /// <param name="dataSchema">Owner data schema.</param>
    public DataSourceCollection(C1DataSchema dataSchema)
      : base(dataSchema)
    {
    }

    /// <summary>
    /// Adds a data source to the collection.
    /// </summary>
    /// <param name="dataSource">Data source to be added.</param>
    /// <returns>Index position in the collection.</returns>
    public int Add(DataSource dataSource)
    {
      // The collection sets the item's owner through IOwnedCollectionItem, and DataSchema and the
      // open warning depend on it.
      return AddInt(dataSource);
    }

    /// <summary>
    /// Gets owner data schema.
    /// </summary>
    public C1DataSchema Owner
    {
      get
      {
        // This is null when the base owner is not a C1DataSchema.
        return base.Owner as C1DataSchema;
      }
    }

    /// <summary>
    /// Gets a data source by its index.
    /// </summary>
    public DataSource this[int index]
    {
      get
      {
        return (DataSource)GetByIndex(index);
      }
      set
      {
        SetByIndex(index, value);
      }
    }
  }
}
