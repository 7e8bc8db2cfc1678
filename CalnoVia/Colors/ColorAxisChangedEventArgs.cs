using System;

namespace CalnoVia.Colors
{
    /// <summary>
    /// Contains the event arguments for ColorAxisChanged events.
    /// </summary>
    public class ColorAxisChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the axis that has been selected for manipulation.
        /// </summary>
        public ColorAxis Axis { get; private set; }

        /// <summary>
        /// Initializes a new ColorAxisChangedEventArgs instance.
        /// </summary>
        /// <param name="axis">The newley selected axis.</param>
        public ColorAxisChangedEventArgs(ColorAxis axis)
        {
            // The axis is stored as given; no check is made that it is a defined ColorAxis value.
            Axis = axis;
        }
    }
}
