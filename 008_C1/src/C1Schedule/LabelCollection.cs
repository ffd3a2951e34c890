/*
 * Holds the schedule's labels, filled with a fixed set of defaults, each with its own Guid, color
 * and localized text, plus a list type that copies labels for painting. The culture comes from the
 * owning storage's calendar info when the owner is a LabelStorage, and from the static
 * CalendarInfo.Culture otherwise. LoadDefaults builds the labels, and RefreshLabelTexts later
 * relocalizes them by finding each one through the same Guids.
 */
using System;
using C1.WPF.Localization;

namespace C1.C1Schedule
{
	/// <summary>
	/// The LabelCollection is used by <see cref="C1Schedule"/>.
	/// The collection contains labels that allow to describe the importance of an Appointment.
	/// </summary>
	public class LabelCollection: BaseCollection<Label>
	{
		/// <summary>
		/// Id of the 'None' label. The <see cref="Appointment.LabelId"/> property is referenced
		/// to this Id when the Appointment has no labels.
		/// </summary>
		static public readonly Guid NoneLabelId = new Guid("{D3F876F9-881B-478c-8594-4941B92D6424}");

		/// <summary>
		/// Set only when the owner passed to the constructor is a LabelStorage; the public
		/// parameterless constructor leaves it null.
		/// </summary>
		private LabelStorage _storage;

		/// <summary>
		/// Initializes a new instance of the LabelCollection class.
		/// </summary>
		public LabelCollection( ): this(null)
		{
		}
		
		/// <summary>
		/// Calls LoadDefaults, so every new collection starts filled with the default labels.
		/// </summary>
		internal LabelCollection(object owner)
			: base(owner)
		{
			_storage = owner as LabelStorage;
			LoadDefaults();
		}

