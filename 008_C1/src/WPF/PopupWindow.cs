using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SWM = System.Windows.Media;
using SWC = System.Windows.Controls;
using SWIM = System.Windows.Media.Imaging;

namespace C1.WPF
{
	/// <summary>
	/// Represents a Popup dialog box that can be hosted in other applications.
	/// </summary>
	internal partial class PopupWindow : ContentControl
	{
		#region ** fields
		/// <summary>
		/// Null until IsOpen first becomes true. After that it is reused for every later open.
		/// </summary>
		private Popup _parentPopup;

		/// <summary>
		/// Both positions are relative to PlacementTarget, the same frame the offsets are measured
		/// in.
		/// </summary>
		private Point _currentMousePosition;
		private Point _initialMousePosition;
		/// <summary>
		/// Guards StartDragging and FinishDragging so the Rendering handler and mouse capture are
		/// added and removed only once.
		/// </summary>
		private bool _drag;
		private Border _header;
		private ScrollViewer _viewer;
		#endregion

		#region ** events
		/// <summary>
		/// Occurs when the popup window is closed.
		/// </summary>
		public event RoutedEventHandler Closed
		{
			add
			{
				AddHandler(ClosedEvent, value);
			}
			remove
			{
				RemoveHandler(ClosedEvent, value);
			}
		}

		/// <summary>
		/// Occurs when the popup window is opened.
		/// </summary>
		public event RoutedEventHandler Opened
		{
			add
			{
				AddHandler(OpenedEvent, value);
			}
			remove
			{
				RemoveHandler(OpenedEvent, value);
			}
		}
		#endregion

