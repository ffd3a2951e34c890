// Stand-in for Blend's design model (assembly Microsoft.Expression.DesignModel), which cannot be had here:
// the document and view nodes of Microsoft.Expression.DesignModel.Core (IInstanceBuilderContext, DocumentNode,
// DocumentCompositeNode, ViewNode), only the members 010 calls.
using System;
using System.Collections.Generic;
using Microsoft.Expression.DesignModel.Properties;

namespace Microsoft.Expression.DesignModel.Core
{
	/// <summary>
	/// What an instance builder works in (the designer's view of the document).
	/// </summary>
	public interface IInstanceBuilderContext
	{
	}

	/// <summary>
	/// A node of the designed document: an object of a given type.
	/// </summary>
	public class DocumentNode
	{
		private object _projectContext;
		private Type _targetType;

		public DocumentNode(object projectContext, Type targetType)
		{
			_projectContext = projectContext;
			_targetType = targetType;
		}

		/// <summary>The project the document belongs to.</summary>
		public object ProjectContext
		{
			get { return _projectContext; }
		}

		/// <summary>The type of the object the node stands for.</summary>
		public Type TargetType
		{
			get { return _targetType; }
		}
	}

	/// <summary>
	/// A document node with property values (an element with attributes or property elements).
	/// </summary>
	public class DocumentCompositeNode : DocumentNode
	{
		private Dictionary<IPropertyKey, object> _properties = new Dictionary<IPropertyKey, object>();

		public DocumentCompositeNode(object projectContext, Type targetType)
			: base(projectContext, targetType)
		{
		}

		/// <summary>The property values written to the node.</summary>
		public IDictionary<IPropertyKey, object> Properties
		{
			get { return _properties; }
		}

		/// <summary>Writes a property value into the document.</summary>
		public void SetValue(IPropertyKey propertyKey, object value)
		{
			if (propertyKey == null)
				throw new ArgumentNullException("propertyKey");
			_properties[propertyKey] = value;
		}
	}

	/// <summary>
	/// A node of the designer's view: the live instance made for a document node.
	/// </summary>
	public class ViewNode
	{
		private DocumentNode _documentNode;

		public ViewNode(DocumentNode documentNode)
		{
			_documentNode = documentNode;
		}

		public DocumentNode DocumentNode
		{
			get { return _documentNode; }
		}

		/// <summary>The live instance, once made.</summary>
		public object Instance { get; set; }
	}
}
