using System;
using System.Drawing;

namespace CalnoVia.Colors
{
    /// <summary>
    /// Contains the event arguments for ColorControlChanged events.
    /// </summary>
    public class ColorControlChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the new drawing color.
        /// </summary>
        public Color RGB { get; private set; }

        /// <summary>
        /// Gets the horizontal position of the color.
        /// </summary>
        public int X { get; private set; }

        /// <summary>
        /// Gets the vertical position of the color.
        /// </summary>
        public int Y { get; private set; }

        /// <summary>
        /// Initializes a new ColorControlChangedEventArgs instance.
        /// </summary>
        /// <param name="rgb">The new System.Drawing.Color.</param>
        public ColorControlChangedEventArgs(Color rgb) : this(rgb, 0, 0) { }

        /// <summary>
        /// Initializes a new ColorControlChangedEventArgs instance.
        /// </summary>
        /// <param name="rgb">The new System.Drawing.Color.</param>
        /// <param name="x">The horizontal position.</param>
        /// <param name="y">The vertical position.</param>
        public ColorControlChangedEventArgs(Color rgb, int x, int y)
        {
            // The single-argument constructor passes 0, 0 for the position.
            RGB = rgb;
            X = x;
            Y = y;
        }
    }
}