		static PopupWindow()
		{
			ClosedEvent = EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupWindow));
			OpenedEvent = EventManager.RegisterRoutedEvent("Opened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupWindow));

			SizableProperty = DependencyProperty.Register("Sizable", typeof(bool), typeof(PopupWindow), new FrameworkPropertyMetadata(false));
			// Title and Icon reuse the Window properties, and the placement properties reuse the
			// Popup ones. Popup.CreateRootPopup binds a root popup to the child's properties of
			// these owners, so setting them here drives the hosting popup.
			TitleProperty = Window.TitleProperty.AddOwner(typeof(PopupWindow));
			IconProperty = Window.IconProperty.AddOwner(typeof(PopupWindow), new FrameworkPropertyMetadata(null, OnIconChanged));

			CustomPopupPlacementCallbackProperty = Popup.CustomPopupPlacementCallbackProperty.AddOwner(typeof(PopupWindow));
			HorizontalOffsetProperty = Popup.HorizontalOffsetProperty.AddOwner(typeof(PopupWindow), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
			// Binds two-way by default, so a bound source sees the value when the popup is closed
			// through its binding.
			IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(PopupWindow),
				new FrameworkPropertyMetadata(false,
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				OnIsOpenChanged));
			PlacementProperty = Popup.PlacementProperty.AddOwner(typeof(PopupWindow), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
			PlacementRectangleProperty = Popup.PlacementRectangleProperty.AddOwner(typeof(PopupWindow), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

			PlacementTargetProperty = Popup.PlacementTargetProperty.AddOwner(typeof(PopupWindow), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
			VerticalOffsetProperty = Popup.VerticalOffsetProperty.AddOwner(typeof(PopupWindow), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

			// Close is handled for every instance; its can-execute handler always allows it.
			CommandManager.RegisterClassCommandBinding(typeof(PopupWindow),
				new CommandBinding(ApplicationCommands.Close, OnCommand, OnCanExecuteCommand));
		}

		#region ** ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="T:PopupWindow"/> class.
		/// </summary>
		public PopupWindow()
		{
			InitializeComponent();
			// Focus() is called on open, on header clicks and while resizing, so no focus
			// rectangle is drawn.
			FocusVisualStyle = null;
		}
		#endregion
  
		#region ** object model
		/// <summary>
		/// Identifies the <see cref="Closed"/> routed event.
		/// </summary>
		public static readonly RoutedEvent ClosedEvent;

		/// <summary>
		/// Identifies the <see cref="Opened"/> routed event.
		/// </summary>
		public static readonly RoutedEvent OpenedEvent;

		/// <summary>
		/// A dependency property that specifies whether dialog size can be changed.
		/// </summary>
		/// <remarks>
		/// The <see cref="T:PopupWindow" />'s <see
		/// cref="PopupWindow.Sizable"/> property specifies whether the dialog
		/// winods size canbe changed..
		/// </remarks>
		/// <value>true if dialog size can be changed; false otherwise.</value>
		public static readonly DependencyProperty SizableProperty;

		/// <summary>
		/// A dependency property that specifies the text window's title area.
		/// </summary>
		/// <remarks>
		/// The <see cref="T:PopupWindow" />'s <see
		/// cref="PopupWindow.Title"/> property specifies the text window's
		/// title area.
		/// </remarks>
		/// <value>The default value of the <see cref="Title" /> property is <b>null</b>.</value>
		public static readonly DependencyProperty TitleProperty;

		/// <summary>
		/// A dependency property that specifies the image window's title area .
		/// </summary>
		/// <remarks>
		/// The <see cref="T:PopupWindow" />'s <see
		/// cref="PopupWindow.Icon"/> property specifies the image window's
		/// title area.
		/// </remarks>
		/// <value>The default value of the <see cref="Icon" /> property is <b>null</b>.</value>
		/// <seealso cref="Title"/>
		public static readonly DependencyProperty IconProperty;

		/// <summary>
		/// A dependency property that specifies the custom callback method that is used to position a popup.
		/// </summary>
		/// <value>The default value of the <see cref="CustomPopupPlacementCallback" /> property is null.</value>
		public static readonly DependencyProperty CustomPopupPlacementCallbackProperty;

		/// <summary>
		/// A dependency property that specifies the horizontal offset from the position defined by the PopupWindow's <see
		/// cref="Placement"/> and <see
		/// cref="PlacementTarget"/> properties.
		/// </summary>
		public static readonly DependencyProperty HorizontalOffsetProperty;

		/// <summary>
		/// A dependency property that specifies whether dialog is displayed or hidden.
		/// </summary>
		/// <remarks>
		/// The <see cref="T:PopupWindow" />'s <see
		/// cref="PopupWindow.IsOpen"/> property specifies whether a <see cref="T:PopupWindow" />
		/// dialog is displayed or hidden.
		/// </remarks>
		/// <value>true if dialog is opened; false otherwise.</value>
		public static readonly DependencyProperty IsOpenProperty;

		/// <summary>
		/// A dependency property that specifies the preferred location for a PopupWindow to open.
		/// The preferred position can be specified in ways (PlacementMode).
		/// </summary>
		/// <value>The default value of Placement is <b>System.Windows.Controls.Primitives.PlacementMode.Bottom</b>.</value>
		public static readonly DependencyProperty PlacementProperty;

		/// <summary>
		/// A dependency property that specifies the rectangle relative to which the popup is positioned.
		/// </summary>
		public static readonly DependencyProperty PlacementRectangleProperty;

		/// <summary>
		/// A dependency property that specifies the element that the Popup is positioned relative to.
		/// </summary>
		/// <value>The default is <b>null</b>.</value>
		/// <remarks>The PlacementTarget property specifies the element that the Popup is positioned relative to.
		/// The “target” element must be part of the visual tree; otherwise, the Popup is positioned relative to the application's top-level window.
		/// </remarks>
		public static readonly DependencyProperty PlacementTargetProperty;

		/// <summary>
		/// A dependency property that specifies the vertical offset from the position defined by the PopupWindow's
		/// Placement and PlacementTarget properties.
		/// </summary>
		public static readonly DependencyProperty VerticalOffsetProperty;

		/// <summary>
		/// Gets the <see cref="Popup"/> that hosts the dialog.
		/// </summary>
		public Popup ParentPopup
		{
			get
			{
				return _parentPopup;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the dialog can be resized.
		/// </summary>
		/// <remarks>
		/// By default, the dialog is considered to be not Sizable until the <see
		/// cref="Sizable"/> property is explicitly set to <c>true</c>.
		/// If the <see cref="Sizable"/> property is set to <c>false</c>, the dialog
		/// can not be resized beyond the size of its content.
		/// </remarks>
		/// <value>
		/// true if dialog can be resized; false otherwise.
		/// </value>
		public bool Sizable
		{
			get
			{
				return (bool)GetValue(SizableProperty);
			}
			set
			{
				SetValue(SizableProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether a dialog is displayed or hidden.
		/// </summary>
		/// <remarks>
		/// By default, the dialog is considered to be not open until the <see
		/// cref="IsOpen"/> property is explicitly set to <c>true</c>.
		/// If the <see cref="IsOpen"/> property is set to <c>true</c>, the user will
		/// be able to see the hit dialog.
		/// </remarks>
		/// <value>
		/// true if dialog is opened; false otherwise.
		/// </value>
		public bool IsOpen
		{
			get
			{
				return (bool)GetValue(IsOpenProperty);
			}
			set
			{
				SetValue(IsOpenProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the text of the PopupWindow.
		/// </summary>
		/// <value> The title of dialog window (located at dialog).</value>
		public string Title
		{
			get
			{
				return (string)GetValue(TitleProperty);
			}
			set
			{
				SetValue(TitleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the image of the PopupWindow.
		/// </summary>
		/// <value>
		/// The Icon of dialog window (located at dialog).
		/// </value>
		/// <seealso cref="Title"/>
		public ImageSource Icon
		{
			get
			{
				return (ImageSource)GetValue(IconProperty);
			}
			set
			{
				SetValue(IconProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a custom method that controls how the dialog popup is positioned when `is displayed.
		/// </summary>
		/// <value>
		/// The <see cref="CustomPopupPlacementCallback"/> property specifies a custom method that controls how the popup window is positioned when it is displayed.
		/// </value>
		public CustomPopupPlacementCallback CustomPopupPlacementCallback
		{
			get
			{
				return (CustomPopupPlacementCallback)GetValue(CustomPopupPlacementCallbackProperty);
			}
			set
			{
				SetValue(CustomPopupPlacementCallbackProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the horizontal offset measured in device-independent pixels.
		/// </summary>
		/// <remarks>
		/// To control the offset or placement of dialog,  should be represented offset in Device Independent Pixels by the dialog position.
		/// </remarks>
		/// <value>The offset value from the dialog position.</value>
		/// <seealso cref="VerticalOffset"/>
		public double HorizontalOffset
		{
			get
			{
				return (double)GetValue(HorizontalOffsetProperty);
			}
			set
			{
				SetValue(HorizontalOffsetProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the preferred position of the dialog with respect to the specified PlacementTarget.
		/// </summary>
		/// <value>
		/// The default value of Placement is <b>PlacementMode.Bottom</b>.
		/// </value>
		/// <seealso cref="PlacementTarget"/>
		/// <seealso cref="CustomPopupPlacementCallback"/>
		public PlacementMode Placement
		{
			get
			{
				return (PlacementMode)GetValue(PlacementProperty);
			}
			set
			{
				SetValue(PlacementProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the rectangle relative to which the dialog is positioned.
		/// </summary>
		public Rect PlacementRectangle
		{
			get
			{
				return (Rect)GetValue(PlacementRectangleProperty);
			}
			set
			{
				SetValue(PlacementRectangleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the element that the Popup is positioned relative to.
		/// </summary>
		/// <remarks>
		/// The <see cref="PlacementTarget"/> specifies the element that the Popup is positioned relative to.
		/// </remarks>
		public UIElement PlacementTarget
		{
			get
			{
				return (UIElement)GetValue(PlacementTargetProperty);
			}
			set
			{
				SetValue(PlacementTargetProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the vertical offset measured in device-independent pixels for the dialog.
		/// </summary>
		public double VerticalOffset
		{
			get
			{
				return (double)GetValue(VerticalOffsetProperty);
			}
			set
			{
				SetValue(VerticalOffsetProperty, value);
			}
		}
		#endregion

		#region ** public methods
		/// <summary>
		/// Closes the popup.
		/// </summary>
		/// <remarks>Hides the content of current popup and raises a <see cref="PopupWindow.ClosedEvent"/> event.</remarks>
		public void Close()
		{
			// The popup must have been opened at least once, because ParentPopup is null until
			// then.
			ParentPopup.IsOpen = false;
		}
		#endregion

		#region ** private methods
		private ScrollViewer Viewer
		{
			get
			{
				// Valid only after the template is applied; the lookup result is cached.
				_viewer = _viewer ?? (ScrollViewer)Template.FindName("viewer", this);
				return _viewer;
			}
		}

		private void HookupParentPopup()
		{
			_parentPopup = new Popup();
			_parentPopup.AllowsTransparency = false;
			_parentPopup.Opened += new EventHandler(OnPopupOpened);
			_parentPopup.Closed += new EventHandler(OnPopupClosed);
			// Makes this control the popup's child and links the popup's placement and IsOpen to
			// this control.
			Popup.CreateRootPopup(_parentPopup, this);
		}

		private void StartDragging()
		{
			if (!_drag)
			{
				_drag = true;
				CaptureMouse();
				// Offsets are applied once per rendered frame instead of on every mouse move.
				CompositionTarget.Rendering += new EventHandler(CompositionTargetRendering);
			}
		}

		private void FinishDragging()
		{
			if (_drag)
			{
				// A new delegate for the same target and method compares equal, so this removes
				// the handler added in StartDragging.
				CompositionTarget.Rendering -= new EventHandler(CompositionTargetRendering);
				ReleaseMouseCapture();
				_drag = false;
			}
		}

		#endregion
  
		#region ** overrides
		/// <summary>
		/// Raises the <see cref="Opened"/> event.
		/// </summary>
		/// <param name="e"><see cref="RoutedEventArgs"/> that contains event data.</param>
		protected virtual void OnOpened(RoutedEventArgs e)
		{
			// Template parts exist only after the template is applied, so the header is looked up
			// and hooked on the first open only.
			if (_header == null)
			{
				_header = (Border)Template.FindName("header", this);
				_header.MouseLeftButtonDown += new MouseButtonEventHandler(_header_MouseLeftButtonDown);
				_header.MouseMove += new MouseEventHandler(_header_MouseMove);
			}

			// When content overflows, the current size becomes an explicit Width and Height 2 less
			// than the actual size. The popup then stops sizing to its content and scrolls
			// instead.
			if (Viewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible || Viewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
			{
				this.Height = this.ActualHeight - 2;
				this.Width = this.ActualWidth - 2;
			}
			RaiseEvent(e);
			Focus();
		}


		void _header_MouseMove(object sender, MouseEventArgs e)
		{
			// Dragging starts only on a move with the left button held, so a plain click on the
			// header only focuses.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				StartDragging();
				_currentMousePosition = e.GetPosition(PlacementTarget);
			}
		}

		void _header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Focus();
			// Resets the baseline on each press so the first rendered frame moves by zero.
			_currentMousePosition = e.GetPosition(PlacementTarget);
			_initialMousePosition = _currentMousePosition;
		}

		/// <summary>
		/// Raises the <see cref="Closed"/> event.
		/// </summary>
		/// <param name="e"><see cref="RoutedEventArgs"/> that contains event data.</param>
		protected virtual void OnClosed(RoutedEventArgs e)
		{
			// Releases capture and the Rendering handler before listeners see Closed.
			FinishDragging();
			RaiseEvent(e);
		}

		/// <summary>
		/// Called before the <see cref="UIElement.MouseLeftButtonUp"/> event occurs.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			FinishDragging();
			base.OnMouseLeftButtonUp(e);
		}

		/// <summary>
		/// Called before the <see cref="UIElement.MouseLeave"/> event occurs.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			FinishDragging();
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Called before the <see cref="UIElement.MouseMove"/> event occurs.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_drag)
			{
				_currentMousePosition = e.GetPosition(PlacementTarget);
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		/// Raised when the keyboard focus for this element is lost.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnLostFocus(RoutedEventArgs e)
		{
			FinishDragging();
			base.OnLostFocus(e);
		}

		#endregion
  
		#region ** event handlers
		void CompositionTargetRendering(object sender, EventArgs e)
		{
			if (_drag)
			{
				// Only the change since the last frame is added. For example, a baseline of
				// (100,50) and a current position of (110,45) add +10 and -5, then the baseline
				// becomes (110,45).
				HorizontalOffset += _currentMousePosition.X - _initialMousePosition.X;
				VerticalOffset += _currentMousePosition.Y - _initialMousePosition.Y;
				_initialMousePosition = _currentMousePosition;
			}
		}

		void ResizeGrip_DragDelta(object sender, DragDeltaEventArgs e)
		{
			Focus();
			// Each DragDelta is handled on its own. A change of 5 pixels or less in both
			// directions is dropped, not accumulated.
			if (Math.Abs(e.VerticalChange) > 5 || Math.Abs(e.HorizontalChange) > 5)
			{
				double height = ActualHeight + e.VerticalChange;
				double width = ActualWidth + e.HorizontalChange;

				// The minimum of 90 by 60 is applied before the content cap, so a non-sizable
				// popup with small content can still end up smaller.
				height = height < 60 ? 60 : height;
				width = width < 90 ? 90 : width;

				if (!(this.Sizable))
				{
					//Adjust height to acual needed height of visible content.
					double ExtentHeight = Viewer.ExtentHeight + SystemParameters.CaptionHeight + 4;
					double ExtentWidth = Viewer.ExtentWidth + 4;

					// The cap is the content extent plus 4, plus the caption height vertically.
					// For example, an extent of 300 by 200 with an 18-pixel caption allows at most
					// 304 by 222.
					height = height > ExtentHeight ? ExtentHeight : height;
					width = width > ExtentWidth ? ExtentWidth : width;
				}

				Width = width;
				Height = height;
			}
		}
		#endregion
  
		#region ** change handlers
		static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PopupWindow popupWindow = (PopupWindow)d;
			// Only opening is handled here; closing goes through the popup's own IsOpen link.
			if ((bool) e.NewValue)
			{
				// create the ParentPopup here if it doesn't exist
				if (popupWindow._parentPopup == null)
				{
					popupWindow.HookupParentPopup();
				}
			}
		}

		#endregion
  
		#region ** popup event handlers
		void OnPopupClosed(object source, EventArgs e)
		{
			// raise the Closed event
			OnClosed(new RoutedEventArgs(ClosedEvent, this));
		}

		void OnPopupCouldClose(object sender, EventArgs e)
		{
			//The popup might closed by clicking on anothe popup.
			//We need to sink this state.
			IsOpen = false;
		}

		void OnPopupOpened(object source, EventArgs e)
		{
			// raise the Opened event
			OnOpened(new RoutedEventArgs(OpenedEvent, this));
		}
		#endregion
  
		#region ** static command handling methods
		static void OnCommand(object target, ExecutedRoutedEventArgs args)
		{
			PopupWindow popupWindow = (PopupWindow) target;
			if (args.Command == ApplicationCommands.Close)
			{
				popupWindow.IsOpen = false;
			}
		}

		static void OnCanExecuteCommand(object target, CanExecuteRoutedEventArgs args)
		{
			args.CanExecute = true;
		}
		#endregion
  
		#region ** static property change handling methods
		static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PopupWindow popupWindow = (PopupWindow)d;

			//Hide icon if Icon is not set.
			Image _icon = popupWindow.Template.FindName("icon", popupWindow) as Image;
			// Before the template is applied no icon is found, and this change is not shown.
			if (_icon != null)
			{
				_icon.Source = popupWindow.Icon;
				if (_icon.Source == null)
				{
					_icon.Visibility = Visibility.Collapsed;
				}
				else
				{
					_icon.Visibility = Visibility.Visible;
				}
			}
		}
		#endregion
	}
}
