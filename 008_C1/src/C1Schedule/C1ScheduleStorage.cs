using System;
using System.ComponentModel;
using System.Windows;
using C1.Util.Localization;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Globalization;

namespace C1.C1Schedule
{
	/// <summary>
    /// Represents the C1Schedule storage, which encapsulates all data used in the scheduler.
	/// </summary>
	[DesignerCategory("Data")]
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    public class C1ScheduleStorage : Component, ISite
	{
		event EventHandler appointmentsLoaded;
		/// <summary>
		/// Add and remove are marked Synchronized, so they lock on this instance and concurrent
		/// subscriptions cannot drop one another's handlers.
		/// </summary>
		internal event EventHandler AppointmentsLoaded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				appointmentsLoaded += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				appointmentsLoaded -= value;
			}
		}

		/// <summary>
		/// Handlers receive null event arguments rather than EventArgs.Empty, so they must not read
		/// them.
		/// </summary>
		internal void RaiseAppointmentsLoaded()
		{
			if (appointmentsLoaded != null)
				appointmentsLoaded(this, null);
		}

		event EventHandler systemTimeChanged;
		/// <summary>
		/// Raised as the last step of time-change handling, after reminders and actions have been
		/// refreshed, so handlers see the updated state.
		/// </summary>
		internal event EventHandler SystemTimeChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				systemTimeChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				systemTimeChanged -= value;
			}
		}

		internal void RaiseSystemTimeChanged()
		{
			if (systemTimeChanged != null)
				systemTimeChanged(this, null);
		}

		/// <summary>
		/// Builds the child storages, makes this instance their site and subscribes to system time
		/// changes. The subscription is to a static event and keeps this instance reachable until
		/// Dispose calls Disconnect.
		/// </summary>
		internal C1ScheduleStorage()
		{
			InitializeFields();
			// Each assignment yields the assigned value, so every storage in the chain, and
			// through s the appointment storage, gets this instance as its site.
			ISite s = resources.Site = this.statuses.Site = this.labels.Site = this.categories.Site = this.contacts.Site = this;
			this.appointments.Site = s;
			// Here scheduler is null, so DesignMode falls back to Component.DesignMode, which is
			// false while this component has no site of its own; Connect therefore runs.
			if (!DesignMode)
				Connect();
		}

		#region ISite
		[Browsable(false)]
		IComponent ISite.Component
		{
			get { return this; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		IContainer ISite.Container
		{
			get { return Container; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool ISite.DesignMode
		{
			get { return DesignMode; }
		}
		/// <summary>
		/// Hides Component.DesignMode. With an owning scheduler the WPF designer flag on that
		/// element decides; otherwise the component site does.
		/// </summary>
		internal new bool DesignMode
		{
			get
			{
				return scheduler != null ? DesignerProperties.GetIsInDesignMode(scheduler) : base.DesignMode;
			}	
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		string ISite.Name
		{
			get { return null; }
			set { }
		}
		/// <summary>
		/// No services are offered, so child storages that query their site always get null.
		/// </summary>
		object IServiceProvider.GetService(Type serviceType)
		{
			return null;
		}
		#endregion

		private IContainer components;

		private ContactStorage contacts;
		/// <summary>
		/// Gets the ContactStorage object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Storage.ContactStorage", "The ContactStorage object.")]
		public ContactStorage ContactStorage
		{
			get { return contacts; }
		}

		private AppointmentStorage appointments;
		/// <summary>
		/// Gets the AppointmentStorage object.
		/// </summary>
		[LocalizedDescription("Storage.AppointmentStorage", "The AppointmentStorage object.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AppointmentStorage AppointmentStorage
		{
			get { return appointments; }
		}

		private LabelStorage labels;
		/// <summary>
		/// Gets the LabelStorage object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Storage.LabelStorage", "The LabelStorage object.")]
		public LabelStorage LabelStorage
		{
			get { return labels; }
		}

		private ResourceStorage resources;
		/// <summary>
		/// Gets the ResourceStorage object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Storage.ResourceStorage", "The ResourceStorage object.")]
		public ResourceStorage ResourceStorage
		{
			get { return resources; }
		}

		private StatusStorage statuses;
		/// <summary>
		/// Gets the StatusStorage object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Storage.StatusStorage", "The StatusStorage object.")]
		public StatusStorage StatusStorage
		{
			get { return statuses; }
		}

		private CategoryStorage categories;
		/// <summary>
		/// Gets the CategoryStorage object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Storage.CategoryStorage", "The CategoryStorage object.")]
		public CategoryStorage CategoryStorage
		{
			get { return categories; }
		}

		private ReminderCollection reminders;
		[Browsable(false)]
		public ReminderCollection Reminders
		{
			get
			{
				return reminders;
			}
		}

		ActionCollection actions;
		[Browsable(false)]
		public ActionCollection Actions
		{
			get
			{
				return actions;
			}
		}

		CalendarInfo info;
		internal CalendarInfo Info
		{
			get
			{
				return info;
			}
		}

		DayCollection days;
		internal DayCollection Days
		{
			get
			{
				return days;
			}
		}

        /// <summary>
        /// Order matters: days needs info, and appointments is built last because it takes the
        /// collections of the other storages together with reminders, info and actions.
        /// </summary>
        void InitializeFields()
        {
            components = new System.ComponentModel.Container();
            this.reminders = new ReminderCollection();
            this.actions = new ActionCollection();
            info = new CalendarInfo();
            days = new DayCollection(info);
            resources = new ResourceStorage(this);
            statuses = new StatusStorage(this);
            contacts = new ContactStorage(this);
            labels = new LabelStorage(this);
            categories = new CategoryStorage(this);
            appointments = new AppointmentStorage(this, reminders, statuses.Statuses, labels.Labels,
                categories.Categories, resources.Resources, contacts.Contacts, info, actions);
        }

        /// <summary>
        /// Guards against re-entry while the handler below is still running; a nested notification
        /// is dropped, not queued.
        /// </summary>
        bool changing;
        void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            if (changing)
                return;
            changing = true;
            // Cached culture and time zone data would otherwise keep reporting the settings in
            // effect before the clock changed.
            CalendarInfo.Culture.ClearCachedData();
            info.CultureInfo.ClearCachedData();
            // With UTC storage the local times shown depend on the system zone, so the appointment
            // bindings are reset to convert them again.
            if (info.DateTimeKind == DateTimeKind.Utc)
                appointments.ResetBindings(false);
            // Reminder times are recomputed from the appointments before the reminder and action
            // collections refresh, and listeners are notified only after both.
            appointments.Appointments.SetReminders(false);
            reminders.Refresh();
            actions.Refresh();
            RaiseSystemTimeChanged();
            changing = false;
        }

		/// <summary>
		/// Clears the storage. Removes all appointments, contacts, resources, statuses, categories and labels.
		/// </summary>
		public void Clear()
		{
            // Day caches are cleared unconditionally. A storage in bound mode is left alone
            // because its contents come from the data source. Appointments, contacts and resources
            // are emptied, while categories, labels and statuses are reset to their default sets.
            this.days.ClearAppointments();
			if (!appointments.BoundMode)
				appointments.Appointments.Clear();
			if (!categories.BoundMode)
				categories.Categories.LoadDefaults();
			if (!contacts.BoundMode)
				contacts.Contacts.Clear();
			if (!labels.BoundMode)
				labels.Labels.LoadDefaults();
			if (!resources.BoundMode)
				resources.Resources.Clear();
			if (!statuses.BoundMode)
				statuses.Statuses.LoadDefaults();
		}

		#region Export

		/// <summary>
		/// Exports the data from storage to the specified file.
		/// </summary>
		/// <param name="path">The output file path.</param>
		/// <param name="format">The format of the data being exported.</param>
		public void Export(string path, FileFormatEnum format)
		{
            // Every export and import call creates a new serializer for the requested format.
            GetPersistence(format).SaveToFile(path);
		}

		/// <summary>
		/// Exports the data from storage to the specified stream.
		/// </summary>
		/// <param name="stream">The output stream.</param>
		/// <param name="format">The format of the data being exported.</param>
		public void Export(System.IO.Stream stream, FileFormatEnum format)
		{
            GetPersistence(format).Save(stream);
        }

        /// <summary>
        /// Exports the specified appointments to the specified file.
        /// </summary>
        /// <param name="path">The output file path.</param>
        /// <param name="appointments">The appointments to export.</param>
        /// <param name="format">The format of the data being exported.</param>
        public void Export(string path, IList<Appointment> appointments, FileFormatEnum format)
        {
            GetPersistence(format).ExportToFile(path, appointments);
        }

        /// <summary>
        /// Exports the specified appointments to the specified stream.
        /// </summary>
        /// <param name="stream">The output stream.</param>
        /// <param name="appointments">The appointments to export.</param>
        /// <param name="format">The format of the data being exported.</param>
        public void Export(System.IO.Stream stream, IList<Appointment> appointments, FileFormatEnum format)
        {
            GetPersistence(format).Export(stream, appointments);
        }

        #endregion

        #region Import

        /// <summary>
        /// Imports the data from the specified file.
        /// </summary>
        /// <param name="path">The input file path.</param>
        /// <param name="format">The format of the data being imported.</param>
        public void Import(string path, FileFormatEnum format)
        {
            // Day notifications are held back while the data loads, so days are not refreshed per
            // imported item; finally resumes them even when loading throws.
            try
            {
                days.SuspendNotifications();
                GetPersistence(format).LoadFromFile(path);
            }
            finally
            {
                days.ResumeNotifications();
            }
		}

		/// <summary>
		/// Imports the data from the specified stream.
		/// </summary>
		/// <param name="stream">The input stream.</param>
		/// <param name="format">The format of the data being imported.</param>
		public void Import(System.IO.Stream stream, FileFormatEnum format)
		{
            try
            {
                this.days.SuspendNotifications();
                GetPersistence(format).Load(stream);
            }
            finally
            {
                this.days.ResumeNotifications();
            }
		}

		/// <summary>
		/// iCal, XML and Binary are the only supported formats; any other value, including an
		/// undefined enum value, throws ArgumentException with a localized message and the format
		/// name as parameter name.
		/// </summary>
		ScheduleStorageSerializer GetPersistence(FileFormatEnum format)
		{
			switch (format)
			{
				case FileFormatEnum.iCal:
                    return new VCalendarFormat(this);
				case FileFormatEnum.XML:
                    return new ScheduleXmlHelper(this);
                case FileFormatEnum.Binary:
                    return new BinaryScheduleSerializer(this);
                default:
					throw new ArgumentException(C1.WPF.Localization.C1Localizer.GetString("Exceptions", "FormatNotSupported", "Format {0} is not supported.", info.CultureInfo), format.ToString());
			}
        }
        #endregion

        /// <summary>
        /// Builds the day cache again after an import, so it holds the loaded appointments and
        /// their occurrences for the current range.
        /// </summary>
        internal void RefreshStorageSize()
        {
            appointments.Appointments.Refresh(false);
        }

        /// <summary>
        /// Any exception from Demand, not only SecurityException, yields false, so callers can test
        /// for a permission without handling exceptions.
        /// </summary>
        internal static bool TryDemand(CodeAccessPermission cap)
        {
            try
            {
                cap.Demand();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private C1.WPF.C1Schedule.C1Scheduler scheduler;
        internal C1ScheduleStorage(C1.WPF.C1Schedule.C1Scheduler scheduler)
        {
            // Set first because DesignMode, checked below, reads scheduler.
            this.scheduler = scheduler;
            InitializeFields();
            ISite s = resources.Site = this.statuses.Site = this.labels.Site = this.categories.Site = this.contacts.Site = this;
            this.appointments.Site = s;
            if (!DesignMode)
            {
                // A failure to subscribe is swallowed so the storage is still created; it then
                // does not react to clock changes.
                try
                {
                    Connect();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gets C1Scheduler object to which this storage belongs.
        /// </summary>
        public C1.WPF.C1Schedule.C1Scheduler Scheduler
        {
            get
            {
                return scheduler;
            }
        }
    
        /// <summary>
        /// Nothing is released in design mode, matching the constructors, which skip Connect there.
        /// Disconnect comes first so no time-change handler runs while the children are disposed;
        /// its failures are ignored so disposal continues.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null && !DesignMode)
            {
                try
                {
                    Disconnect();
                }
                catch
                {
                }
                actions.Dispose();
                reminders.Dispose();
                resources.Dispose();
                statuses.Dispose();
                contacts.Dispose();
                labels.Dispose();
                categories.Dispose();
                appointments.Dispose();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Connect()
        {
            // SystemEvents is static and holds this instance through the handler, so every Connect
            // must be paired with the Disconnect that Dispose performs.
            Microsoft.Win32.SystemEvents.TimeChanged += SystemEvents_TimeChanged;
        }

        private void Disconnect()
        {
            Microsoft.Win32.SystemEvents.TimeChanged -= SystemEvents_TimeChanged;
        }
    }   

    /// <summary>
    /// Represents a storage used for categories.
    /// </summary>
    public class CategoryStorage : BaseStorage<Category, CategoryMappingCollection>
    {
        internal CategoryStorage(C1ScheduleStorage storage)
            : base(storage)
        {
            // Objects receives a CategoryCollection here, which the cast in Categories depends on.
            this.Objects = new CategoryCollection(this);
        }

        /// <summary>
        /// Gets the CategoryCollection object containing all categories.
        /// </summary>
        [LocalizedDescription("Storage.Categories", "The collection of categories.")]
        [ParenthesizePropertyName(true)]
        public CategoryCollection Categories
        {
            get
            {
                return (CategoryCollection)Objects;
            }
        }
    }

    /// <summary>
    /// Represents a storage used for contacts.
    /// </summary>
    public class ContactStorage : BaseStorage<Contact, BaseObjectMappingCollection<Contact>>
    {
        internal ContactStorage(C1ScheduleStorage storage)
            : base(storage)
        {
            // The cast in Contacts depends on this ContactCollection.
            this.Objects = new ContactCollection(this);
        }

        /// <summary>
        /// Gets the ContactCollection object containing all contacts.
        /// </summary>
        [LocalizedDescription("Storage.Contacts", "The collection of contacts.")]
        [ParenthesizePropertyName(true)]
        public ContactCollection Contacts
        {
            get
            {
                return (ContactCollection)Objects;
            }
        }
    }

    /// <summary>
    /// Represents a contact.
    /// </summary>
    [Serializable]
    [DefaultProperty("Text")]
    public class Contact : BaseObject
    {
        /// <summary>
        /// Initializes new instance of the <see cref="Contact"/> class.
        /// </summary>
        public Contact()
            : base()
        { }


        /// <summary>
        /// Initializes new instance of the <see cref="Contact"/> class 
        /// with <paramref name="info"/> and <paramref name="context"/>.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        protected Contact(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// Represents a storage used for labels.
    /// </summary>
    public class LabelStorage : BaseStorage<Label, BaseObjectMappingCollection<Label>>
    {
        internal LabelStorage(C1ScheduleStorage storage)
            : base(storage)
        {
            // The cast in Labels depends on this LabelCollection.
            this.Objects = new LabelCollection(this);
        }

        /// <summary>
        /// Gets the LabelCollection object containing all labels.
        /// </summary>
        [LocalizedDescription("Storage.Labels", "The collection of labels.")]
        [ParenthesizePropertyName(true)]
        public LabelCollection Labels
        {
            get
            {
                return (LabelCollection)Objects;
            }
        }

    }

    /// <summary>
    /// Represents a label.
    /// </summary>
    [Serializable]
    public class Label : BaseObject
    {
        /// <summary>
        /// Initializes new instance of the <see cref="Label"/> class.
        /// </summary>
        public Label()
            : base()
        { }

        /// <summary>
        /// Initializes new instance of the <see cref="Label"/> class
        /// with <paramref name="text"/> specified.
        /// </summary>
        /// <param name="text">Text of the label.</param>
        public Label(string text)
            : base(text)
        { }

        /// <summary>
        /// Initializes new instance of the <see cref="Label"/> class
        /// with <paramref name="text"/> and <paramref name="menuCaption"/> parameters specified.
        /// </summary>
        /// <param name="text">Text of the label.</param>
        /// <param name="menuCaption">Label caption used for menu items.</param>
        public Label(string text, string menuCaption)
            : base(text, menuCaption)
        { }

        /// <summary>
        /// Initializes new instance of the <see cref="Label"/> class
        /// with <paramref name="color"/>, <paramref name="text"/> and <paramref name="menuCaption"/> parameters specified.
        /// </summary>
        /// <param name="color">Background color of the label.</param>
        /// <param name="text">Text of the label.</param>
        /// <param name="menuCaption">Label caption used for menu items.</param>
        public Label(System.Windows.Media.Color color, string text, string menuCaption)
            : base(color, text, menuCaption)
        { }

        /// <summary>
        /// Sets the given Id after the base constructor, so a label can be built with a known
        /// identity.
        /// </summary>
        internal Label(Guid id, System.Windows.Media.Color color, string text, string menuCaption)
            : base(color, text, menuCaption)
        {
            this.id = id;
        }

        /// <summary>
        /// The text also serves as the menu caption.
        /// </summary>
        internal Label(Guid id, System.Windows.Media.Color color, string text)
            : base(color, text, text)
        {
            this.id = id;
        }

        /// <summary>
        /// Initializes new instance of the <see cref="Label"/> class 
        /// with <paramref name="info"/> and <paramref name="context"/>.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        protected Label(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// Represents a storage used for resources.
    /// </summary>
    public class ResourceStorage : BaseStorage<Resource, BaseObjectMappingCollection<Resource>>
    {
        internal ResourceStorage(C1ScheduleStorage storage)
            : base(storage)
        {
            // The cast in Resources depends on this ResourceCollection.
            this.Objects = new ResourceCollection(this);
        }

        /// <summary>
        /// Gets the ResourceCollection object containing all resources.
        /// </summary>
        [ParenthesizePropertyName(true)]
        [LocalizedDescription("Storage.Resources", "The collection of resources.")]
        public ResourceCollection Resources
        {
            get
            {
                return (ResourceCollection)Objects;
            }
        }
    }

    /// <summary>
    /// Represents a resource.
    /// </summary>
    [Serializable]
    public class Resource : BaseObject
    {
        /// <summary>
        /// Initializes new instance of the <see cref="Resource"/> class.
        /// </summary>
        public Resource()
            : base()
        { }

        /// <summary>
        /// Initializes new instance of the <see cref="Resource"/> class
        /// with <paramref name="info"/> and <paramref name="context"/>.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        protected Resource(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// Represents a storage used for appointment statuses.
    /// </summary>
    public class StatusStorage : BaseStorage<Status, BaseObjectMappingCollection<Status>>
    {
        internal StatusStorage(C1ScheduleStorage storage)
            : base(storage)
        {
            // The cast in Statuses depends on this StatusCollection.
            this.Objects = new StatusCollection(this);
        }

        /// <summary>
        /// Gets the StatusCollection object containing all appointment statuses.
        /// </summary>
        [ParenthesizePropertyName(true)]
        [LocalizedDescription("Storage.Statuses", "The collection of statuses.")]
        public StatusCollection Statuses
        {
            get
            {
                return (StatusCollection)Objects;
            }
        }
    }

    /// <summary>
    /// Represents an appointment status.
    /// </summary>
    [Serializable]
    [DefaultProperty("Text")]
    public class Status : BaseObject
    {
        private StatusTypeEnum statusType;

        /// <summary>
        /// Gets a value indicating whether the status is preferred (<b>Busy</b>, <b>Free</b>, <b>Out of the Office</b>, or <b>Tentative</b>) 
        /// or custom.
        /// </summary>
        public StatusTypeEnum StatusType
        {
            get { return statusType; }
        }

        /// <summary>
        /// Initializes new instance of the <see cref="Status"/> class.
        /// </summary>
        public Status()
        {
            statusType = StatusTypeEnum.Custom;
        }

        /// <summary>
        /// Initializes new instance of the <see cref="Status"/> class
        /// with <paramref name="type"/> specified.
        /// </summary>
        /// <param name="type">A Status type (Busy, Free, Out of Office or Tentative).</param>
        public Status(StatusTypeEnum type)
            : this(type, null)
        {}

        /// <summary>
        /// Initializes new instance of the <see cref="Status"/> class
        /// with <paramref name="type"/> and <paramref name="culture"/> parameters specified.
        /// </summary>
        /// <param name="type">A Status type (Busy, Free, Out of Office or Tentative).</param>
        /// <param name="culture">Culture used to get default text.</param>
        public Status(StatusTypeEnum type, CultureInfo culture)
        {
            // A null culture falls back to CalendarInfo.Culture for the localized default text.
            if (culture == null)
                culture = CalendarInfo.Culture;
            statusType = type;
            // Custom, or any value not listed, leaves color, text, brush and Id at the base
            // defaults; only StatusType is set.
            switch (type)
            {
                case StatusTypeEnum.Busy:
                    this.Color = System.Windows.Media.Colors.Blue;
                    this.Text = this.MenuCaption = C1.WPF.Localization.C1Localizer.GetString("Statuses", "Busy", "Busy", culture);
                    this.Brush = new C1Brush(this.Color);
                    // Each preferred type always gets the same fixed Id, so statuses created
                    // separately for one type share it; data that refers to them by Id depends on
                    // these values not changing.
                    this.Id = new Guid("{ED87F852-8590-4aab-B728-A02203730791}");
                    break;
                case StatusTypeEnum.Free:
                    this.Color = System.Windows.Media.Colors.White;
                    this.Text = this.MenuCaption = C1.WPF.Localization.C1Localizer.GetString("Statuses", "Free", "Free", culture);
                    this.Brush = new C1Brush(this.Color);
                    this.Id = new Guid("{BDA8B713-2EB9-4f34-AE9C-5D0C7ABC22D7}");
                    break;
                case StatusTypeEnum.OutOfOffice:
                    this.Color = System.Windows.Media.Colors.Purple;
                    this.Text = this.MenuCaption = C1.WPF.Localization.C1Localizer.GetString("Statuses", "OutOfOffice", "Out of Office", culture);
                    // The background is Violet while Color stays Purple.
                    this.Brush = new C1Brush(System.Windows.Media.Colors.Violet);
                    this.Id = new Guid("{7A18315F-8290-4c2c-AB0C-60FB527DC3E8}");
                    break;
                case StatusTypeEnum.Tentative:
                    this.Color = System.Windows.Media.Colors.Blue;
                    this.Text = this.MenuCaption = C1.WPF.Localization.C1Localizer.GetString("Statuses", "Tentative", "Tentative", culture);
                    // A blue-on-white diagonal pattern sets Tentative apart from Busy, which has
                    // the same Color.
                    this.Brush = new C1Brush(this.Color, System.Windows.Media.Colors.White, C1BrushStyleEnum.BackwardDiagonal);
                    this.Id = new Guid("{E6569EEF-845E-41fe-8772-C7A252D467F9}");
                    break;
            }
        }

        /// <summary>
        /// Initializes new instance of the <see cref="Status"/> class
        /// with <paramref name="text"/> specified.
        /// </summary>
        /// <param name="text">Text of the status.</param>
        public Status(string text)
            : this(System.Windows.Media.Color.FromArgb(0, 0, 0, 0), text, string.Empty, new C1Brush())
        { }

        /// <summary>
        /// Initializes new instance of the <see cref="Status"/> class
        /// with <paramref name="text"/> and <paramref name="menuCaption"/> parameters specified.
        /// </summary>
        /// <param name="text">Text of the status.</param>
        /// <param name="menuCaption">Status caption used for menu items.</param>
        public Status(string text, string menuCaption)
            : this(System.Windows.Media.Color.FromArgb(0, 0, 0, 0), text, menuCaption, new C1Brush())
        { }

        /// <summary>
        /// Initializes new instance of the <see cref="Status"/> class
        /// with <paramref name="color"/>, <paramref name="text"/> and <paramref name="menuCaption"/> parameters specified.
        /// </summary>
        /// <param name="color">Foreground color of the status.</param>
        /// <param name="text">Text of the status.</param>
        /// <param name="menuCaption">Status caption used for menu items.</param>
        public Status(System.Windows.Media.Color color, string text, string menuCaption)
            : this(color, text, menuCaption, new C1Brush())
        { }

        /// <summary>
        /// Initializes new instance of the <see cref="Status"/> class
        /// with <paramref name="color"/>, <paramref name="text"/>, <paramref name="menuCaption"/> and <paramref name="brush"/> parameters specified.
        /// </summary>
        /// <param name="color">Foreground Color of the status.</param>
        /// <param name="text">Text of the status.</param>
        /// <param name="menuCaption">Status caption used for menu items.</param>
        /// <param name="brush">Background brush of the status.</param>
        public Status(System.Windows.Media.Color color, string text, string menuCaption, C1Brush brush)
            : base(color, text, menuCaption, brush)
        {
            this.statusType = StatusTypeEnum.Custom;
        }

        /// <summary>
        /// Initializes new instance of the <see cref="Status"/> class 
        /// with <paramref name="info"/> and <paramref name="context"/>.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        protected Status(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// A new color also replaces Brush with a solid brush of that color, so a patterned brush
        /// such as Tentative's is lost. The same color returns false and leaves the brush
        /// untouched.
        /// </summary>
        internal override bool SetColor(System.Windows.Media.Color value)
        {
            if (this.Color != value)
            {
                this.Color = value;
                this.Brush = new C1Brush(value);
                return true;
            }
            return false;
        }
    }
}
