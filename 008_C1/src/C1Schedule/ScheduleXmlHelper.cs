using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace C1.C1Schedule
{
	/// <summary>
	/// Saves and loads the storage as XML: the labels, statuses, categories, resources, contacts
	/// and appointments, each written by its own ToXml.
	/// </summary>
	internal class ScheduleXmlHelper : ScheduleStorageSerializer
	{
		private static readonly XmlReaderSettings readerSettings = CreateReaderSettings();

		public ScheduleXmlHelper(C1ScheduleStorage storage)
			: base(storage)
		{
		}

		private static XmlReaderSettings CreateReaderSettings()
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreWhitespace = true;
			settings.IgnoreComments = true;
			settings.IgnoreProcessingInstructions = true;
			return settings;
		}

		/// <summary>
		/// Gets the settings of the readers the objects read themselves with: whitespace between
		/// elements, comments and processing instructions are skipped.
		/// </summary>
		internal static XmlReaderSettings ReaderSettings
		{
			get { return readerSettings; }
		}

		/// <summary>
		/// Reads the text of the element the reader is on and leaves the reader on its end
		/// element, so the caller's next Read moves to the following sibling. An empty element
		/// gives an empty string.
		/// </summary>
		internal static string ReadContent(XmlReader reader)
		{
			if (reader.IsEmptyElement)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			int depth = reader.Depth;
			while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.SignificantWhitespace:
					case XmlNodeType.Whitespace:
						sb.Append(reader.Value);
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Reads the value of a simple element (a number, a date, a flag) like <see cref="ReadContent"/>,
		/// without surrounding whitespace.
		/// </summary>
		internal static string ReadString(XmlReader reader)
		{
			return ReadContent(reader).Trim();
		}

		protected override void WriteContent(Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.Encoding = new UTF8Encoding(false);
			settings.CloseOutput = false;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement("C1ScheduleStorage");
				WriteList<Label>(writer, "Labels", Labels);
				WriteList<Status>(writer, "Statuses", Statuses);
				WriteList<Category>(writer, "Categories", Categories);
				WriteList<Resource>(writer, "Resources", Resources);
				WriteList<Contact>(writer, "Contacts", Contacts);
				writer.WriteStartElement("Appointments");
				foreach (Appointment app in Appointments)
					app.ToXml(writer);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}

		private static void WriteList<T>(XmlWriter writer, string name, List<T> items)
			where T : BaseObject
		{
			writer.WriteStartElement(name);
			foreach (T item in items)
				item.ToXml(writer);
			writer.WriteEndElement();
		}

		protected override void ReadContent(Stream stream)
		{
			using (XmlReader reader = XmlReader.Create(stream, ReaderSettings))
			{
				reader.MoveToContent();
				if (reader.Name != "C1ScheduleStorage")
					throw new XmlException("C1ScheduleStorage element expected.");
				if (reader.IsEmptyElement)
					return;
				while (reader.Read() && reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{
						case "Labels":
							ReadList<Label>(reader, Labels);
							break;
						case "Statuses":
							ReadList<Status>(reader, Statuses);
							break;
						case "Categories":
							ReadList<Category>(reader, Categories);
							break;
						case "Resources":
							ReadList<Resource>(reader, Resources);
							break;
						case "Contacts":
							ReadList<Contact>(reader, Contacts);
							break;
						case "Appointments":
							ReadAppointments(reader);
							break;
						default:
							// Like the lists above, an unknown element leaves the reader on its end,
							// so the next Read moves to the following element (Skip would pass it).
							reader.ReadSubtree().Close();
							break;
					}
				}
			}
		}

		// Leaves the reader on the end of the list element.
		private static void ReadList<T>(XmlReader reader, List<T> items)
			where T : BaseObject, new()
		{
			if (reader.IsEmptyElement)
				return;
			using (XmlReader list = reader.ReadSubtree())
			{
				list.Read();
				while (list.Read() && list.NodeType == XmlNodeType.Element)
				{
					T item = new T();
					using (XmlReader sub = list.ReadSubtree())
						item.FromXml(sub);
					items.Add(item);
				}
			}
		}

		private void ReadAppointments(XmlReader reader)
		{
			if (reader.IsEmptyElement)
				return;
			AppointmentCollection coll = Storage.AppointmentStorage.Appointments;
			using (XmlReader list = reader.ReadSubtree())
			{
				list.Read();
				while (list.Read() && list.NodeType == XmlNodeType.Element)
				{
					Appointment app = new Appointment();
					// The recurrence pattern reads its dates with the calendar of the collection.
					app.ParentCollection = coll;
					using (XmlReader sub = list.ReadSubtree())
						app.FromXml(sub);
					Appointments.Add(app);
				}
			}
		}
	}
}
