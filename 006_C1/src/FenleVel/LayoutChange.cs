using System;
using System.Drawing.Printing;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
    #region ** LayoutChangeBase

	/// <summary>
	/// The LayoutChangeBase class is abstract base for LayoutChangeXxx classes.
    /// Those classes can be used to change layout of a subreport after database
    /// fetch (for example to display the report column-wise).
	/// </summary>
    [C1ClassSerialization(true)]
	public abstract class LayoutChangeBase : ICloneable
	{
        /// <summary>
        /// Hook for subclasses that need the owning document; the base keeps nothing.
        /// </summary>
        internal virtual void SetDocument(C1PrintDocument doc)
        {}

        /// <summary>
        /// Subclasses add any fonts they use to the collected set; the base uses none.
        /// </summary>
        internal virtual void GetFonts(C1PrintDocument.UniqueFonts fonts)
        {}

        /// <summary>
        /// Copies the contents from another object.
        /// </summary>
        /// <param name="source">The object to copy from.</param>
        public virtual void AssignFrom(LayoutChangeBase source)
        { }

        /// <summary>
        /// Creates a copy of this object.
        /// </summary>
        /// <returns>A copy of this object.</returns>
        public LayoutChangeBase Clone()
        {
            // Looks up a parameterless constructor of the runtime type, public or not, so every
            // subclass clones as its own type; a subclass without one leaves ctor null and the
            // Invoke below fails.
            ConstructorInfo ctor = GetType().GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Utils.EmptyTypeArray, null);

            // The fresh instance carries only default state; everything copied from the source
            // must come through AssignFrom, so subclasses with fields must override it.
            LayoutChangeBase obj = (LayoutChangeBase)ctor.Invoke(null);
            obj.AssignFrom(this);
            return obj;
        }

        #region ** ICloneable interface
        /// <summary>
        /// Explicit interface member so the public Clone can return the typed LayoutChangeBase.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        /// <summary>
        /// Subclasses drop any cached layout fragments here; the base has none to clear.
        /// </summary>
        internal virtual void ClearFragments()
        {}
    }
    #endregion

    #region ** LayoutChangeNewColumn

    /// <summary>
    /// The LayoutChangeNewColumn class causes an object it is attached to to
    /// start from a new column.
    /// </summary>
    public class LayoutChangeNewColumn : LayoutChangeBase
    {

    }
    #endregion

    #region ** LayoutChangeNewLine

    /// <summary>
    /// The LayoutChangeNewLine class causes an object it is attached to to
    /// start from a new line.
    /// </summary>
    public class LayoutChangeNewLine : LayoutChangeBase
    {

    }
    #endregion 

}