		/// <summary>
		/// Fills the collection with default labels.
		/// </summary>
		public void LoadDefaults()
		{
			System.Globalization.CultureInfo culture;
			if (_storage == null)
			{
				culture = CalendarInfo.Culture;
			}
			else
			{
				culture = _storage.ScheduleStorage.Info.CultureInfo;
			}

			// Clearing first makes LoadDefaults replace the whole content, so labels added by a
			// caller are lost when it is called again.
			Clear();

			//the default labels are loaded for each culture to allow the localization
			Add(new Label(NoneLabelId, ColorHelper.FromUint(0xFFFFFFFF), C1Localizer.GetString("Labels", "None", "None", culture)));
			// The Guids and resource keys here must match those in RefreshLabelTexts, which finds
			// labels by Guid to update their text.
			Add(new Label(new Guid("{9EFA1881-A29D-461d-BC50-E8027B12DD4C}"), ColorHelper.FromUint(0xFFFFB6C1), C1Localizer.GetString("Labels", "Important", "Important", culture)));
			Add(new Label(new Guid("{DA09A26C-5AB3-460a-BD2C-E992B9E86E2B}"), ColorHelper.FromUint(0xFFB0C4DE), C1Localizer.GetString("Labels", "Business", "Business", culture)));
			Add(new Label(new Guid("{7669CE0F-888C-4c50-BB4C-52E592310DDB}"), ColorHelper.FromUint(0xFF9ACD32), C1Localizer.GetString("Labels", "Personal", "Personal", culture)));
			Add(new Label(new Guid("{BF0B75A3-031C-457a-9A21-6B0C095AF673}"), ColorHelper.FromUint(0xFFF5F5DC), C1Localizer.GetString("Labels", "Vacation", "Vacation", culture)));
			Add(new Label(new Guid("{002DFB0D-46D8-4b87-9B98-9B1D909B0249}"), ColorHelper.FromUint(0xFFFF7F50), C1Localizer.GetString("Labels", "Deadline", "Deadline", culture)));
			Add(new Label(new Guid("{622D42F6-B114-4118-959A-E057DDD5C87E}"), ColorHelper.FromUint(0xFFFFDEAD), C1Localizer.GetString("Labels", "MustAttend", "Must Attend", culture)));
			Add(new Label(new Guid("{4AF15A3D-5D2E-4a3d-A3A0-F889DD7D3CAF}"), ColorHelper.FromUint(0xFF00FFFF), C1Localizer.GetString("Labels", "TravelRequired", "Travel Required", culture)));
			Add(new Label(new Guid("{3AD374E6-D019-4dc8-BC80-3B40DF854F3B}"), ColorHelper.FromUint(0xFFEEE8AA), C1Localizer.GetString("Labels", "NeedsPreparation", "Needs Preparation", culture)));
			Add(new Label(new Guid("{DE9AEF44-72B3-4787-97B8-FB6BC4AFF6A0}"), ColorHelper.FromUint(0xFFDDA0DD), C1Localizer.GetString("Labels", "Birthday", "Birthday", culture)));
			Add(new Label(new Guid("{79DC5773-4DA2-465c-8CA0-A5842014D01A}"), ColorHelper.FromUint(0xFFB0E0E6), C1Localizer.GetString("Labels", "Anniversary", "Anniversary", culture)));
			Add(new Label(new Guid("{49A25D47-AFB1-4128-802C-371BFB18E65C}"), ColorHelper.FromUint(0xFFFFD700), C1Localizer.GetString("Labels", "PhoneCall", "Phone Call", culture)));
		}
		/// <summary>
		/// Performs label text localization. 
		/// The labels text is changed according to CalendarInfo.CultureInfo.
		/// </summary>
		internal void RefreshLabelTexts()
		{
			// Uses the same culture choice as LoadDefaults, so texts follow a culture change in
			// the owning storage's calendar info.
			System.Globalization.CultureInfo culture;
			if (_storage == null)
			{
				culture = CalendarInfo.Culture;
			}
			else
			{
				culture = _storage.ScheduleStorage.Info.CultureInfo;
			}

			// Each lookup is null-checked, so a default label that was removed is skipped rather
			// than recreated; only Text and MenuCaption are reset, both to the same localized
			// string, and colors are left as they are.
			Label l = this[LabelCollection.NoneLabelId];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "None", "None", culture);
			}
			l = this[new Guid("{9EFA1881-A29D-461d-BC50-E8027B12DD4C}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "Important", "Important", culture);
			}
			l = this[new Guid("{DA09A26C-5AB3-460a-BD2C-E992B9E86E2B}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "Business", "Business", culture);
			}
			l = this[new Guid("{7669CE0F-888C-4c50-BB4C-52E592310DDB}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "Personal", "Personal", culture);
			}
			l = this[new Guid("{BF0B75A3-031C-457a-9A21-6B0C095AF673}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "Vacation", "Vacation", culture);
			}
			l = this[new Guid("{002DFB0D-46D8-4b87-9B98-9B1D909B0249}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "Deadline", "Deadline", culture);
			}
			l = this[new Guid("{622D42F6-B114-4118-959A-E057DDD5C87E}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "MustAttend", "Must Attend", culture);
			}
			l = this[new Guid("{4AF15A3D-5D2E-4a3d-A3A0-F889DD7D3CAF}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "TravelRequired", "Travel Required", culture);
			}
			l = this[new Guid("{3AD374E6-D019-4dc8-BC80-3B40DF854F3B}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "NeedsPreparation", "Needs Preparation", culture);
			}
			l = this[new Guid("{DE9AEF44-72B3-4787-97B8-FB6BC4AFF6A0}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "Birthday", "Birthday", culture);
			}
			l = this[new Guid("{79DC5773-4DA2-465c-8CA0-A5842014D01A}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "Anniversary", "Anniversary", culture);
			}
			l = this[new Guid("{49A25D47-AFB1-4128-802C-371BFB18E65C}")];
			if (l != null)
			{
				l.Text = l.MenuCaption = C1Localizer.GetString("Labels", "PhoneCall", "Phone Call", culture);
			}
		}
	}

	/// <summary>
	/// The LabelList class is used to store copies of Labels while painting Appointments.
	/// </summary>
	public class LabelList: BaseList<Label>
	{
		/// <summary>
		/// Builds the list from a label collection; the second constructor builds one from another
		/// label list.
		/// </summary>
		internal LabelList(LabelCollection collection): base (collection)
		{
		}

		internal LabelList(LabelList list): base(list)
		{
		}

		/// <summary>
		/// Hides the base Owner with a typed view; the cast yields null for a null owner and throws
		/// InvalidCastException for an owner of any other type.
		/// </summary>
		internal new LabelCollection Owner
		{
			get { return (LabelCollection)base.Owner; }
		}
	}

}
