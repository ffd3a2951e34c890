/*
 * Declares shared types with no behavior of their own: an enumeration of time units, an interface
 * for a host that holds groups of framework elements, a pointer-action enumeration, a layout
 * interface that works against such a host, and an interface that exposes a layout-change event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using C1.Util.Localization;

namespace C1.WPF.C1Schedule
{
	/// <summary>
	/// Members run from the finest unit to the coarsest, so their underlying values 0 through 6
	/// rise with unit size.
	/// </summary>
	public enum TimePartsEnum
	{
		Tick,
		Millisecond,
		Second,
		Minute,
		Hour,
		Day,
		Week
	}

	internal interface ICoverHost
	{
		object Owner { get; }

		string Name { get; }

		UIElement HostElement { get; }

		void ApplyElementGroups(IList<KeyValuePair<object, IList<FrameworkElement>>> groups);

		void AddElements(object key, IList<FrameworkElement> elements);

		CoveredElementsCollection CoveredElements { get; }

		IList GetElementItems();

		void Reset();

		void Merge(object key, ICoverHost first, ICoverHost second);

		bool Covers(FrameworkElement element);

		void Invalidate();

		void Refresh();

		List<FrameworkElement> ElementList { get; }
	}
	/// <summary>
	/// Values passed as the action argument of ICoverLayout.HandlePointer.
	/// </summary>
	internal enum PointerAction
	{
		Press,
		Release,
		Move,
		Cancel
	}
	/// <summary>
	/// Most members take the ICoverHost they act on as their first argument.
	/// </summary>
	internal interface ICoverLayout
	{
		void Initialize(ICoverHost host);

		void Attach(ICoverHost host);

		object CreateCover(ICoverHost host, object item, ICollection<FrameworkElement> elements);

		DataTemplate CreateTemplate(CoverElementChunk chunk);

		void Detach(ICoverHost host);

		void HandlePointer(ICoverHost host, object item, PointerAction action, Point position, bool handled);

		bool HitTest(Point position);

		void Arrange(object item);
	}
	internal interface ILayoutObserver
	{
		event EventHandler LayoutChanged;
	}
}
