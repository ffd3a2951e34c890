namespace C1.FenleVel
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents parameter of report tag that is number.
    /// </summary>
    public class TagNumericInputParams : TagInputParams
    {
        /// <summary>
        /// Default minimum and maximum are the smallest and largest decimal values, so a new
        /// parameter has no practical range limit.
        /// </summary>
        internal static readonly decimal c_DefMinimum = new decimal(-1, -1, -1, true, 0);
        internal static readonly decimal c_DefMaximum = new decimal(-1, -1, -1, false, 0);
        internal static readonly decimal c_DefIncrement = new decimal(1);
        /// <summary>
        /// Zero decimal places shows whole numbers only.
        /// </summary>
        internal const int c_DefDecimalPlaces = 0;

        [XmlAttribute("MinValue")]
        private decimal _minimum;
        [XmlAttribute("MaxValue")]
        private decimal _maximum;
        [XmlAttribute("Increment")]
        private decimal _increment;
        /// <summary>
        /// Only DecimalPlaces uses DefaultValue; the decimal bounds rely on the ShouldSerialize
        /// methods below.
        /// </summary>
        [DefaultValue(0)]
        [XmlAttribute("DecimalPlaces")]
        private int _decimalPlaces;

        /// <summary>
        /// Creates a new instance of the <see cref="TagNumericInputParams"/> class.
        /// </summary>
        public TagNumericInputParams()
        {
            this._minimum = c_DefMinimum;
            this._maximum = c_DefMaximum;
            this._increment = c_DefIncrement;
        }
        /// <summary>
        /// Creates a new instance of the <see cref="TagNumericInputParams"/> class with specified minimum, maximum, increment
        /// and decimal places.
        /// </summary>
        /// <param name="minimum">The minimum acceptable value of the parameter.</param>
        /// <param name="maximum">The maximum acceptable value of the parameter.</param>
        /// <param name="increment">Increment.</param>
        /// <param name="decimalPlaces">Number of decimal places to display.</param>
        public TagNumericInputParams(decimal minimum, decimal maximum, decimal increment, int decimalPlaces)
        {
            // Defaults are set first and then overwritten, so every field ends up with the
            // argument passed in.
            this._minimum = c_DefMinimum;
            this._maximum = c_DefMaximum;
            this._increment = c_DefIncrement;
            this._minimum = minimum;
            this._maximum = maximum;
            this._increment = increment;
            this._decimalPlaces = decimalPlaces;
        }

        /// <summary>
        /// Kept under this exact name because serialization looks the method up by name to decide
        /// whether to write the value.
        /// </summary>
        [Obfuscation(Exclude=true)]
        private bool ShouldSerializeMinimum()
        {
            // Minimum is written only when it differs from the default, which keeps saved files
            // short.
            return (this._minimum != c_DefMinimum);
        }

        [Obfuscation(Exclude=true)]
        private bool ShouldSerializeMaximum()
        {
            return (this._maximum != c_DefMaximum);
        }

        [Obfuscation(Exclude=true)]
        private bool ShouldSerializeIncrement()
        {
            return (this._increment != c_DefIncrement);
        }
        /// <summary>
        /// Assigns one <see cref="T:C1.FenleVel.TagInputParams" /> object to another.
        /// </summary>
        /// <param name="source">A <see cref="T:C1.FenleVel.TagInputParams" /> object to be used as a source. </param>
        public override void AssignFrom(TagInputParams source)
        {
            // Base settings are copied for any source; the range settings only when the source is
            // also numeric.
            base.AssignFrom(source);
            TagNumericInputParams params2 = source as TagNumericInputParams;
            if (params2 != null)
            {
                this._minimum = params2._minimum;
                this._maximum = params2._maximum;
                this._increment = params2._increment;
                this._decimalPlaces = params2._decimalPlaces;
            }
        }
        /// <summary>
        /// Gets or sets the minimum acceptable value of the parameter.
        /// </summary>
        public decimal Minimum
        {
            get
            {
                return this._minimum;
            }
            set
            {
                this._minimum = value;
            }
        }
        /// <summary>
        /// Gets or sets the maximum acceptable value of the parameter.
        /// </summary>
        public decimal Maximum
        {
            get
            {
                return this._maximum;
            }
            set
            {
                this._maximum = value;
            }
        }
        /// <summary>
        /// Gets or sets a value controlling by how much will the values in a control change when the up and down arrows are
        /// clicked.
        /// </summary>
        public decimal Increment
        {
            get
            {
                return this._increment;
            }
            set
            {
                this._increment = value;
            }
        }
        /// <summary>
        /// Gets or sets the number of decimal places to display in the control.
        /// </summary>
        public int DecimalPlaces
        {
            get
            {
                return this._decimalPlaces;
            }
            set
            {
                this._decimalPlaces = value;
            }
        }

        /// <summary>
        /// When implemented in a derived class, creates and returns a control that is used as a parameter editor.
        /// Overrid e this method to create lists that choose one item from the drop-down list, choose one item
        /// from the list, or list give other controls to choose or enter a parameter value. For example, you
        /// could create a lists that use a spin box to enter a numeric value instead the value list. Or selection
        /// one item from the list can open special dialog window.
        /// </summary>
        /// <param name="tag">A <see cref="T:C1.FenleVel.Tag" /> object that contains the parameter.</param>
        /// <param name="maxWidth">Max width of the control.</param>
        /// <returns>Created control to enter the parameter value.</returns>
        public override Control CreateControl(Tag tag, int maxWidth)
        {
            // The control keeps the range, step and decimal places; maxWidth is not applied, so it
            // keeps its default width.
            return new NumericUpDown { Minimum = this._minimum, Maximum = this._maximum, Increment = this._increment, DecimalPlaces = this._decimalPlaces };
        }
        /// <summary>
        /// This method is valid in case then the <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" /> method returns
        /// a non-<see langword="null" /> value.
        /// </summary>
        /// <param name="control"><see cref="T:System.Windows.Forms.Control" /> that is used as a parameter editor and was created by the
        /// <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" /> method.</param>
        /// <param name="tag">A <see cref="T:C1.FenleVel.Tag" /> object that contains the parameter.</param>
        /// <param name="errorMessage">When this method returns, contains an error message if the method returned
        /// <see langword="false" />.</param>
        /// <returns>
        /// <see langword="true" /> if the value specified in the <paramref name="control" /> is valid; otherwise,
        /// <see langword="false" />.
        /// </returns>
        public override bool CheckValue(Control control, Tag tag, ref string errorMessage)
        {
            // NumericUpDown keeps its value within its own bounds, and this check reports any
            // value outside the params range.
            decimal num = ((NumericUpDown) control).Value;
            if ((num < this._minimum) || (num > this._maximum))
            {
                // The message names the parameter and shows both bounds.
                errorMessage = string.Format(Strings.TagInputParams.InvalidValueRange, tag.LabelText, this._minimum, this._maximum);
                return false;
            }
            return true;
        }
        /// <summary>
        /// In a derived class, moves the parameter value from the parameter editor to the <see cref="T:C1.FenleVel.Tag" />
        /// object. This method is valid only for the control which is created by the <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" />
        /// method.
        /// </summary>
        /// <param name="control">Control that is used as parameter editor and was created by the
        /// <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" /> method.</param>
        /// <param name="tag">A <see cref="T:C1.FenleVel.Tag" /> object that contains the parameter.</param>
        public override void ControlValueToTag(Control control, Tag tag)
        {
            decimal num;
            Type type = tag.Type;
            // A tag with a declared type keeps that type; only a tag without one takes its type
            // from the current value.
            if (tag.Type == null)
            {
                if (tag.Value == null)
                {
                    // A tag with no type and no value gets a decimal.
                    type = typeof(decimal);
                }
                else
                {
                    type = tag.Value.GetType();
                    if (((type == typeof(byte)) || (type == typeof(sbyte))) || (((type == typeof(short)) || (type == typeof(ushort))) || ((type == typeof(int)) || (type == typeof(uint)))) || ((type == typeof(long)) || (type == typeof(ulong))))
                    {
                        // Any whole-number type without a declared tag type is widened to long, so
                        // a byte 5 comes back as long 5.
                        type = typeof(long);
                    }
                    else if (((type == typeof(float)) || (type == typeof(double))) || (type == typeof(decimal)))
                    {
                        // Any floating type is stored back as decimal.
                        type = typeof(decimal);
                    }
                }
            }
            // The casts below throw OverflowException when the value does not fit; a byte tag with
            // 300 entered fails.
            if (type == typeof(byte))
            {
                tag.Value = (byte) ((NumericUpDown) control).Value;
            }
            else if (type == typeof(sbyte))
            {
                tag.Value = (sbyte) ((NumericUpDown) control).Value;
            }
            else if (type == typeof(short))
            {
                tag.Value = (short) ((NumericUpDown) control).Value;
            }
            else if (type == typeof(ushort))
            {
                tag.Value = (ushort) ((NumericUpDown) control).Value;
            }
            else if (type == typeof(int))
            {
                tag.Value = (int) ((NumericUpDown) control).Value;
            }
            else if (type == typeof(uint))
            {
                tag.Value = (uint) ((NumericUpDown) control).Value;
            }
            else if (type == typeof(long))
            {
                tag.Value = (long) ((NumericUpDown) control).Value;
            }
            else if (type == typeof(ulong))
            {
                tag.Value = (ulong) ((NumericUpDown) control).Value;
            }
            else if (type == typeof(float))
            {
                tag.Value = (float) ((NumericUpDown) control).Value;
            }
            else if (type == typeof(double))
            {
                tag.Value = (double) ((NumericUpDown) control).Value;
            }
            else
            {
                // Any type not listed above, including a non-numeric declared type, gets the plain
                // decimal.
                num = ((NumericUpDown) control).Value;
                tag.Value = num;
            }
        }
        /// <summary>
        /// In a derived class, moves the parameter value from the <see cref="T:C1.FenleVel.Tag" />
        /// object to the parameter editor. This method is valid only for the control which is created by the <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" />
        /// method.
        /// </summary>
        /// <param name="control">Control that is used as parameter editor and was created by the
        /// <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" /> method.</param>
        /// <param name="tag">A <see cref="T:C1.FenleVel.Tag" /> object that contains the parameter.</param>
        public override void TagValueToControl(Control control, Tag tag)
        {
            decimal num;
            // Any non-number value, including null, puts the editor at its minimum.
            if (Utils.IsNumber(tag.Value))
            {
                // The value passes through double, so very large or very precise decimals can lose
                // digits; a value outside the control's range makes NumericUpDown throw.
                num = (decimal) (double) Utils.AsNumber(tag.Value);
                ((NumericUpDown) control).Value = num;
            }
            else
            {
                ((NumericUpDown) control).Value = this._minimum;
            }
        }
    }
}
