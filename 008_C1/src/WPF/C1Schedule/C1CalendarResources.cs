using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.C1Schedule
{
	/// <summary>
	/// Provides access to the resources used by the control.
	/// </summary>
	public abstract class ThemeResources
	{
		/// <summary>
		/// Determines the theme resources.
		/// </summary>
		public abstract void RefreshResources();

		#region Theme resources

		/// <summary>
		/// A detached element with no parent, used only for its resource lookup. TryFindResource on
		/// it searches application and system resources and returns null when nothing matches.
		/// </summary>
		private static readonly FrameworkElement _resProvider = new FrameworkElement();

		internal static object FindResource(object key)
		{
			return _resProvider.TryFindResource(key);
		}

		ResourceDictionary _theme;

		/// <summary>
		/// Gets or sets the theme resources.
		/// </summary>
		public virtual ResourceDictionary Theme
		{
			get
			{
				return _theme;
			}
			set
			{
				// The value is stored before RefreshResources runs, because derived lookups read
				// it through Theme.
				_theme = value;
				if (_theme != null)
				{
					foreach (DictionaryEntry item in _theme)
					{
						var itemValue = item.Value;
					}
				}

				// Every assignment re-reads all resources, even when the same dictionary is
				// assigned again.
				RefreshResources();
			}
		}

		internal object FindComponentResource(Type typeInTargetAssembly, string resourceId)
		{
			// ComponentResourceKey compares by type and id, so a new key instance matches the one
			// declared in the resources.
			var key = new ComponentResourceKey(typeInTargetAssembly, resourceId);
			return TryFindThemeResource(key);
		}

		/// <summary>
		/// Implementations return null when a key is not found, and FindComponentResource passes
		/// that null on.
		/// </summary>
		internal abstract object TryFindThemeResource(object key);

		#endregion

	}

	/// <summary>
	/// Represents an access to resources used by <see cref="C1Calendar"/>. Do not use directly.
	/// </summary>
	public class C1CalendarResources : ThemeResources
	{
		#region " static resources "

		static ResourceDictionary _Aero;

		/// <summary>
		/// Gets a resource dictionary for the Aero theme.
		/// </summary>
		public static ResourceDictionary Aero
		{
			get
			{
				// Only a found dictionary is cached. A null result, or a resource that is not a
				// ResourceDictionary, is looked up again on every access. The named theme
				// properties below follow the same rule.
				_Aero = _Aero ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Aero.NormalColor")) as ResourceDictionary;
				return _Aero;
			}
		}

		static ResourceDictionary _WindowsXPBlue;

		/// <summary>
		/// Gets a resource dictionary for the WindowsXP Blue theme.
		/// </summary>
		public static ResourceDictionary WindowsXPBlue
		{
			get
			{
				_WindowsXPBlue = _WindowsXPBlue ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Luna.NormalColor")) as ResourceDictionary;
				return _WindowsXPBlue;
			}
		}

		static ResourceDictionary _WindowsXPOlive;

		/// <summary>
		/// Gets a resource dictionary for the WindowsXP Olive theme.
		/// </summary>
		public static ResourceDictionary WindowsXPOlive
		{
			get
			{
				_WindowsXPOlive = _WindowsXPOlive ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Luna.HomeStead")) as ResourceDictionary;
				return _WindowsXPOlive;
			}
		}

		static ResourceDictionary _WindowsXPSilver;

		/// <summary>
		/// Gets a resource dictionary for the WindowsXP Silver theme.
		/// </summary>
		public static ResourceDictionary WindowsXPSilver
		{
			get
			{
				_WindowsXPSilver = _WindowsXPSilver ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Luna.Metallic")) as ResourceDictionary;
				return _WindowsXPSilver;
			}
		}

		static ResourceDictionary _Royale;

		/// <summary>
		/// Gets a resource dictionary for the Royale theme.
		/// </summary>
		public static ResourceDictionary Royale
		{
			get
			{
				_Royale = _Royale ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Royale.NormalColor")) as ResourceDictionary;
				return _Royale;
			}
		}

		static ResourceDictionary _Classic;

		/// <summary>
		/// Gets a resource dictionary for the Classic theme.
		/// </summary>
		public static ResourceDictionary Classic
		{
			get
			{
				_Classic = _Classic ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Classic")) as ResourceDictionary;
				return _Classic;
			}
		}

		static ResourceDictionary _Office2007Blue;

		/// <summary>
		/// Gets a resource dictionary for the Office2007 Blue theme.
		/// </summary>
		public static ResourceDictionary Office2007Blue
		{
			get
			{
				_Office2007Blue = _Office2007Blue ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Office2007.Blue")) as ResourceDictionary;
				return _Office2007Blue;
			}
		}

		static ResourceDictionary _Office2007Black;

		/// <summary>
		/// Gets a resource dictionary for the Office2007 Black theme.
		/// </summary>
		public static ResourceDictionary Office2007Black
		{
			get
			{
				_Office2007Black = _Office2007Black ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Office2007.Black")) as ResourceDictionary;
				return _Office2007Black;
			}
		}

		static ResourceDictionary _Office2007Silver;

		/// <summary>
		/// Gets a resource dictionary for the Office2007 Silver theme.
		/// </summary>
		public static ResourceDictionary Office2007Silver
		{
			get
			{
				_Office2007Silver = _Office2007Silver ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Office2007.Silver")) as ResourceDictionary;
				return _Office2007Silver;
			}
		}

		static ResourceDictionary _MediaPlayer;

		/// <summary>
		/// Gets a resource dictionary for the Silverlight media player theme.
		/// </summary>
		public static ResourceDictionary MediaPlayer
		{
			get
			{
				_MediaPlayer = _MediaPlayer ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "MediaPlayer")) as ResourceDictionary;
				return _MediaPlayer;
			}
		}

		static ResourceDictionary _DuskBlue;

		/// <summary>
		/// Gets a resource dictionary for the DuskBlue theme.
		/// </summary>
		public static ResourceDictionary DuskBlue
		{
			get
			{
				_DuskBlue = _DuskBlue ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Dusk.Blue")) as ResourceDictionary;
				return _DuskBlue;
			}
		}

		static ResourceDictionary _DuskGreen;

		/// <summary>
		/// Gets a resource dictionary for the DuskGreen theme.
		/// </summary>
		public static ResourceDictionary DuskGreen
		{
			get
			{
				_DuskGreen = _DuskGreen ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Dusk.Green")) as ResourceDictionary;
				return _DuskGreen;
			}
		}

		static ResourceDictionary _Vista;

		/// <summary>
		/// Gets a resource dictionary for the Vista theme.
		/// </summary>
		public static ResourceDictionary Vista
		{
			get
			{
				_Vista = _Vista ?? FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Vista")) as ResourceDictionary;
				return _Vista;
			}
		}

		/// <summary>
		/// Gets a resource dictionary for SystemColors theme (legacy).
		/// </summary>
		public static readonly ResourceDictionary ClassicSystemColors = FindResource(new ComponentResourceKey(typeof(C1CalendarBase), "Classic.SystemColors")) as ResourceDictionary;
		#endregion

		static C1CalendarResources()
		{
			// Static field initializers run before this body, so ClassicSystemColors already holds
			// its lookup result here.
			defaultTheme = ClassicSystemColors;
		}

		/// <summary>
		/// The fallback theme for a null Theme and the last lookup source. It holds whatever the
		/// Classic.SystemColors lookup returned, which may be null.
		/// </summary>
		internal static ResourceDictionary defaultTheme;

		/// <summary>
		/// Initialized a new instance of <see cref="C1CalendarResources"/> class.
		/// </summary>
		public C1CalendarResources()
		{
			// The Theme setter already calls RefreshResources through the base setter.
			Theme = defaultTheme;
			RefreshResources();
		}



		/// <summary>
		/// Determines the resources of the calendar.
		/// </summary>
		public override void RefreshResources()
		{
			// Each value is cast with as, so a missing resource or one of the wrong type leaves
			// that property null. Month resources are keyed on C1MultiMonthCalendar and the rest
			// on C1CalendarBase. The key type must match the one used where the resource is
			// declared.
			_MonthCalendarStyle = FindComponentResource(typeof(C1MultiMonthCalendar), "MonthCalendarStyle") as Style;
			_MonthSlotStyle = FindComponentResource(typeof(C1MultiMonthCalendar), "MonthSlotStyle") as Style;
			_MonthsPanel = FindComponentResource(typeof(C1MultiMonthCalendar), "MonthsPanel") as ItemsPanelTemplate;

			_DaySlotStyle = FindComponentResource(typeof(C1CalendarBase), "DaySlotStyle") as Style;
			_DayOfWeekSlotStyle = FindComponentResource(typeof(C1CalendarBase), "DayOfWeekSlotStyle") as Style;
			_CommandPanelTemplate = FindComponentResource(typeof(C1CalendarBase), "CommandPanelTemplate") as DataTemplate;
			_DaysPanel = FindComponentResource(typeof(C1CalendarBase), "DaysPanel") as ItemsPanelTemplate;
			_DaySlotTemplate = FindComponentResource(typeof(C1CalendarBase), "DaySlotTemplate") as DataTemplate;			
			_DaysOfWeekPanel = FindComponentResource(typeof(C1CalendarBase), "DaysOfWeekPanel") as ItemsPanelTemplate;
			_DayOfWeekSlotTemplate = FindComponentResource(typeof(C1CalendarBase), "DayOfWeekSlotTemplate") as DataTemplate;
		}

		/// <summary>
		/// Gets or sets a theme resource dictionary used by <see cref="C1CalendarBase"/>.
		/// </summary>
		public override ResourceDictionary Theme
		{
			get
			{
				return base.Theme;
			}
			set
			{
				// A null theme is replaced with the default theme, so Theme never returns null
				// after being set. The flag records that the user gave no theme.
				if (value == null)
				{
					value = defaultTheme;
					_emptyTheme = true;
				}
				else
				{
					_emptyTheme = false;
				}

				// The flag must be set before this call, because the base setter calls
				// RefreshResources, which reads it through TryFindThemeResource.
				base.Theme = value;
			}
		}

		/// <summary>
		/// True only while Theme holds the default because null was assigned.
		/// </summary>
		bool _emptyTheme;

		/// <summary>
		/// Tries to find a resource in the theme.
		/// </summary>
		/// <param name="key">The key of the resource.</param>
		/// <returns>Found object or null.</returns>
		internal override object TryFindThemeResource(object key)
		{
			object value = null;

			// When no theme was assigned, the default theme is skipped at this stage. Application
			// resources can then override the defaults, which are used only as the last fallback.
			if (!_emptyTheme)
			{
				// A ResourceDictionary indexer returns null for a missing key, so a partial theme
				// falls through to the later sources.
				value = Theme[key];
			}

			// Resources are looked up in order: the assigned theme, then application and system
			// resources, then the default theme. A key found in an earlier source hides the same
			// key in later ones.
			return value ?? FindResource(key) ?? (defaultTheme != null ? defaultTheme[key] : null);
		}


		#region Properties

		Style _DaySlotStyle;

		/// <summary>
		/// Gets a style applied to the <see cref="C1Day"/>.
		/// </summary>
		public Style DaySlotStyle
		{
			get
			{
				return _DaySlotStyle;
			}
		}

		Style _DayOfWeekSlotStyle;

		/// <summary>
		/// Gets a style applied to the <see cref="C1DayOfWeek"/>.
		/// </summary>
		public Style DayOfWeekSlotStyle
		{
			get
			{
				return _DayOfWeekSlotStyle;
			}
		}

		DataTemplate _CommandPanelTemplate;

		/// <summary>
		/// Gets a template used to create and initialize visuals representing command panel part of the <see cref="C1CalendarBase"/>.
		/// </summary>
		public DataTemplate CommandPanelTemplate
		{
			get
			{
				return _CommandPanelTemplate;
			}
		}

		ItemsPanelTemplate _DaysPanel;

		/// <summary>
		/// Gets a panel that is used to hold <see cref="C1Day"/> visuals.
		/// </summary>
		public ItemsPanelTemplate DaysPanel
		{
			get
			{
				return _DaysPanel;
			}
		}

		DataTemplate _DaySlotTemplate;

		/// <summary>
		/// Gets a template used to create and initialize visuals representing days.
		/// </summary>
		public DataTemplate DaySlotTemplate
		{
			get
			{
				return _DaySlotTemplate;
			}
		}

		ItemsPanelTemplate _DaysOfWeekPanel;

		/// <summary>
		/// Gets a panel that is used to hold days of week header visuals.
		/// </summary>
		public ItemsPanelTemplate DaysOfWeekPanel
		{
			get
			{
				return _DaysOfWeekPanel;
			}
		}

		DataTemplate _DayOfWeekSlotTemplate;

		/// <summary>
		/// Gets a template used to create and initialize column headers.
		/// </summary>
		public DataTemplate DayOfWeekSlotTemplate
		{
			get
			{
				return _DayOfWeekSlotTemplate;
			}
		}

		Style _MonthCalendarStyle;

		/// <summary>
		/// Gets a style applied to the <see cref="C1MonthCalendar"/>.
		/// </summary>
		public Style MonthCalendarStyle
		{
			get
			{
				return _MonthCalendarStyle;
			}
		}

		Style _MonthSlotStyle;

		/// <summary>
		/// Gets a style applied to the <see cref="MonthSlot"/>.
		/// </summary>
		public Style MonthSlotStyle
		{
			get
			{
				return _MonthSlotStyle;
			}
		}

		ItemsPanelTemplate _MonthsPanel;

		/// <summary>
		/// Gets a panel that is used to hold <see cref="C1MonthCalendar"/> visuals of the <see cref="C1MultiMonthCalendar"/>.
		/// </summary>
		public ItemsPanelTemplate MonthsPanel
		{
			get
			{
				return _MonthsPanel;
			}
		}
		#endregion
	}
}
