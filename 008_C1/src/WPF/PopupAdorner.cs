using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;


namespace C1.WPF
{
	/// <summary>
	/// Represents a helper class that renders a small user control on the top of some Control.
	/// </summary>
	/// <remarks>PopupAdorner allows a user to implement user interface features without actually creating these features in the control that needs them.</remarks>
	internal sealed class PopupAdorner : Adorner
	{
		/// <summary>
		/// The hosting Popup of the window and this adorner's only visual child; null once removed.
		/// </summary>
		FrameworkElement _popup;
		DependencyProperty _property;
		PopupWindow _popupWindow;

		#region Construction/Destruction
		/// <param name="content">The user control that should be adorned.</param>
		/// <param name="popup">The object (usually a string) which should appear in PopupWindow.Content.</param>
		/// <param name="adornedControlProperty">The <see cref="DependencyProperty"/> to set to the active PopupAdorner when it has been created.</param>
		/// <param name="placement">The placement.</param>
		/// <remarks>
		/// This constructor initializes a new instance of the <see cref="PopupAdorner"/> class. <para/>
		/// The user control "popup" (represented by an instance of <see cref="PopupWindow"/>) will appear on the top of the "content" specified according to the specified "placement", without title bar.
		/// </remarks>
		public PopupAdorner(UIElement content, object popup, DependencyProperty adornedControlProperty, PlacementMode placement)
			: this(content, popup, adornedControlProperty, null, null, false, placement)
		{ }
		#endregion Construction/Destruction


		/// <param name="content">The user control that should be adorned.</param>
		/// <param name="popup">The object (usually a string) which should appear in PopupWindow.Content.</param>
		/// <param name="adornedControlProperty">The <see cref="DependencyProperty"/> to set to the active PopupAdorner when it has been created.</param>
		/// <param name="title">The text that should appear in the popup's title bar.</param>
		/// <param name="icon">The image that should appear in the popup's title bar.</param>
		/// <param name="canBeResized">Indicates whether the popup can be resized by the user.</param>
		/// <param name="placement">The placement.</param>
		/// <remarks>
		/// This constructor initializes a new instance of the <see cref="PopupAdorner"/> class. <para/>
		/// An "popup" (represented by an instance of <see cref="PopupWindow"/>) will appear on the top of the "content" specified according to the specified "placement".<para/>
		/// If the "title" parameter is set to "null", the popup's title bar (earlier known asun "caption" bar) will not appear.<para/>
		/// If the "icon" parameter is set to "null", the popup's icon will not appear (even if the "title" parameter is not null).<para/>
		/// </remarks>
		public PopupAdorner(UIElement content, object popup, DependencyProperty adornedControlProperty,
			string title, ImageSource icon, bool canBeResized, PlacementMode placement)
			: base(content)
		{
			AdornerLayer layer = AdornerLayer.GetAdornerLayer((UIElement)content);

			// Without an adorner layer, construction stops here. No popup window is created and
			// nothing is added to a layer.
			if (layer == null)
				return;

			_property = adornedControlProperty;

			_popupWindow = new PopupWindow();
			_popupWindow.PlacementTarget = content;
			_popupWindow.Placement = placement;
			_popupWindow.Content = popup;

			if (!string.IsNullOrEmpty(title))
				_popupWindow.Title = title;

			if (icon != null)
				_popupWindow.Icon = icon;

			_popupWindow.Sizable = canBeResized;
			// Must come before reading ParentPopup, since setting IsOpen to true is what creates
			// the popup.
			_popupWindow.IsOpen = true;

			_popupWindow.Closed += new RoutedEventHandler(OnPopupClosed);

			_popup = _popupWindow.ParentPopup;

			// Makes the popup a visual child so VisualChildrenCount and GetVisualChild report it
			// and layout reaches it.
			AddVisualChild(_popup);
			// The adorner is added to the layer only after the popup is in place, because
			// measuring reads _popup.
			layer.Add(this);

			//register the instance on the dependency property
			if (adornedControlProperty != null)
				content.SetValue(adornedControlProperty, this);
		}

