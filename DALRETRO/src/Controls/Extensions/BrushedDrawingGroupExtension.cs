/*
 * Markup extension that yields a recoloured copy of a DrawingGroup by applying the given Brush and
 * Pen to its geometry drawings.
 */
using System;
using System.Windows.Markup;
using System.Windows.Media;

namespace DALRETRO.Controls.Extensions
{
    public class BrushedDrawingGroupExtension : MarkupExtension
    {
        /// <summary>
        /// Simple DrawingGroup, Resources\Images\Path.xaml, ResourceKey=ResKey
        /// </summary>
        public DrawingGroup DrawingGroup { get; set; }

        /// <summary>
        /// Brush by markupExtension
        /// 
        /// {local:SolidColorBrush HexColor="{DynamicResource fr4HoverForeground}"}
        /// </summary>
        public Brush Brush { get; set; }

        /// <summary>
        /// Simple Pen
        /// </summary>
        public Pen Pen { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Each use works on its own clone, so the shared DrawingGroup resource stays
            // unchanged.
            var clone = DrawingGroup.Clone();

            foreach (var drawing in clone.Children)
            {
                // Only direct GeometryDrawing children are recoloured; nested groups and other
                // drawing types keep their own brushes, and a null Brush or Pen is assigned as it
                // is.
                if (drawing is GeometryDrawing geometryDrawing)
                {
                    geometryDrawing.Brush = Brush;
                    geometryDrawing.Pen = Pen;
                }
            }

            return clone;
        }
    }
}
