using System.ComponentModel.Design;
using System.ComponentModel;
using C1.FenleVel.Design.Localization;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using C1.FenleVel.Localization;

namespace C1.FenleVel.Design
{
    /// <summary>
    /// Defines a smart tag for localizing strings resources for various controls.
    /// </summary>
    public class LocalizeActionList : DesignerActionList
    {
        /// <summary>
        /// Kept so the smart-tag action can open the strings designer for the same designer that
        /// created this list.
        /// </summary>
        ComponentDesigner _designer;

        /// <summary>
        /// Initializes a new instance of the LocalizeActionList class.
        /// </summary>
        public LocalizeActionList(IComponent component, ComponentDesigner designer)
            : base(component)
        {
            _designer = designer;
        }

        /// <summary>
        /// Returns a collection of DesignerActionItem objects contained in the list.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            // A single item; the last argument true lists it under the designer verbs as well as
            // in the smart-tag panel.
            return new DesignerActionItemCollection()
            {
                new DesignerActionMethodItem(this, "Localize",
                    DesignLocalizationStrings.Localizer.DesignActionCaption, true)
            };
        }

        /// <summary>
        /// Displays Localization designer.
        /// </summary>
        public void Localize()
        {
            StringsDesigner.DoOpenDesigner(_designer);
        }

        /// <summary>
        /// Displays Localization designer.
        /// </summary>
        /// <param name="designer">The component designer.</param>
        public static void Localize(ComponentDesigner designer)
        {
            // Lets callers open the same strings designer without creating an action list.
            StringsDesigner.DoOpenDesigner(designer);
        }
    }
}