		#region Object Model
		/// <summary>
		/// A method that returns the <see cref="PopupWindow"/> instance created by the class 
		/// and renders it on the top of the Control adorned, <see cref="UIElement"/>.
		/// </summary>
		/// <returns>A <see cref="PopupWindow"/> instance.</returns>
		/// <remarks>The PopupWindow instance is defined in <see cref="PopupWindow"/></remarks>
		public PopupWindow GetPopupWindow()
		{
			return _popupWindow;
		}
		#endregion Object Model


		#region Methods
		/// <summary>
		/// A method that hides the popup of the PopupAdorner.
		/// </summary>
		public void ClosePopup()
		{
			((Popup)_popup).IsOpen = false;
		}
		#endregion Methods

		#region Event Handlers
		void OnPopupClosed(object sender, RoutedEventArgs e)
		{
		  var popupWindow = sender as PopupWindow;
		  if (popupWindow == null || popupWindow.PlacementTarget == null)
		    return;
		  
		  // Detaches itself so a second Closed does not repeat the teardown.
		  popupWindow.Closed -= new RoutedEventHandler(OnPopupClosed);
			if (_property != null)
			{
				// Removes whichever adorner is registered on the target under _property, not
				// necessarily this one. An unset value yields null, and nothing is removed.
				PopupAdorner adorn = popupWindow.PlacementTarget.ReadLocalValue(_property) as PopupAdorner;
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(popupWindow.PlacementTarget);

				if (adorn != null && layer != null)
				{
					adorn.RemoveVisualChild(adorn._popup);
					adorn._popup = null;
					layer.Remove(adorn);
					popupWindow.PlacementTarget.ClearValue(_property);
				}
			}
			else
			{
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(popupWindow.PlacementTarget);
				if (layer != null && _popup != null)
				{
					Remove();
					layer.Remove(this);
				}
			}

			// Redraws the target after the adorner is gone so no trace of the popup is left.
			popupWindow.PlacementTarget.InvalidateVisual();
		}

		#endregion

		#region Override
		/// <summary>
		/// When overridden in a derived class, positions child elements and determines a size for a System.Windows.FrameworkElement derived class.
		/// </summary>
		/// <param name="size">
		/// The final area within the parent that this object should use to arrange itself
		/// and its children.
		/// </param>
		/// <returns>
		/// The actual size that is used after the element is arranged in layout.
		/// </returns>
		protected override Size ArrangeOverride(Size size)
		{
			Size output = base.ArrangeOverride(size);

			if (_popup != null)
			{
				// The popup is arranged at the adorner's origin with the adorner's full arranged
				// size.
				_popup.Arrange(new Rect(new Point(0.0, 0.0), output));
			}

			return output;
		}

		/// <summary>
		/// Removes the popup from the visual children of the adorner.
		/// </summary>
		private void Remove()
		{
			RemoveVisualChild(_popup);
			_popup = null;
		}

		/// <summary>
		/// Returns the child at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the child element in the collection.</param>
		/// <returns>
		/// The child element at the specified index value.
		/// </returns>
		protected override Visual GetVisualChild(int index)
		{
			// Only index 0 is valid, and only while the popup is still a child.
			if (_popup == null || index != 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			return _popup;
		}

		/// <summary>
		/// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the System.Windows.FrameworkElement-derived class.
		/// </summary>
		/// <param name="constraint">An upper limit System.Windows.Size that should not be exceeded.</param>
		/// <returns>
		/// The System.Windows.Size that represents the size that is required to arrange
		/// child content.
		/// </returns>
		protected override Size MeasureOverride(Size constraint)
		{
			// Requires _popup to be set; the adorner's size is exactly the popup's desired size.
			_popup.Measure(constraint);
			return (_popup.DesiredSize);
		}

		/// <summary>
		/// Gets the number of visual child elements within this element.
		/// </summary>
		/// <returns>An integer that represents the number of visual child elements for this element.</returns>
		protected override int VisualChildrenCount
		{
			get
			{
				// Only one element contained in the adorner
				if (_popup == null)
				{
					return 0;
				}

				return 1;
			}
		}
		#endregion
	}
}
