using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace C1.C1Schedule
{
	/// <summary>
	/// Provides functionality to serialize Appointments and 
	/// store C1ScheduleStorage in file.
	/// </summary>
	class BinaryScheduleSerializer : ScheduleStorageSerializer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryScheduleSerializer"/> class.
		/// </summary>
		/// <param name="coreStorageValue">The storage value.</param>
		public BinaryScheduleSerializer(C1ScheduleStorage coreStorageValue) 
			: base(coreStorageValue)
		{
		}

		#region serialization deserialization methods

		/// <summary>
		/// Does the serialization.
		/// </summary>
		/// <param name="stream">The stream.</param>
		protected override void WriteContent(Stream stream)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.TypeFormat = FormatterTypeStyle.TypesWhenNeeded;

			// These six graphs form the file layout, and ReadContent reads them back in this same
			// order with matching array casts. Adding, removing or reordering one here must be
			// mirrored there.
			formatter.Serialize(stream, Labels.ToArray());
			formatter.Serialize(stream, Resources.ToArray());
			formatter.Serialize(stream, Statuses.ToArray());
			formatter.Serialize(stream, Contacts.ToArray());
			formatter.Serialize(stream, Categories.ToArray());

			// Appointments is only an IList, so it is copied into an array to match the
			// Appointment[] cast on the read side.
			Appointment[] appointmentArray = new Appointment[Appointments.Count];
			Appointments.CopyTo(appointmentArray, 0);
			formatter.Serialize(stream, appointmentArray);
		}

		/// <summary>
		/// Does the deserialization.
		/// </summary>
		/// <param name="stream">The stream.</param>
		protected override void ReadContent(Stream stream)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			// Every type named in the stream goes through the binder, which throws
			// SerializationException for any type it does not resolve or allow.
			formatter.Binder = new AppointmentTypeBinder();

			// Each cast throws InvalidCastException if the graph at that position holds a
			// different array type.
			Labels.AddRange((Label[])formatter.Deserialize(stream));
			Resources.AddRange((Resource[])formatter.Deserialize(stream));
			Statuses.AddRange((Status[])formatter.Deserialize(stream));
			Contacts.AddRange((Contact[])formatter.Deserialize(stream));
			Categories.AddRange((Category[])formatter.Deserialize(stream));

			((List<Appointment>)Appointments).AddRange(
				(Appointment[])formatter.Deserialize(stream));

			foreach (Appointment app in Appointments)
			{
				app.EndEdit();

				// Exceptions and occurrences whose recurrence pattern is null after loading become
				// plain appointments.
				if (app.RecurrenceState == RecurrenceStateEnum.Exception ||
					app.RecurrenceState == RecurrenceStateEnum.Occurrence)
				{
					if (app.GetRecurrencePattern() == null)
					{
						app.RecurrenceState = RecurrenceStateEnum.NotRecurring;
					}
				}
			}
		}

		#endregion

		#region AppointmentTypeBinder class

		/// <summary>
		/// This class is used for resolvining the C1ScheduleStorage version changes.
		/// It will help to resolve type name from one version to another.
		/// Example Hashtable (system class) can be serialized from one verion to 
		/// another. Appointment (custom class) need to have some workaround 
		/// for some data changes in types etc.
		/// </summary>
		private sealed class AppointmentTypeBinder : SerializationBinder
		{
			/// <summary>
			/// When overridden in a derived class, controls the binding of a 
			/// serialized object to a type.
			/// </summary>
			/// <param name="assemblyName">Specifies the <see cref="T:System.Reflection.Assembly"/> 
			/// name of the serialized object.</param>
			/// <param name="typeName">Specifies the <see cref="T:System.Type"/> 
			/// name of the serialized object.</param>
			/// <returns>
			/// The type of the object the formatter creates a new instance of.
			/// </returns>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type typeToDeserialize = null;

				System.Reflection.AssemblyName curAssemblyName =
					System.Reflection.Assembly.GetExecutingAssembly().GetName();

				// This is a substring match on the simple name. It rebinds data written by any
				// build of this assembly to the running one, whatever version or key the stream
				// recorded.
				if (assemblyName.Contains(curAssemblyName.Name))
				{
					assemblyName = System.Reflection.Assembly.
						GetExecutingAssembly().FullName;
				}

				// Any type name containing List is replaced by List of Appointment, whatever
				// element type the stream named.
				if (typeName.Contains("System.Collections.Generic.List"))
				{
					typeName = "System.Collections.Generic.List`1" +
						"[[C1.C1Schedule.Appointment]]";
				}

				// This overload of Type.GetType returns null instead of throwing when the type
				// cannot be found.
				typeToDeserialize = 
					System.Type.GetType(String.Format("{0}, {1}", typeName, 
					assemblyName));

				if (typeToDeserialize == null || !IsAllowedType(typeToDeserialize))
				{
					throw new SerializationException(String.Format(
						"Type '{0}' is not allowed in schedule data.", typeName));
				}

				return typeToDeserialize;
			}

			private static bool IsAllowedType(Type type)
			{
				// Arrays are judged by their element type, recursively, so Appointment[][] is
				// allowed only if Appointment is.
				if (type.IsArray)
					return IsAllowedType(type.GetElementType());
				// Delegates are refused even though they live in the allowed System namespace.
				if (typeof(Delegate).IsAssignableFrom(type) ||
					type.FullName == "System.DelegateSerializationHolder")
					return false;
				// Every generic argument must pass as well. A generic type from an allowed
				// namespace is refused if any one argument is not allowed.
				if (type.IsGenericType)
				{
					foreach (Type arg in type.GetGenericArguments())
					{
						if (!IsAllowedType(arg))
							return false;
					}
				}
				if (type.Assembly == System.Reflection.Assembly.GetExecutingAssembly())
					return true;
				// Namespaces match exactly, so System.IO or System.Reflection types do not pass as
				// System.
				switch (type.Namespace)
				{
					case "System":
					case "System.Collections":
					case "System.Collections.Generic":
					case "System.Drawing":
					case "System.Globalization":
						return true;
				}
				return false;
			}
		}

		#endregion
	}
}
