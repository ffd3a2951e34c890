using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using C1.C1Schedule;

namespace C1.C1Schedule
{
	/// <summary>
	/// Provides functionality to serialize Appointments and 
	/// store C1ScheduleStorage in file.
	/// </summary>
	abstract class ScheduleStorageSerializer
	{
		#region fileds

		/// <summary>
		/// The lookup lists are scratch buffers that last the life of the serializer. They are
		/// filled for one Save, Export or Load and cleared at its end.
		/// </summary>
		protected C1ScheduleStorage Storage;

		protected List<Category> Categories;
		protected List<Label>    Labels;
		protected List<Resource> Resources;
		protected List<Status>   Statuses;
		protected List<Contact>  Contacts;

		/// <summary>
		/// This is non-null only during a Save, Export or Load. Load sets it to a List because
		/// ReadContent casts it to List of Appointment.
		/// </summary>
		protected IList<Appointment> Appointments;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ScheduleStorageSerializer"/> class.
		/// </summary>
		/// <param name="coreStorageValue">The storage.</param>
		public ScheduleStorageSerializer(C1ScheduleStorage coreStorageValue)
		{
			Storage = coreStorageValue;

			Categories = new List<Category>();
			Labels     = new List<Label>();
			Resources  = new List<Resource>();
			Statuses   = new List<Status>();
			Contacts   = new List<Contact>();
		}

		#region public methods

		/// <summary>
		/// Saves the outlook storage to the specified file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public void SaveToFile(string fileName)
		{
			// FileMode.Create truncates an existing file.
			using (FileStream stream = new FileStream(fileName, FileMode.Create))
			{
				this.Save(stream);
			}
		}

		/// <summary>
		/// Saves the outlook storage to the specified stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		public void Save(Stream stream)
		{
			Appointments = Storage.AppointmentStorage.Appointments;

			// Saving takes every lookup object in storage, not only those the appointments
			// reference.
			CollectLookups(true);
			WriteContent(stream);

			// These resets are skipped if WriteContent throws. The next CollectLookups clears the
			// lists again anyway.
			Categories.Clear();
			Labels.Clear();
			Resources.Clear();
			Statuses.Clear();
			Contacts.Clear();
			Appointments = null;
		}

