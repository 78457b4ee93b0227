/*
 * Shows a window sized and placed to match a given screen rectangle, with a red outline two units
 * thick of the same size drawn on its canvas, to mark a control's bounds.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GoldenEye.View
{
    /// <summary>
    /// Drawing a red rectangle around a control.
    /// </summary>
    public partial class Rectangle : Window
    {

        /// <summary>
        /// This constructor skips InitializeComponent, so no XAML content or canvas is loaded.
        /// </summary>
        public Rectangle()
        {
        }

        /// <summary>
        /// Constructs new Rectangle.
        /// </summary>
        /// <param name="boundingRectangle">Controls Rectangle</param>
        public Rectangle(Rect boundingRectangle)
        {
            InitializeComponent();
            try
            {
                var rect = new System.Windows.Shapes.Rectangle
                {
                    Height = boundingRectangle.Height,
                    Width = boundingRectangle.Width,
                    Stroke = Brushes.Red,
                    StrokeThickness = 2
                };
                // Inserting at index zero puts the outline beneath any children the canvas already
                // holds.
                canvas1.Children.Insert(0, rect);

                Height = boundingRectangle.Height;
                Width = boundingRectangle.Width;
                Left = boundingRectangle.Left;
                Top = boundingRectangle.Top;

            }
            catch (Exception)
            {
            }
        }
    }
}
