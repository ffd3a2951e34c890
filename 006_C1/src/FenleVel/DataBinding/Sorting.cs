/*
 * Holds the sort settings of a data binding as a collection of sort expressions that it owns and
 * whose change notifications it ignores. The sorting counts as defined, and is serialized, only
 * when that collection holds at least one expression.
 */
using C1.FenleVel.Serialization;
using System.Xml.Serialization;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Defines sorting for a data query.
  /// </summary>
  [C1ClassSerialization(true)]
  public class Sorting : ICollectionOwner
  {
    [C1ParentReference]
    private C1DataBinding _owner;

    [XmlElement("Expressions")]
    [C1TypeSerialization(C1TypeSerializationEnum.Content)]
    [C1CollectionSerialization(false, false)]
    private SortExpressionCollection _expressions;

    /// <summary>
    /// Creates the collection so it is never null; the owner is set only by the internal
    /// constructor.
    /// </summary>
    private Sorting()
    {
      _expressions = new SortExpressionCollection(this);
    }

    internal Sorting(C1DataBinding owner)
      : this()
    {
      _owner = owner;
    }

    internal bool ShouldSerialize()
    {
      return _expressions.Count > 0;
    }

    public void AssignFrom(Sorting source)
    {
      // Copies the sort expressions but keeps this sorting's own owner.
      _expressions.AssignFrom(source._expressions);
    }

    /// <summary>
    /// Indicates that sorting is defined.
    /// </summary>
    public bool Defined
    {
      get
      {
        return _expressions.Count > 0;
      }
    }

    /// <summary>
    /// Gets sort expressions collection.
    /// </summary>
    public SortExpressionCollection Expressions
    {
      get
      {
        return _expressions;
      }
    }

    /// <summary>
    /// Change hooks of the owned collection; each is empty, so edits to it need no response here.
    /// </summary>
    void ICollectionOwner.OnClear(object sender)
    {
    }

    void ICollectionOwner.OnClearComplete(object sender)
    {
    }

    void ICollectionOwner.OnInsert(object sender, int index, object item)
    {
    }

    void ICollectionOwner.OnInsertComplete(object sender, int index, object item)
    {
    }

    void ICollectionOwner.OnRemove(object sender, int index, object item)
    {
    }

    void ICollectionOwner.OnRemoveComplete(object sender, int index, object item)
    {
    }

    void ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue)
    {
    }

    void ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue)
    {
    }
  }
}
