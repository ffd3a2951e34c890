using System;

namespace C1.FenleVel
{
    /// <summary>
    /// Provides data for the <see cref="C1PrintDocument.InputValueChanged"/> event.
    /// </summary>
    public class InputValueChangedEventArgs : EventArgs
    {
        private RenderInputBase _renderObject;

        /// <summary>
        /// Creates new instance of the <see cref="InputValueChangedEventArgs"/>.
        /// </summary>
        /// <param name="renderObject">Changed render input object.</param>
        public InputValueChangedEventArgs(RenderInputBase renderObject)
        {
            _renderObject = renderObject;
        }

        /// <summary>
        /// Changed render input object.
        /// </summary>
        public RenderInputBase RenderObject
        {
            get { return _renderObject; }
        }
    }
}
