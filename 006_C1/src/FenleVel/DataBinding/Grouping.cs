/*
 * Holds the grouping settings of a data binding: a collection of group expressions plus one
 * outline expression, both created up front so they are never null. The grouping is the collection
 * owner of its expression collection but ignores every change notification from it.
 * ShouldSerialize and Defined differ: outline text alone makes the grouping worth serializing, yet
 * only a non-empty expression collection makes it defined.
 */
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Defines grouping for a data query.
  /// </summary>
    [C1ClassSerialization(true)]
    public class Grouping : ICollectionOwner
  {
    [C1ParentReference]
    private C1DataBinding _owner;

    [XmlElement("Expressions")]
    [C1TypeSerialization(C1TypeSerializationEnum.Content)]
    [C1CollectionSerialization(false, false)]
    private ExpressionCollection _expressions;

    [XmlElement("OutlineExpression")]
    [C1TypeSerialization(C1TypeSerializationEnum.Content)]
    private Expression _outlineExpression;

    /// <summary>
    /// Creates both members here so every other member can use them without null checks; the owner
    /// stays null unless the internal constructor sets it.
    /// </summary>
    private Grouping()
    {
      _outlineExpression = new Expression();
      _expressions = new ExpressionCollection(this);
    }

    internal Grouping(C1DataBinding owner)
      : this()
    {
      _owner = owner;
    }

    internal bool ShouldSerialize()
    {
      // Example: with no group expressions but a non-empty outline text this returns true, while
      // Defined still returns false.
      return (_expressions.Count > 0) || _outlineExpression.ShouldSerialize();
    }

    public void AssignFrom(Grouping source)
    {
      // Only the settings are copied; this grouping keeps its own owner.
      _expressions.AssignFrom(source._expressions);
      _outlineExpression.AssignFrom(source._outlineExpression);
    }

    /// <summary>
    /// Indicates that grouping is defined.
    /// </summary>
    public bool Defined
    {
      get
      {
        // The outline expression plays no part here.
        return _expressions.Count > 0;
      }
    }

    /// <summary>
    /// Gets the source data query the grouping belongs to.
    /// </summary>
    public C1DataBinding Owner
    {
      get
      {
        return _owner;
      }
    }

    /// <summary>
    /// Group expressions collection.
    /// </summary>
    public ExpressionCollection Expressions
    {
      get
      {
        return _expressions;
      }
    }

    /// <summary>
    /// Outline expression.
    /// </summary>
    public Expression OutlineExpression
    {
      get
      {
        return _outlineExpression;
      }
    }

    /// <summary>
    /// Text of outline expression.
    /// </summary>
    public string OutlineExpressionText
    {
      get
      {
        return _outlineExpression.Text;
      }
      set
      {
        _outlineExpression.Text = value;
      }
    }

    /// <summary>
    /// Change hooks of the owned expression collection; each one is empty, so edits to the
    /// collection need no response from the grouping.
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
