// Stand-in for Blend's design model (assembly Microsoft.Expression.DesignModel), which cannot be had here:
// the instance builders of Microsoft.Expression.DesignModel.InstanceBuilders (InstanceBuilderFactory,
// ClrObjectInstanceBuilder, ContentControlInstanceBuilder), only the members 010 calls or overrides.
// A builder makes the live instance of a document node and writes the node's property values into it.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Expression.DesignModel.Core;
using Microsoft.Expression.DesignModel.Properties;

namespace Microsoft.Expression.DesignModel.InstanceBuilders
{
	/// <summary>
	/// Holds the instance builders by the type they build.
	/// </summary>
	public sealed class InstanceBuilderFactory
	{
		private static readonly InstanceBuilderFactory _instance = new InstanceBuilderFactory();
		private Dictionary<Type, ClrObjectInstanceBuilder> _handlers = new Dictionary<Type, ClrObjectInstanceBuilder>();

		private InstanceBuilderFactory()
		{
		}

		public static InstanceBuilderFactory Instance
		{
			get { return _instance; }
		}

		internal void RegisterHandler(ClrObjectInstanceBuilder builder)
		{
			lock (_handlers)
				_handlers[builder.BaseType] = builder;
		}
	}

	/// <summary>
	/// Builds a plain CLR object: creates the node's type and sets the node's properties on it.
	/// </summary>
	public class ClrObjectInstanceBuilder
	{
		/// <summary>The type this builder builds (and its derived types).</summary>
		public virtual Type BaseType
		{
			get { return typeof(object); }
		}

		public virtual ViewNode GetViewNode(IInstanceBuilderContext context, DocumentNode documentNode)
		{
			return new ViewNode(documentNode);
		}

		public virtual object Instantiate(IInstanceBuilderContext context, ViewNode viewNode)
		{
			object instance = InstantiateTargetType(context, viewNode);
			viewNode.Instance = instance;
			DocumentCompositeNode composite = viewNode.DocumentNode as DocumentCompositeNode;
			if (composite != null)
				InstantiateProperties(context, viewNode, composite);
			return instance;
		}

		protected virtual object InstantiateTargetType(IInstanceBuilderContext context, ViewNode viewNode)
		{
			return Activator.CreateInstance(viewNode.DocumentNode.TargetType);
		}

		protected virtual void InstantiateProperties(IInstanceBuilderContext context, ViewNode viewNode, DocumentCompositeNode compositeNode)
		{
			foreach (KeyValuePair<IPropertyKey, object> property in compositeNode.Properties)
				property.Key.SetValue(viewNode.Instance, property.Value);
		}

		/// <summary>Called after Instantiate with the new instance; builders override it to seed the instance.</summary>
		public virtual void OnInstantiated(IInstanceBuilderContext context, ViewNode target, object instance)
		{
		}

		/// <summary>Writes the node's current property values into the live instance again.</summary>
		public virtual void UpdateInstance(IInstanceBuilderContext context, ViewNode viewNode)
		{
			DocumentCompositeNode composite = viewNode.DocumentNode as DocumentCompositeNode;
			if (composite != null && viewNode.Instance != null)
				InstantiateProperties(context, viewNode, composite);
		}

		/// <summary>Writes one property of the node into the live instance.</summary>
		public virtual void UpdateProperty(IInstanceBuilderContext context, ViewNode viewNode, IPropertyKey propertyKey, DocumentNode valueNode)
		{
			DocumentCompositeNode composite = viewNode.DocumentNode as DocumentCompositeNode;
			object value;
			if (composite != null && viewNode.Instance != null && composite.Properties.TryGetValue(propertyKey, out value))
				propertyKey.SetValue(viewNode.Instance, value);
		}
	}

	/// <summary>
	/// Builds a ContentControl.
	/// </summary>
	public class ContentControlInstanceBuilder : ClrObjectInstanceBuilder
	{
		public override Type BaseType
		{
			get { return typeof(ContentControl); }
		}
	}
}
