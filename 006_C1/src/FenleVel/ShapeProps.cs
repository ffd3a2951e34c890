using System;

using C1.FenleVel.Serialization;
using System.ComponentModel;

namespace C1.FenleVel
{
    /// <summary>
    /// Abstract class which equals to a collection of coordinate units of measure to 
    /// specify certain shape using reference points.
    /// </summary>
    [C1ClassSerialization(true)]
    public abstract class ShapeProps
    {
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeProps"/> class.
        /// </summary>
        public ShapeProps()
        {
        }

        #endregion Ctor

        /// <summary>
        /// Checks whether the coordinate is specified by a valid <see cref="LengthBase"/> 
        /// instance (length, percentage, font unit, reference point).
        /// </summary>
        /// <param name="coord">Coordinate.</param>
        /// <param name="possibleTypes">Possible types.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void CheckCoord(LengthBase coord, Type[] possibleTypes)
        {
            // Passes if the coordinate is an instance of any listed type, including subclasses. A
            // null coord matches none and throws, as does an empty list.
            foreach (Type t in possibleTypes)
            {
                if (t.IsInstanceOfType(coord))
                    return;
            }
            throw new Exception(Strings.RenderShapeBase.Errors.InvalidTypeOfCoord);
        }

        /// <summary>
        /// Assigns new values from another instance of this class.
        /// </summary>
        /// <param name="source">An instance from which we copy parameters.</param>
        public virtual void AssignFrom(ShapeProps source)
        {
        }
    }
}
