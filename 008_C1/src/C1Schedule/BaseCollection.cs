using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using C1.WPF.Localization;

namespace C1.C1Schedule
{
	/// <summary>
	/// The observable collection the schedule collections and lists derive from.
	/// </summary>
	/// <typeparam name="T">The type of items in the collection.</typeparam>
	public class C1ObservableCollection<T> : ObservableCollection<T>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1ObservableCollection{T}"/> class.
		/// </summary>
		public C1ObservableCollection()
		{
		}

		/// <summary>
		/// Adds the elements of the specified array to the end of the collection.
		/// </summary>
		/// <param name="items">The items to add.</param>
		public virtual void AddRange(T[] items)
		{
			if (items == null)
				return;
			foreach (T item in items)
				Add(item);
		}
	}

	/// <summary>
	/// The keyed collection of storage objects: items can be found by their Id or Index key.
	/// </summary>
	/// <typeparam name="T">The type of items in the collection.</typeparam>
	public class BaseCollection<T> : C1ObservableCollection<T>
		where T : BasePersistableObject
	{
		private object _owner;

		internal BaseCollection(object owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Gets the object (storage) which owns this collection.
		/// </summary>
		internal object OwnerInternal
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets the item with the specified Id, or null if there is none.
		/// </summary>
		/// <param name="id">The Id of the item.</param>
		public T this[Guid id]
		{
			get
			{
				foreach (T item in Items)
				{
					if (item.Id == id)
						return item;
				}
				return null;
			}
		}

		/// <summary>
		/// Determines whether the collection contains an item with the specified Id.
		/// </summary>
		public bool Contains(Guid id)
		{
			return this[id] != null;
		}

		/// <summary>
		/// Determines whether the collection contains an item with the specified Index key.
		/// </summary>
		public bool Contains(int index)
		{
			return GetFromCollectionByIndex(index) != null;
		}

		/// <summary>
		/// Gets the item with the specified Index key, or null if there is none.
		/// </summary>
		internal T GetFromCollectionByIndex(int index)
		{
			foreach (T item in Items)
			{
				if (item.Index == index)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Reports a change of an item to the listeners of the collection.
		/// </summary>
		internal void ItemChanged(object sender, ItemEventArgs<T> e)
		{
			T item = e.Item;
			if (item == null)
				return;
			int index = IndexOf(item);
			if (index >= 0)
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, item, index));
		}

		private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			T item = (T)sender;
			// Changes made in edit mode are reported once, by EndEdit.
			if (!item.IsEdit)
				ItemChanged(sender, new ItemEventArgs<T>(item));
		}

		// Appointments report their changes through the AppointmentCollection events.
		private static readonly bool trackItems = !typeof(Appointment).IsAssignableFrom(typeof(T));

		/// <summary>
		/// Inserts an item into the collection at the specified index.
		/// </summary>
		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			if (trackItems && item != null)
				item.PropertyChanged += item_PropertyChanged;
		}

		/// <summary>
		/// Replaces the item at the specified index.
		/// </summary>
		protected override void SetItem(int index, T item)
		{
			T old = Items[index];
			base.SetItem(index, item);
			if (trackItems)
			{
				if (old != null)
					old.PropertyChanged -= item_PropertyChanged;
				if (item != null)
					item.PropertyChanged += item_PropertyChanged;
			}
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			T old = Items[index];
			base.RemoveItem(index);
			if (trackItems && old != null)
				old.PropertyChanged -= item_PropertyChanged;
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			if (trackItems)
			{
				foreach (T old in Items)
				{
					if (old != null)
						old.PropertyChanged -= item_PropertyChanged;
				}
			}
			base.ClearItems();
		}

		internal System.Globalization.CultureInfo OwnerCulture
		{
			get
			{
				IStorageOwner storage = _owner as IStorageOwner;
				if (storage != null && storage.ScheduleStorage != null)
					return storage.ScheduleStorage.Info.CultureInfo;
				return CalendarInfo.Culture;
			}
		}
	}

	/// <summary>
	/// The collection of appointment categories.
	/// </summary>
	public class CategoryCollection : BaseCollection<Category>
	{
		// The default categories: localization key and English text.
		private static readonly string[,] defaults = {
			{ "Business", "Business" }, { "Competition", "Competition" }, { "Favorites", "Favorites" },
			{ "Gifts", "Gifts" }, { "Goals", "Goals/Objectives" }, { "Holiday", "Holiday" },
			{ "HolidayCards", "Holiday Cards" }, { "HotContacts", "Hot Contacts" }, { "Ideas", "Ideas" },
			{ "International", "International" }, { "KeyCustomer", "Key Customer" },
			{ "Miscellaneous", "Miscellaneous" }, { "Personal", "Personal" }, { "PhoneCalls", "Phone Calls" },
			{ "Status", "Status" }, { "Strategies", "Strategies" }, { "Suppliers", "Suppliers" },
			{ "TimeAndExpenses", "Time & Expenses" }, { "VIP", "VIP" }, { "Waiting", "Waiting" } };

		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryCollection"/> class.
		/// </summary>
		public CategoryCollection()
			: this(null)
		{
		}

		internal CategoryCollection(object owner)
			: base(owner)
		{
			LoadDefaults();
		}

		/// <summary>
		/// Fills the collection with the default categories.
		/// </summary>
		public void LoadDefaults()
		{
			CultureInfo culture = OwnerCulture;
			Clear();
			for (int i = 0; i < defaults.GetLength(0); i++)
				Add(new Category(C1Localizer.GetString("Categories", defaults[i, 0], defaults[i, 1], culture)));
		}
	}

	/// <summary>
	/// The collection of appointment statuses.
	/// </summary>
	public class StatusCollection : BaseCollection<Status>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StatusCollection"/> class.
		/// </summary>
		public StatusCollection()
			: this(null)
		{
		}

		internal StatusCollection(object owner)
			: base(owner)
		{
			LoadDefaults();
		}

		/// <summary>
		/// Gets the first status of the specified type, or null if there is none.
		/// </summary>
		public Status this[StatusTypeEnum type]
		{
			get
			{
				foreach (Status status in Items)
				{
					if (status.StatusType == type)
						return status;
				}
				return null;
			}
		}

		/// <summary>
		/// Fills the collection with the four preferred statuses: Free, Tentative, Busy and Out of Office.
		/// </summary>
		public void LoadDefaults()
		{
			CultureInfo culture = OwnerCulture;
			Clear();
			Add(new Status(StatusTypeEnum.Free, culture));
			Add(new Status(StatusTypeEnum.Tentative, culture));
			Add(new Status(StatusTypeEnum.Busy, culture));
			Add(new Status(StatusTypeEnum.OutOfOffice, culture));
		}
	}

	/// <summary>
	/// The collection of contacts.
	/// </summary>
	public class ContactCollection : BaseCollection<Contact>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ContactCollection"/> class.
		/// </summary>
		public ContactCollection()
			: this(null)
		{
		}

		internal ContactCollection(object owner)
			: base(owner)
		{
		}
	}

	/// <summary>
	/// The collection of resources.
	/// </summary>
	public class ResourceCollection : BaseCollection<Resource>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceCollection"/> class.
		/// </summary>
		public ResourceCollection()
			: this(null)
		{
		}

		internal ResourceCollection(object owner)
			: base(owner)
		{
		}
	}

	/// <summary>
	/// The list of categories of an appointment.
	/// </summary>
	public class CategoryList : BaseList<Category>
	{
		internal CategoryList(CategoryCollection collection)
			: base(collection)
		{
		}
	}

	/// <summary>
	/// The list of contacts (links) of an appointment.
	/// </summary>
	public class ContactList : BaseList<Contact>
	{
		internal ContactList(ContactCollection collection)
			: base(collection)
		{
		}
	}

	/// <summary>
	/// The list of resources of an appointment.
	/// </summary>
	public class ResourceList : BaseList<Resource>
	{
		internal ResourceList(ResourceCollection collection)
			: base(collection)
		{
		}
	}
}
