// Stand-in for Blend's design model (assembly Microsoft.Expression.DesignModel), which cannot be had here:
// Microsoft.Expression.DesignModel.Properties.IPropertyKey and Microsoft.Expression.DesignModel's
// DependencyPropertyReferenceStep, only the members 010 calls.
using System;
using System.Windows;
using Microsoft.Expression.DesignModel.Properties;

namespace Microsoft.Expression.DesignModel.Properties
{
	/// <summary>
	/// Names a property of a document node.
	/// </summary>
	public interface IPropertyKey
	{
		string Name { get; }

		/// <summary>Sets the property on a live instance.</summary>
		void SetValue(object target, object value);
	}
}

namespace Microsoft.Expression.DesignModel
{
	/// <summary>
	/// A property key for a dependency property of a type.
	/// </summary>
	public sealed class DependencyPropertyReferenceStep : IPropertyKey, IEquatable<DependencyPropertyReferenceStep>
	{
		private Type _targetType;
		private DependencyProperty _dependencyProperty;

		private DependencyPropertyReferenceStep(Type targetType, DependencyProperty dependencyProperty)
		{
			_targetType = targetType;
			_dependencyProperty = dependencyProperty;
		}

		/// <summary>The key for a dependency property used on a type of a project.</summary>
		public static DependencyPropertyReferenceStep GetReferenceStep(object projectContext, Type targetType, DependencyProperty dependencyProperty)
		{
			if (dependencyProperty == null)
				throw new ArgumentNullException("dependencyProperty");
			return new DependencyPropertyReferenceStep(targetType, dependencyProperty);
		}

		public string Name
		{
			get { return _dependencyProperty.Name; }
		}

		public DependencyProperty DependencyProperty
		{
			get { return _dependencyProperty; }
		}

		public void SetValue(object target, object value)
		{
			((DependencyObject)target).SetValue(_dependencyProperty, value);
		}

		public bool Equals(DependencyPropertyReferenceStep other)
		{
			return other != null && other._dependencyProperty == _dependencyProperty;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as DependencyPropertyReferenceStep);
		}

		public override int GetHashCode()
		{
			return _dependencyProperty.GetHashCode();
		}
	}
}
