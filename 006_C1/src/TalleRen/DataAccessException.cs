using System;
using System.Runtime.Serialization;

namespace C1.TalleRen
{
	/// <summary>
	/// Represents an exception thrown as a result of data access failure.
	/// </summary>
	[Serializable]
	public class DataAccessException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataAccessException"/> class.
		/// </summary>
		public DataAccessException() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataAccessException"/> class.
		/// </summary>
		/// <param name="msg">The error message that explains the reason for the exception.</param>
		public DataAccessException(string msg) : base(msg)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataAccessException"/> class.
		/// </summary>
		/// <param name="msg">The error message that explains the reason for the exception.</param>
		/// <param name="x">The exception that is the cause of the current exception. If the innerException parameter is
		/// not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public DataAccessException(string msg, Exception x) : base(msg, x)
		{
		}

		/// <summary>
		/// Initializes a new instance of the DataAccessException class.
		/// </summary>
		/// <param name="si">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
		/// <param name="sc">The StreamingContext that contains contextual information about the source or destination.</param>
		protected DataAccessException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{
		}
	}
}