		/// <summary>
		/// Saves the specified appointments.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="appointments">The appointments.</param>
		public void ExportToFile(string fileName, IList<Appointment>  appointments)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Create))
			{
				this.Export(stream, appointments);
			}
		}

		/// <summary>
		/// Saves the specified stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="appointments">The appointments.</param>
		public void Export(Stream stream, IList<Appointment>  appointments)
		{
			this.Appointments = appointments;

			// Export writes only the lookup objects that the given appointments reference.
			CollectLookups(false);
			WriteContent(stream);

			Categories.Clear();
			Labels.Clear();
			Resources.Clear();
			Statuses.Clear();
			Contacts.Clear();
			this.Appointments = null;
		}

		/// <summary>
		/// Loads the outlook storage from the specified file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public void LoadFromFile(string fileName)
		{
			// FileMode.Open throws if the file does not exist.
			using (FileStream stream = new FileStream(fileName, FileMode.Open))
			{
				this.Load(stream);
			}
		}

		/// <summary>
		/// Loads the outlook storage from the specified stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		public void Load(Stream stream)
		{
			Appointments = new List<Appointment>();

			Categories.Clear();
			Labels.Clear();
			Resources.Clear();
			Statuses.Clear();
			Contacts.Clear();

			ReadContent(stream);
			// Lookups are merged into storage before appointments, and all buffers are cleared at
			// the end.
			LoadCollections();
		}

		#endregion

		#region serialization deserialization methods

		/// <summary>
		/// Does the serialization.
		/// </summary>
		/// <param name="stream">The stream.</param>
		protected abstract void WriteContent(Stream stream);

		/// <summary>
		/// Does the deserialization.
		/// </summary>
		/// <param name="stream">The stream.</param>
		protected abstract void ReadContent(Stream stream);

		#endregion

		#region private methodes

		/// <summary>
		/// Fills the serializing collection.
		/// </summary>
		/// <param name="fillFromStorage">if set to <c>true</c> then 
		/// <see cref="Categories"/>, 
		/// <see cref="Labels"/>,
		/// <see cref="Resources"/>, 
		/// <see cref="Statuses"/>, 
		/// <see cref="Contacts"/> 
		/// fields are filled with data from storage;
		/// otherwise <c>SerializingCollection</c> are filled with data 
		/// from <see cref="Appointments"/> collection</param>
		protected virtual void CollectLookups(bool fillFromStorage)
		{
			Categories.Clear();
			Labels.Clear();
			Resources.Clear();
			Statuses.Clear();
			Contacts.Clear();

			if (fillFromStorage)
			{
				Categories.AddRange(this.Storage.CategoryStorage.Categories);
				Labels.AddRange(this.Storage.LabelStorage.Labels);
				Resources.AddRange(this.Storage.ResourceStorage.Resources);
				Statuses.AddRange(this.Storage.StatusStorage.Statuses);
				Contacts.AddRange(this.Storage.ContactStorage.Contacts);
			}
			else
			{
				// Duplicates are dropped with List.Contains, so equality follows each type's
				// Equals. Null labels and statuses are skipped.
				foreach (Appointment app in Appointments)
				{
					foreach (Category category in app.Categories)
					{
						if (!Categories.Contains(category))
						{
							Categories.Add(category);
						}
					}
					if (app.Label != null &&
						!Labels.Contains(app.Label))
					{
						Labels.Add(app.Label);
					}
					foreach (Resource resource in app.Resources)
					{
						if (!Resources.Contains(resource))
						{
							Resources.Add(resource);
						}
					}
					if (app.BusyStatus != null &&
						!Statuses.Contains(app.BusyStatus))
					{
						Statuses.Add(app.BusyStatus);
					}
					foreach (Contact contact in app.Links)
					{
						if (!Contacts.Contains(contact))
						{
							Contacts.Add(contact);
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads the collections.
		/// </summary>
		private void LoadCollections()
		{
			FilldataCollection<Label, BaseObjectMappingCollection<Label>>
				(Storage.LabelStorage, Labels);

			FilldataCollection<Resource, BaseObjectMappingCollection<Resource>>
				(Storage.ResourceStorage, Resources);

			FilldataCollection<Status, BaseObjectMappingCollection<Status>>
				(Storage.StatusStorage, Statuses);

			FilldataCollection<Contact, BaseObjectMappingCollection<Contact>>
				(Storage.ContactStorage, Contacts);

			FilldataCollection<Category, CategoryMappingCollection>
				(Storage.CategoryStorage, Categories);

			// A loaded appointment replaces a stored one matched first by non-empty Id, then by
			// Index when index mapping is on. Otherwise it is added as new.
			foreach (Appointment serApp in Appointments)
			{
				Appointment app = null;

				if (!Guid.Empty.Equals(serApp.Id) &&
					Storage.AppointmentStorage.Appointments.Contains(serApp.Id))
				{
					app = Storage.AppointmentStorage.Appointments[serApp.Id];
				}
				else if (
					Storage.AppointmentStorage.Mappings.IndexMapping.IsMapped &&
					serApp.Index != -1 &&
					Storage.AppointmentStorage.Appointments.Contains
					(serApp.Index))
				{
					app = Storage.AppointmentStorage.Appointments.
						GetFromCollectionByIndex(serApp.Index);
				}
				if (app != null)
				{
					// IT MUST BE before (!!!) the copying from serializing object
					serApp.ParentCollection = app.ParentCollection;
					app.CopyFrom(serApp, false);
				}
				else
				{
					// An empty Id is replaced only when Id mapping is on. Otherwise the
					// appointment is added with Guid.Empty.
					if (serApp.Id.Equals(Guid.Empty) &&
						Storage.AppointmentStorage.Mappings.IdMapping.
						IsMapped)
					{
						serApp.Id = Guid.NewGuid();
					}

					Storage.AppointmentStorage.Appointments.Add(serApp);
				}
			}

			Storage.RefreshStorageSize();

			Categories.Clear();
			Labels.Clear();
			Resources.Clear();
			Statuses.Clear();
			Contacts.Clear();
			Appointments = null;
		}

		/// <summary>
		/// Filldatas the collections.
		/// </summary>
		/// <typeparam name="TElement">The type of the element.</typeparam>
		/// <typeparam name="TMapping">The type of the mapping.</typeparam>
		/// <param name="storage">The base storage.</param>
		/// <param name="serialCollection">The serial collection.</param>
		private static void FilldataCollection<TElement, TMapping>
			(BaseStorage<TElement, TMapping> storage, List<TElement> serialCollection)
			where TElement : BaseObject, new()
			where TMapping : MappingCollectionBase<TElement>, new()
		{
			foreach (TElement serElement in serialCollection)
			{
				// The match is by non-empty Id, then by Index when index mapping is on, then by
				// Text compared case-insensitively. With the Text match, the first stored object
				// found wins.
				TElement element = null;

				if (!Guid.Empty.Equals(serElement.Id) &&
					storage.Objects.Contains(serElement.Id))
				{
					element = storage.Objects[serElement.Id];
				}
				else
				{
					// here we will do comparison by Name 
					// since if we compare Labels by Color
					// it could lead to some headache since they 
					// could have different Names!!!
					if (storage.Mappings.IndexMapping.IsMapped &&
						serElement.Index != -1 &&
						storage.Objects.Contains
						(serElement.Index))
					{
						element = storage.Objects.GetFromCollectionByIndex
							(serElement.Index);
					}
					else
					{
						foreach (TElement obj in storage.Objects)
						{
							if (obj.Text.ToUpper().Equals
								(serElement.Text.ToUpper()))
							{
								element = obj;
								break;
							}
						}
					}
				}

				if (element != null)
				{
					// Only these four properties are copied onto a matched object, so its Id and
					// Index stay as stored. BeginEdit and EndEdit group the changes into one edit.
					element.BeginEdit();
					element.Color = serElement.Color;
					element.Brush = serElement.Brush;
					element.MenuCaption = serElement.MenuCaption;
					element.Text = serElement.Text;
					element.EndEdit();
				}
				else
				{
					// As with appointments, an empty Id is replaced only when Id mapping is on.
					if (serElement.Id.Equals(Guid.Empty) 
						&& storage.Mappings.IdMapping.IsMapped)
					{
						serElement.Id = Guid.NewGuid();
					}

					storage.Objects.Add(serElement);
				}
			}
		}

		#endregion
	}
}
