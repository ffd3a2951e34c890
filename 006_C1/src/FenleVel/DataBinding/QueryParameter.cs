using System;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel.DataBinding
{
  /// <summary>
  /// Defines query parameter.
  /// </summary>
  [C1ClassSerialization(true)]
	public class QueryParameter : NamedCollectionItem
	{
    /// <summary>
    /// The value is serialized with its runtime type, because it can hold any object.
    /// </summary>
    [XmlElement("Value")]
    [C1TypeSerialization(C1TypeSerializationEnum.Default)]
    private object _value;
    
    internal QueryParameter()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="QueryParameter"/> class.
    /// </summary>
    /// <param name="name">Parameter name.</param>
    public QueryParameter(string name)
      : this()
    {
      Name = name;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="QueryParameter"/> class.
    /// </summary>
    /// <param name="name">Parameter name.</param>
    /// <param name="value">Parameter value.</param>
    public QueryParameter(string name, object value)
      : this(name)
    {
      _value = value;
    }

    /// <summary>
    /// Called in <see cref="Name"/> property setter.
    /// </summary>
    /// <param name="newName">New name.</param>
    protected override void SetName(string newName)
    {
      // Empty names are rejected because each parameter is passed on by its name.
      if (newName == null || newName.Length == 0)
        throw new ArgumentException();

      base.SetName(newName);
    }

    /// <summary>
    /// Only the value is copied; the name is not copied here.
    /// </summary>
    public override void AssignFrom(NamedCollectionItem source)
    {
      QueryParameter param = source as QueryParameter;
      if (param != null)
      {
        _value = param.Value;
      }
    }

    /// <summary>
    /// Gets owner <see cref="QueryParameterCollection"/> object.
    /// </summary>
		new public QueryParameterCollection Owner
		{
			get
			{
        return (QueryParameterCollection)(base.Owner);
			}
		}

    /// <summary>
    /// Gets or sets parameter value.
    /// </summary>
		public object Value
		{
			get
			{
				return _value;
      }
			set
			{
				_value = value;
			}
		}
  }
}
