using System;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Binds a user action on an input control (a click, the mouse entering it...) to the
	/// <see cref="ActionHandlerBase"/> that is run when the action occurs.
	/// </summary>
	[C1ClassSerialization(true)]
	public class InputAction
	{
		[XmlAttribute("UserAction")]
		[DefaultValue(UserActionEnum.Click)]
		private UserActionEnum _userAction = UserActionEnum.Click;

		[XmlElement("ActionHandler")]
		private ActionHandlerBase _actionHandler;

		/// <summary>
		/// Initializes a new instance of the <see cref="InputAction"/> class.
		/// </summary>
		public InputAction()
		{
		}

		/// <summary>
		/// Initializes a new action that runs the handler when the user action occurs.
		/// </summary>
		public InputAction(UserActionEnum userAction, ActionHandlerBase actionHandler)
		{
			_userAction = userAction;
			_actionHandler = actionHandler;
		}

		/// <summary>
		/// Gets or sets the user action that triggers the handler.
		/// </summary>
		public UserActionEnum UserAction
		{
			get { return _userAction; }
			set { _userAction = value; }
		}

		/// <summary>
		/// Gets or sets the handler run when the user action occurs.
		/// </summary>
		public ActionHandlerBase ActionHandler
		{
			get { return _actionHandler; }
			set { _actionHandler = value; }
		}
	}

	/// <summary>
	/// A collection of <see cref="InputAction"/> objects.
	/// </summary>
	public class InputActionCollection : OwnedCollection
	{
		/// <summary>
		/// Separates the encoded actions.
		/// </summary>
		private const char c_ActionDelimiter = ';';
		/// <summary>
		/// Separates the user action, the handler type and the handler parameters of one action.
		/// </summary>
		private const char c_FieldDelimiter = ',';

		/// <summary>
		/// Initializes a new, empty collection.
		/// </summary>
		public InputActionCollection()
		{
		}

		internal InputActionCollection(ICollectionOwner owner)
			: base(owner)
		{
		}

		protected override Type GetItemType()
		{
			return typeof(InputAction);
		}

		/// <summary>
		/// Adds an action to the collection.
		/// </summary>
		public int Add(InputAction action)
		{
			return AddInt(action);
		}

		/// <summary>
		/// Creates an action of the user action and handler and adds it.
		/// </summary>
		public InputAction Add(UserActionEnum userAction, ActionHandlerBase actionHandler)
		{
			InputAction action = new InputAction(userAction, actionHandler);
			AddInt(action);
			return action;
		}

		/// <summary>
		/// Inserts an action at the specified index.
		/// </summary>
		public void Insert(int index, InputAction action)
		{
			InsertInt(index, action);
		}

		/// <summary>
		/// Removes an action from the collection.
		/// </summary>
		public void Remove(InputAction action)
		{
			RemoveInt(action);
		}

		/// <summary>
		/// Gets or sets the action at the specified index.
		/// </summary>
		public InputAction this[int index]
		{
			get { return (InputAction)GetByIndex(index); }
			set { SetByIndex(index, value); }
		}

		/// <summary>
		/// Encodes the actions as one string, which is stored with the input control in the page
		/// metafile and read back by the exporters with <see cref="DecodeFromString"/>. Each action
		/// is written as "UserAction,HandlerType,Parameters;" where the parameters are Base64 of
		/// their UTF-8 text, so no delimiter can occur inside them. Actions without a handler are
		/// skipped.
		/// </summary>
		internal string EncodeToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (InputAction action in InnerList)
			{
				if (action.ActionHandler == null)
					continue;
				sb.Append(action.UserAction.ToString());
				sb.Append(c_FieldDelimiter);
				sb.Append(action.ActionHandler.GetType().Name);
				sb.Append(c_FieldDelimiter);
				string parameters = action.ActionHandler.EncodeParams();
				if (!string.IsNullOrEmpty(parameters))
					sb.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(parameters)));
				sb.Append(c_ActionDelimiter);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Rebuilds the actions from a string made by <see cref="EncodeToString"/>. Actions of an
		/// unknown handler type are skipped; malformed text throws a FormatException.
		/// </summary>
		internal static InputActionCollection DecodeFromString(string s)
		{
			InputActionCollection result = new InputActionCollection();
			if (string.IsNullOrEmpty(s))
				return result;
			foreach (string item in s.Split(c_ActionDelimiter))
			{
				if (item.Length == 0)
					continue;
				string[] fields = item.Split(c_FieldDelimiter);
				if (fields.Length != 3)
					throw new FormatException();
				UserActionEnum userAction = (UserActionEnum)Enum.Parse(typeof(UserActionEnum), fields[0]);
				ActionHandlerBase handler = ActionHandlerBase.Create(fields[1]);
				if (handler == null)
					continue;
				string parameters = fields[2].Length == 0 ? string.Empty : Encoding.UTF8.GetString(Convert.FromBase64String(fields[2]));
				handler.DecodeParams(parameters);
				result.Add(new InputAction(userAction, handler));
			}
			return result;
		}
	}
}
