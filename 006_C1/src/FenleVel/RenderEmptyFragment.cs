using System.Drawing;

namespace C1.FenleVel
{
    /// <summary>
    /// Represents a special kind of <see cref="RenderFragment"/> which does not render any content.
    /// </summary>
    public class RenderEmptyFragment : RenderFragment
    {
        /// <summary>
        /// Initializes a new instance of the RenderEmptyFragment.
        /// </summary>
        internal RenderEmptyFragment()
        {
        }
        internal RenderEmptyFragment(RenderObject ro)
            : base(ro)
        {
        }

        /// <summary>
        /// The empty-content flag is added to whatever flags the base reports, so base behaviour is
        /// kept.
        /// </summary>
        protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
        {
            return base.GetDrawingFlags(renderInputControls) | DrawingFlagsEnum.ContentIsEmpty;
        }

        /// <summary>
        /// An empty fragment never takes space on its own: every auto-size query yields 0 whatever
        /// size is passed in.
        /// </summary>
        protected internal override void GetContentAutoWidth(double height, ref double width)
        {
            width = 0;
        }

        protected internal override void GetContentAutoHeight(double width, ref double height)
        {
            height = 0;
        }

        protected internal override void GetContentAutoSize(ref double width, ref double height)
        {
            width = 0;
            height = 0;
        }

        /// <summary>
        /// Left empty on purpose, so nothing is drawn for this fragment.
        /// </summary>
        protected override void InternalDraw(Graphics graphics, Rectangle boundsRect, Rectangle drawingBoundsRect, bool renderInputControls, bool renderChildren)
        {
        }

        /// <summary>
        /// Gets the <see cref="RenderEmpty"/> represented by this <see cref="RenderEmptyFragment"/> object.
        /// </summary>
        public RenderEmpty RenderObject
        {
            get { return (RenderEmpty)base.RenderObject; }
        }
    }
}
