/*
 * Describes report parameters parsed from tab-separated text, builds an input control for each,
 * and lays them out in a dialog form. ReportParameter parses a name, a type keyword, a default
 * value and pipe-separated options. ReportParameterDialog calls CreateControl for each parameter
 * and stores the result in its _ctl field. While that control exists, Value reads and writes it
 * directly, and UpdateValueFromControl copies its content back into the culture-invariant _value
 * string. ReportParameterCollection wraps the same ArrayList to give lookup by name and by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using C1.TalleRen.Util;
using System.Reflection;

namespace C1.TalleRen
{
    /// <summary>
    /// Represents a collection of report parameters (see the <see cref="ReportParameter"/> class).
    /// </summary>
    public class ReportParameterCollection : ICollection
    {
        /// <summary>
        /// The list is stored by reference, so changes made through other holders of it show up
        /// here.
        /// </summary>
        ArrayList _parms;

        internal ReportParameterCollection(ArrayList parms)
        {
            _parms = parms;
        }

        /// <summary>
        /// Gets an element in the collection.
        /// </summary>
        public ReportParameter this[string parameterName]
        {
            get
            {
                // Lookup is linear and case-insensitive, returning the first match or null when
                // none matches; e.g. "region" finds a parameter named "Region".
                foreach (ReportParameter parm in _parms)
                {
                    if (string.Compare(parameterName, parm._name, true) == 0)
                        return parm;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets an element in the collection.
        /// </summary>
        public ReportParameter this[int index]
        {
            get
            {
                // An element that is not a ReportParameter comes back as null; an index outside
                // the list throws from ArrayList.
                return _parms[index] as ReportParameter;
            }
        }

        /// <summary>
        /// Return the number of report parameters in the collection.
        /// </summary>
        public int Count
        {
            get 
            { 
                return _parms.Count; 
            } 
        }

        #region ICollection

        /// <summary>
        /// ICollection members forward to the wrapped list.
        /// </summary>
        void ICollection.CopyTo(Array array, int arrayIndex)
        {
            _parms.CopyTo(array, arrayIndex);
        }
        bool ICollection.IsSynchronized
        {
            get { return _parms.IsSynchronized; }
        }
        object ICollection.SyncRoot
        {
            get { return _parms.SyncRoot; }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _parms.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Represents a report parameter.
    /// </summary>
    public class ReportParameter
    {
        internal string _name;
        /// <summary>
        /// Culture-invariant text of the value: the default from the definition until
        /// UpdateValueFromControl overwrites it.
        /// </summary>
        internal string _value;
        internal Type _type;
        /// <summary>
        /// Editor control assigned by ReportParameterDialog; while it is null, Value returns null
        /// and ignores sets.
        /// </summary>
        internal Control _ctl;
        /// <summary>
        /// Choices for a combo box, or null when the definition has no pipe-separated list.
        /// </summary>
        internal string[] _options;

        /// <summary>
        /// Parses one definition whose tab-separated fields are name, type keyword, default value
        /// and options; missing trailing fields keep the defaults of empty name, string type, empty
        /// value and no options.
        /// </summary>
        internal ReportParameter(string str)
        {
            string[] parms = str.Split('\t');
            _name = string.Empty;
            if (parms.Length > 0)
            {
                _name = Misc.Unbracket(parms[0]);
            }

            _type = typeof(string);
            if (parms.Length > 1)
            {
                // The keyword is matched case-insensitively; every integer keyword maps to int,
                // and unknown keywords leave the type as string, e.g. "Currency" gives double and
                // "memo" stays string.
                switch (parms[1].ToLower(CultureInfo.InvariantCulture))
                {
                    case "date":
                    case "datetime":
                        _type = typeof(DateTime);
                        break;
                    case "time":
                        _type = typeof(TimeSpan);
                        break;
                    case "bit":
                    case "byte":
                    case "int":
                    case "short":
                    case "long":
                        _type = typeof(int);
                        break;
                    case "single":
                    case "ieeesingle":
                        _type = typeof(float);
                        break;
                    case "double":
                    case "ieeedouble":
                    case "currency":
                        _type = typeof(double);
                        break;
                    case "boolean":
                    case "bool":
                    case "yesno":
                        _type = typeof(bool);
                        break;
                    case "text":
                    case "string":
                        _type = typeof(string);
                        break;
                    case "list":
                        _type = typeof(IList);
                        break;
                    default:
                        break;
                }
            }

            _value = string.Empty;
            if (parms.Length > 2)
            {
                _value = Misc.Unquote(parms[2]);
            }

            _options = null;
            if (parms.Length > 3)
            {
                string str2 = Misc.Unquote(parms[3]);
                // Options exist only when the unquoted field contains a pipe, so a lone "A" yields
                // no combo box while "A|B" yields two options.
                if (str2.Length > 0 && str2.IndexOf('|') > -1)
                    _options = str2.Split('|');
            }


            _ctl = null;
        }

        /// <summary>
        /// Blocks printable characters other than digits, comma, period, plus and minus; control
        /// keys such as backspace are at or below space and always pass.
        /// </summary>
        void numeric_KeyPress(object sender, KeyPressEventArgs e)
        {
            string s = "01234567890,.+-";
            if (e.KeyChar > ' ' && s.IndexOf(e.KeyChar) < 0)
                e.Handled = true;
        }
        /// <summary>
        /// Picks the editor by options first, then by type, so a date parameter with options gets a
        /// combo box.
        /// </summary>
        internal Control CreateControl()
        {
            if (_options != null)
            {
                ComboBox cb = new ComboBox();
                // A non-empty first option makes the combo a pick-only list; a leading empty
                // option, as in "|A|B", keeps it editable, and empty entries are never added.
                if (_options[0].Length > 0)
                {
                    cb.DropDownStyle = ComboBoxStyle.DropDownList;
                }
                foreach (string str in _options)
                {
                    if (str.Length > 0)
                        cb.Items.Add(str);
                }
                cb.Text = _value;
                return cb;
            }

            if (_type == typeof(DateTime))
            {
                DateTimePicker dtp = new DateTimePicker();
                dtp.Format = DateTimePickerFormat.Short;
                try
                {
                    // A parse failure is ignored and the picker keeps its own initial value.
                    dtp.Value = DateTime.Parse(_value, CultureInfo.InvariantCulture);
                }
                catch
                {
                }
                return dtp;
            }

            if (_type == typeof(TimeSpan))
            {
                DateTimePicker dtp = new DateTimePicker();
                dtp.Format = DateTimePickerFormat.Time;
                dtp.ShowUpDown = true;
                try
                {
                    // The value is parsed as a full date and time, and only the time part is
                    // shown.
                    dtp.Value = DateTime.Parse(_value, CultureInfo.InvariantCulture);
                }
                catch
                {
                }
                return dtp;
            }

            if (_type == typeof(bool))
            {
                CheckBox b = new CheckBox();
                // Only the exact lowercase "true" checks the box; "True" or "1" leave it
                // unchecked.
                bool isChecked = string.Compare(_value, "true", false) == 0;
                b.CheckState = isChecked ? CheckState.Checked : CheckState.Unchecked;
                return b;
            }

            if (_type == typeof(int) || _type == typeof(float) || _type == typeof(double))
            {
                TextBox t = new TextBox();
                t.KeyPress += new KeyPressEventHandler(numeric_KeyPress);
                double v;
                // The invariant default is reformatted for the user's culture, e.g. "1234.5" shows
                // as "1234,5" under a comma-decimal culture; an unparsable default leaves the box
                // empty.
                if (double.TryParse(_value, NumberStyles.Any, CultureInfo.InvariantCulture, out v))
                {
                    t.Text = v.ToString(CultureInfo.CurrentCulture);
                }
                return t;
            }

            // List and string parameters without options get a plain text box holding the raw
            // value.
            return new TextBox() { Text = _value };
        }
        /// <summary>
        /// Copies the control's content into _value as invariant text; _ctl must be the control
        /// CreateControl produced for this type, since each branch casts to it.
        /// </summary>
        internal void UpdateValueFromControl()
        {
            if (_type == typeof(DateTime))
            {
                DateTime dt = ((DateTimePicker)_ctl).Value;
                // Dates are stored as the invariant short date, so the time part is dropped, while
                // times below keep only hours and minutes.
                _value = string.Format(CultureInfo.InvariantCulture, "{0:d}", dt);
                return;
            }

            if (_type == typeof(TimeSpan))
            {
                DateTime dt = ((DateTimePicker)_ctl).Value;
                _value = string.Format(CultureInfo.InvariantCulture, "{0:t}", dt);
                return;
            }

            if (_type == typeof(bool))
            {
                _value = (((CheckBox)_ctl).Checked ? "true" : "false");
                return;
            }

            if (_type == typeof(int) || _type == typeof(float) || _type == typeof(double))
            {
                double v;
                // User text is parsed in the current culture and stored in invariant form; if
                // parsing fails, the previous _value is kept.
                if (double.TryParse(_ctl.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out v))
                {
                    _value = v.ToString(CultureInfo.InvariantCulture);
                }
                return;
            }

            // Combo boxes and text boxes end up here and store their text unchanged.
            _value = _ctl.Text;
        }

        /// <summary>
        /// Gets the name of the report parameter.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the data type of the parameter. The values could be any of the following:
        /// IList, DateTime, TimeSpan, Boolean, Integer, Double and String.
        /// </summary>
        public Type Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        public object Value
        {
            get
            {
                // Reads the live control rather than _value, so it reflects edits not yet copied
                // back; numeric text that does not parse comes back as the string.
                switch (_ctl)
                {
                    case TextBox tb:
                        if (_type == typeof(int) || _type == typeof(float) || _type == typeof(double))
                        {
                            if (double.TryParse(tb.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out var v))
                            {
                                return v;
                            }
                        }
                        return tb.Text;
                    case DateTimePicker dtp:
                        return dtp.Value;
                    case CheckBox cb:
                        return cb.Checked;
                    case ComboBox box:
                        return box.Text;
                    default:
                        return null;
                }
            }
            set
            {
                // Writes straight into the control and is dropped when there is none; a picker or
                // check box needs a DateTime or bool, or the cast throws.
                switch (_ctl)
                {
                    case TextBox tb:
                        if (_type == typeof(int) || _type == typeof(float) || _type == typeof(double))
                        {
                            double v = Convert.ToDouble(value);
                            tb.Text = v.ToString(CultureInfo.CurrentCulture);
                        }
                        else
                        {
                            tb.Text = string.Format("{0}", value);
                        }
                        break;
                    case DateTimePicker picker:
                        picker.Value = (DateTime)value;
                        break;
                    case CheckBox checkBox:
                        checkBox.Checked = (bool)value;
                        break;
                    case ComboBox comboBox:
                        comboBox.Text = string.Format("{0}", value);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Report parameter dialog which allow users to set parameters at runtime.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ReportParameterDialog : Form
    {
        /// <summary>
        /// Client width of the dialog; the label column, value column and three spacings fill it,
        /// so 400 - 152 - 3 * 8 leaves 224 for the value controls.
        /// </summary>
        private const int DLG_WIDTH = 400;
        private const int DLG_SPACING = 8;

        protected Button btnOK;
        protected Button btnCancel;
        ArrayList _parms;

        /// <summary>
        /// The whole form is built in the constructor, so the parameter list must be complete
        /// before the dialog is created.
        /// </summary>
        internal ReportParameterDialog(ArrayList parms)
        {
            _parms = parms;
            CreateDialog();
        }

        private void CreateDialog()
        {
            this.SuspendLayout();
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ReportParameterDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Script Editor";

            int top = DLG_SPACING;
            int parmLabelWidth = 152;
            int parmValueWidth = DLG_WIDTH - parmLabelWidth - DLG_SPACING * 3;
            Size lblSize = new Size(parmLabelWidth, 16);
            Size editSize = new Size(parmValueWidth, 20);
            // Each parameter gets a row with the label at x 8 and the editor at x 168 (label right
            // edge 160 plus 8), ending at 392 with an 8-pixel right margin; rows advance by the
            // editor height plus 4.
            for (int i = 0; i < _parms.Count; i++)
            {
                ReportParameter parm = (ReportParameter)_parms[i];
                Label lblPromptName = new Label()
                {
                    Location = new System.Drawing.Point(DLG_SPACING, top),
                    Name = "label" + parm._name,
                    Size = lblSize,
                    Text = parm._name
                };
                this.Controls.Add(lblPromptName);
                Control ctl = parm.CreateControl();
                ctl.Location = new System.Drawing.Point(lblPromptName.Right + DLG_SPACING, top - 2);
                ctl.Name = parm._name;
                ctl.Size = editSize;
                this.Controls.Add(ctl);

                // Linking the control here is what lets Value and UpdateValueFromControl read the
                // user's input.
                parm._ctl = ctl;

                top += ctl.Height + DLG_SPACING / 2;
            }

            // Buttons start one extra spacing below the last row.
            top += DLG_SPACING;

            this.btnOK = new Button();
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(DLG_SPACING, top);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(96, 24);
            this.btnOK.Text = "OK";
            this.Controls.Add(this.btnOK);

            this.btnCancel = new Button();
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(btnOK.Right + DLG_SPACING, top);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(96, 24);
            this.btnCancel.Text = "Cancel";
            this.Controls.Add(this.btnCancel);

            // Enter presses OK and Escape presses Cancel, each closing the form with its
            // DialogResult.
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;

            // Height covers the rows, the 24-pixel buttons and a bottom spacing; with no
            // parameters it is 8 + 8 + 24 + 8 = 48.
            this.ClientSize = new System.Drawing.Size(DLG_WIDTH, top + btnOK.Height + DLG_SPACING);
            this.ResumeLayout(false);
        }

        private void InitializeComponent()
        {
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "ReportParameterDialog";
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Each read wraps the same list in a new collection, so parameters and their controls stay
        /// shared with the dialog.
        /// </summary>
        internal ReportParameterCollection Parameters
        {
            get
            {
                return new ReportParameterCollection(_parms);
            }
        }
    }
}
