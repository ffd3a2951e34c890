namespace C1.FenleVel
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Represents parameter of report tag that is bool.
    /// </summary>
    public class TagBoolInputParams : TagInputParams
    {
        /// <summary>
        /// Creates a new instance of the <see cref="TagBoolInputParams"/> class.
        /// </summary>
        public TagBoolInputParams() : 
                base()
        {
        }
        /// <summary>
        /// Assigns one <see cref="T:C1.FenleVel.TagInputParams" /> object to another.
        /// </summary>
        /// <param name="source">A <see cref="T:C1.FenleVel.TagInputParams" /> object to be used as a source. </param>
        public override void AssignFrom(TagInputParams source)
        {
            // Nothing else needs copying because this params type keeps no settings of its own.
            base.AssignFrom(source);
        }
        /// <summary>
        /// Overrides <see cref="M:C1.FenleVel.TagInputParams.IsShowLabel" />.
        /// </summary>
        /// <returns>
        /// Always return <see langword="false" />.
        /// </returns>
        public override bool IsShowLabel()
        {
            // The check box shows the label as its own text, so a separate label would repeat it.
            return false;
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
            // The check box is as wide as allowed so a long label is not cut off.
            return new CheckBox { Width = maxWidth, Text = tag.LabelText };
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
            // A check box is always either ticked or not, so every entry is accepted.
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
            // The tag value becomes a bool whatever type it held before.
            tag.Value = ((CheckBox) control).Checked;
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
            // Any value that is not a bool, including null, shows as unticked.
            if (tag.Value is bool)
            {
                ((CheckBox) control).Checked = (bool) tag.Value;
            }
            else
            {
                ((CheckBox) control).Checked = false;
            }
        }
    }
}
