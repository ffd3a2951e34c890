using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace C1.C1Pdf
{
	/// <summary>
	/// Represents an PDF form-based interacive push button.
	/// </summary>
	/// <remarks>
	/// <para>The button can represent these types of action:</para>
	/// <para><list type="bullet">
	/// <item><description>Go to a given page.</description></item>
	/// <item><description>Call a menu.</description></item>
	/// <item><description>Open a specified URL.</description></item>
	/// <item><description>Open a specified file.</description></item>
	/// <item><description>Reset form fields.</description></item>
	/// <item><description>Show or hide a field.</description></item>
	/// </list></para>
	/// </remarks>
	partial class PdfPushButton : PdfFieldBase
	{
		internal ButtonLayout _layout;
		internal ActionCollection _actions;
		internal int _imageIndex;
		internal PdfImage _img;
		internal Image _image;

		internal bool _active;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPushButton"/> class.
		/// </summary>
		public PdfPushButton()
		{
			// Buttons start with a light gray background (192, 192, 192) and with the PushButton
			// flag set.
			BackColor = Color.FromArgb(192, 192, 192);
			_actions = new ActionCollection(this);
			_options |= PdfAcrofieldFlags.PushButton;
		}

		/// <summary>
		/// Gets or sets the layout of the button.
		/// </summary>
		public ButtonLayout Layout
		{
			get
			{
				return _layout;
			}
			set
			{
				_layout = value;
			}
		}

		/// <summary>
		/// Gets or sets the image displayed on the button.
		/// </summary>
		public Image Image
		{
			get
			{
				return _image;
			}
			set
			{
				_image = value;
			}
		}


		public bool Active
		{
			get
			{
				return _active;
			}
			set
			{
				_active = value;
			}
		}

		/// <summary>
		/// Gets a collection of actions for the button.
		/// </summary>
		public ActionCollection Actions
		{
			get
			{
				return _actions;
			}
		}

		/// <summary>
		/// Gets or sets the single click over the button.
		/// </summary>
		public Action Click
		{
			get
			{
				// Click is the first Released action. The setter replaces the whole Released list
				// with at most one action, and null leaves it empty.
				if (Actions.Released.Count == 0)
					return null;
				return Actions.Released[0];
			}
			set
			{
				Actions.Released.Clear();
				if (value != null)
					Actions.Released.Add(value);
			}
		}

		#region Override Methods
		internal override PdfFieldType FieldType
		{
			get { return PdfFieldType.PushButton; }
		}
		#endregion
	}

	/// <summary>
	/// Represents an action for PDF interacive button.
	/// </summary>
	partial class PdfPushButton
	{
		/// <summary>
		/// A single button action. Write emits it as one PDF object, or two for OpenFile.
		/// </summary>
		internal class Action
		{
			private ButtonAction _actionType;
			private String _cmd;

			/// <summary>
			/// Initializes a new instance of the <see cref="Action"/> class.
			/// </summary>
			public Action()
				: this(ButtonAction.CallMenu, string.Empty)
			{
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Action"/> class.
			/// </summary>
			/// <param name="actionType">Action type</param>
			public Action(ButtonAction actionType)
				: this(actionType, string.Empty)
			{
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Action"/> class.
			/// </summary>
			/// <param name="actionType">Action type</param>
			/// <param name="cmd">Command</param>
			public Action(ButtonAction actionType, string cmd)
			{
				_actionType = actionType;
				_cmd = cmd;
			}

			/// <summary>
			/// Gets or sets action to be performed on a mouse event.
			/// </summary>
			/// <remarks>
			/// <para>If <see cref="ActionType"/> is GotoPage, set <see cref="Command"/> as destination page
			/// by number of the page.</para>
			/// </remarks>
			public ButtonAction ActionType
			{
				get
				{
					return _actionType;
				}
				set
				{
					_actionType = value;
				}
			}

			/// <summary>
			/// Gets or sets command.
			/// </summary>
			public string Command
			{
				get
				{
					return _cmd;
				}
				set
				{
					_cmd = value;
				}
			}

			/// <summary>
			/// Gets or sets the destination page number stored in the command.
			/// </summary>
			public int PageNo
			{
				get
				{
					int result;
					// A null or non-numeric Command reads as page -1.
					if (int.TryParse(Command, out result))
						return result;
					return -1;
				}
				set
				{
					Command = value.ToString();
				}
			}

			/// <summary>
			/// Must match the number of objects Write emits, because object numbers after this
			/// action are computed from it.
			/// </summary>
			internal int GetObjectCount(C1PdfDocumentBase doc)
			{
				if (ActionType != ButtonAction.OpenFile)
					return 1;
				else
					return 2;
			}

			internal void Write(C1PdfDocumentBase doc, PdfPushButton button, bool next)
			{
				// i1 is this action's object number, and every other object here is addressed as
				// an offset from it.
				int i1 = doc.BeginObj("Push button action (acrofield)");
				doc.BeginDict();
				switch (ActionType)
				{
					case ButtonAction.CallMenu:
						doc.AddDictEntry("N", string.Format("/{0}", Command));
						doc.AddDictEntry("S", "/Named");
						break;
					case ButtonAction.OpenUrl:
						doc.AddDictEntry("URI", Command, true);
						doc.AddDictEntry("S", "/URI");
						break;
					case ButtonAction.OpenFile:
						// The file specification is written immediately after this object, so it
						// is object i1 + 1.
						doc.AddDictEntry("F", doc.FmtReference(i1 + 1));
						doc.AddDictEntry("S", "/Launch");
						doc.AddDictEntry("NewWindow", "true");
						break;
					case ButtonAction.GotoPage:
						// Page numbers are 1-based. A page of 0, or a missing page, targets the
						// first page.
						int pagenum = Math.Max(0, PageNo - 1);
						// The page object number is an offset from i1: the page index plus 4, plus
						// the object counts added below. For example, page 3 with nothing added
						// gives i1 + 6.
						int topobj = pagenum + 4;
						// count all the following actions
						bool foundme = false;

						// Only actions enumerated after this one add their counts. Action does not
						// override Equals, so this matches this exact instance.
						foreach (List<Action> list in button.Actions)
							foreach (Action act in list)
							{
								if (foundme)
									topobj += act.GetObjectCount(doc);
								else if (act.Equals(this))
									foundme = true;
							}
						// count all following fields
						int currentFieldIdx = ((System.Collections.ArrayList)doc._acrofields).IndexOf(button);
						for (int i = 0; i < doc._acrofields.Count; i++)
						{
							if (i > currentFieldIdx || doc._acrofields[i]._field is PdfRadioButton)
								topobj += doc._acrofields[i].GetObjectCount(doc);
						}

						doc.AddDictEntry("D", string.Format("[{0}/Fit]", doc.FmtReference(i1 + topobj)));
						doc.AddDictEntry("S", "/GoTo");
						break;
					case ButtonAction.ClearFields:
						if (!string.IsNullOrEmpty(Command))
							doc.AddDictEntry("D", string.Format("[({0})]", Command));
						doc.AddDictEntry("Flags", "1");
						doc.AddDictEntry("S", "/ResetForm");
						break;
					case ButtonAction.ShowField:
						// ShowField is a Hide action with H set to false, which shows the named
						// field. HideField omits H, so the field is hidden.
						doc.AddDictEntry("H", "false");
						doc.AddDictEntry("S", "/Hide");
						doc.AddDictEntry("T", Command, true);
						break;
					case ButtonAction.HideField:
						doc.AddDictEntry("S", "/Hide");
						doc.AddDictEntry("T", Command, true);
						break;
				}
				// Next points at the first object after this action's own objects (i1 + 1, or i1 +
				// 2 for OpenFile). The following action must be written there.
				if (next)
					doc.AddDictEntry("Next", string.Format("{0} 0 R", (i1 + GetObjectCount(doc))));
				doc.EndDict();
				doc.EndObj();

				switch (ActionType)
				{
					case ButtonAction.OpenFile:
						doc.BeginObj("File name (acrofield)");
						doc.BeginDict();
						// Directory separators become forward slashes, as PDF file specifications
						// require.
						doc.AddDictEntry("F", Command.Replace(Path.DirectorySeparatorChar, '/'), true);
						doc.AddDictEntry("Type", "/Filespec");
						doc.EndDict();
						doc.EndObj();
						break;
				}
			}
		}

		/// <summary>
		/// Represents a collections class for actions to be assigened to the button form field.
		/// </summary>
		internal class ActionCollection : System.Collections.IEnumerable
		{
			//  Collections depending on change action type
			private List<Action> _gotFocusActions;
			private List<Action> _lostFocusActions;
			private List<Action> _mouseEnterActions;
			private List<Action> _mouseLeaveActions;
			private List<Action> _pressedActions;
			private List<Action> _releasedActions;
			private PdfPushButton _owner;

			/// <summary>
			/// Initializes a new instance of the <see cref="ActionCollection"/> class.
			/// </summary>
			/// <param name="owner">Button that owns the actions</param>
			internal ActionCollection(PdfPushButton owner)
			{
				_gotFocusActions = new List<Action>();
				_lostFocusActions = new List<Action>();
				_mouseEnterActions = new List<Action>();
				_mouseLeaveActions = new List<Action>();
				_pressedActions = new List<Action>();
				_releasedActions = new List<Action>();
				_owner = owner;
			}

			/// <summary>
			/// Gets the button that owns the actions.
			/// </summary>
			public PdfPushButton Owner
			{
				get
				{
					return _owner;
				}
			}

			/// <summary>
			/// Gets an actions collections of the specified change action of current button.
			/// </summary>
			public List<Action> this[ButtonStateChange change]
			{
				get
				{
					switch (change)
					{
						case ButtonStateChange.GotFocus:
							return _gotFocusActions;
						case ButtonStateChange.LostFocus:
							return _lostFocusActions;
						case ButtonStateChange.MouseEnter:
							return _mouseEnterActions;
						case ButtonStateChange.MouseLeave:
							return _mouseLeaveActions;
						case ButtonStateChange.Pressed:
							return _pressedActions;
						case ButtonStateChange.Released:
							return _releasedActions;
						default:
							// Unknown values give null. The two-argument indexer then returns null
							// on get and throws on set.
							return null;
					}
				}
			}

			/// <summary>
			/// Gets or sets actions by index of the specified change action of current button.
			/// </summary>
			public Action this[ButtonStateChange change, int index]
			{
				get
				{
					List<Action> actionList = this[change];
					if (actionList != null)
						return actionList[index];
					else
						return null;
				}
				set
				{
					List<Action> actionList = this[change];
					if (actionList == null)
						throw new ArgumentOutOfRangeException("change");
					actionList[index] = value;
				}
			}

			/// <summary>
			/// Gets a actions collections for GotFocus event of current button.
			/// </summary>
			public List<Action> GotFocus
			{
				get
				{
					return _gotFocusActions;
				}
			}

			/// <summary>
			/// Gets a actions collections for LostFocus event of current button.
			/// </summary>
			public List<Action> LostFocus
			{
				get
				{
					return _lostFocusActions;
				}
			}

			/// <summary>
			/// Gets a actions collections for MouseEnter event of current button.
			/// </summary>
			public List<Action> MouseEnter
			{
				get
				{
					return _mouseEnterActions;
				}
			}

			/// <summary>
			/// Gets a actions collections for MouseLeave event of current button.
			/// </summary>
			public List<Action> MouseLeave
			{
				get
				{
					return _mouseLeaveActions;
				}
			}

			/// <summary>
			/// Gets a actions collections for Pressed event of current button.
			/// </summary>
			public List<Action> Pressed
			{
				get
				{
					return _pressedActions;
				}
			}

			/// <summary>
			/// Gets a actions collections for Released event of current button.
			/// </summary>
			public List<Action> Released
			{
				get
				{
					return _releasedActions;
				}
			}

			/// <summary>
			/// Clears all action collections for each event of current button.
			/// </summary>
			public void Clear()
			{
				_gotFocusActions.Clear();
				_lostFocusActions.Clear();
				_mouseEnterActions.Clear();
				_mouseLeaveActions.Clear();
				_pressedActions.Clear();
				_releasedActions.Clear();
			}

			#region IEnumerable implementation
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return new Enumerator(this);
			}
			#endregion IEnumerable implementation

			#region Enumerator
			private class Enumerator : System.Collections.IEnumerator
			{
				/// <summary>
				/// Relies on the ordinal order of ButtonStateChange. The first step goes back one
				/// from Released. Each step then moves forward until it finds a non-empty list or
				/// reaches Pressed.
				/// </summary>
				public ButtonStateChange CurrentChange = ButtonStateChange.Released;
				private Boolean nextChange = false;
				public ActionCollection Actions;

				public Enumerator(ActionCollection actions)
				{
					Actions = actions;
				}


				private List<Action> GetNext(ref ButtonStateChange change)
				{
					List<Action> result = null;
					if (!nextChange)
					{
						nextChange = true;
						change--;
					}
					while (change < ButtonStateChange.Pressed)
					{
						change++;
						result = Actions[change];
						if (result != null && result.Count != 0)
							break;
					}
					// An empty list rather than null is returned, so MoveNext can test Count.
					// Enumeration ends at the first step that finds nothing.
					if (result == null)
						return new List<Action>();
					else
						return result;
				}

				#region IEnumerator implementation
				public object Current
				{
					get
					{
						return Actions[CurrentChange];
					}
				}

				public bool MoveNext()
				{
					return GetNext(ref CurrentChange).Count > 0;
				}

				public void Reset()
				{
					// Restores the starting state, so the next MoveNext again steps back from
					// Released first.
					CurrentChange = ButtonStateChange.Released;
					nextChange = false;
				}
				#endregion IEnumerable implementation
			}
			#endregion Enumerator
		}
	}
}
