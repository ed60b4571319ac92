/*
 * Defines the button palette: one base colour plus blends of it toward white or another colour,
 * read by the rendering code each time it paints.
 */
using Grasshopper.Kernel;
using Rhino.UI;
using System.Drawing;

namespace CustomUI
{
    public class ButtonColours
    {
        static readonly Color Primary = Color.FromArgb(255, 129, 127, 136);
        /// <summary>
        /// With ratio 0.32 each channel is 0.32 * 255 + 0.68 * base, cut down by the int cast, so
        /// red is 81.6 + 87.72 = 169.32, giving 169.
        /// </summary>
        static readonly Color Primary_light = WhiteOverlay(Primary, 0.32);
        static readonly Color Primary_dark = Overlay(Primary, Color.Black, 0.32);

        /// <summary>
        /// Each Brush property builds a new SolidBrush on every read, so the caller owns it and
        /// must dispose it; the two Brushes members are shared system brushes instead.
        /// </summary>
        public static Brush ButtonColor => new SolidBrush(Primary);
        public static Brush ClickedButtonColor => new SolidBrush(Primary_light);
        public static Color BorderColour => Primary_dark;
        public static Color ClickedBorderColour => Primary;
        public static Color SpacerColour => Color.DarkGray;
        public static Brush AnnotationTextDark => Brushes.Black;
        public static Brush AnnotationTextBright => Brushes.White;
        public static Brush ClickedButtonColour => new SolidBrush(Primary_light);
        public static Brush HoverButtonColour => new SolidBrush(Overlay(Primary, Color.Black, 0.04));
        public static Color HoverBorderColour => WhiteOverlay(Primary, 0.86);
        /// <summary>
        /// The result is always opaque whatever the inputs' alpha; a ratio outside 0 to 1 can push
        /// a channel outside 0..255, and FromArgb then throws.
        /// </summary>
        public static Color WhiteOverlay(Color original, double ratio)
        {
            Color white = Color.White;
            return Color.FromArgb(255,
                (int)(ratio * white.R + (1 - ratio) * original.R),
                (int)(ratio * white.G + (1 - ratio) * original.G),
                (int)(ratio * white.B + (1 - ratio) * original.B));
        }

        public static Color Overlay(Color original, Color overlay, double ratio)
        {
            return Color.FromArgb(255,
                (int)(ratio * overlay.R + (1 - ratio) * original.R),
                (int)(ratio * overlay.G + (1 - ratio) * original.G),
                (int)(ratio * overlay.B + (1 - ratio) * original.B));
        }
    }

}
