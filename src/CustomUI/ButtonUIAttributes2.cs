/*
 * Adds two clickable buttons under a Grasshopper component's standard body and runs a supplied
 * action when one is clicked. Layout grows the component bounds and records one rectangle per
 * button; Render paints the buttons from the press and hover flags; the mouse handlers update
 * those flags and ask for repaints. A click counts only when the left button goes down and comes
 * up on the same button. That release calls start_action, which shuts out later releases until
 * stop_action is called from outside or the handler throws.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

using Rhino.Geometry;
using Rhino;

namespace CustomUI
{
    public class ButtonUIAttributes2 : GH_ComponentAttributes
    {
        private readonly string buttonText1;
        private readonly string buttonText2;

        /// <summary>
        /// Button rectangles in canvas coordinates, recomputed on each Layout and used both for
        /// drawing and for hit tests.
        /// </summary>
        private RectangleF ButtonBounds1;
        private RectangleF ButtonBounds2;

        private readonly Action action1;
        private readonly Action action2;

        /// <summary>
        /// Set by a left press inside the matching button and cleared by stop_action; drawn as the
        /// pressed look.
        /// </summary>
        private bool mouseDown1;
        private bool mouseDown2;

        /// <summary>
        /// At most one of these is true, because moving over one button clears the other.
        /// </summary>
        private bool mouseOver1;
        private bool mouseOver2;

        /// <summary>
        /// True from start_action until stop_action; while true, every mouse-up is only logged and
        /// passed to the base class.
        /// </summary>
        private bool in_action;

        public ButtonUIAttributes2(GH_Component owner, string displayText1, string displayText2, Action clickHandle1, Action clickHandle2) : base(owner)
        {
            this.buttonText1 = displayText1;
            this.buttonText2 = displayText2;

            this.action1 = clickHandle1;
            this.action2 = clickHandle2;
            this.in_action = false;
        }

        /// <summary>
        /// Places the buttons below the bounds the base layout produced, then enlarges Bounds to
        /// hold them. For base bounds X 0, Y 0, width 100, height 60: button 1 sits at (4, 65) and
        /// is 92 by 20, button 2 starts at 60 + 5 + 20 + 5 = 90, and the new height is 60 + 40 + 15
        /// = 115, which leaves a 5-unit margin under button 2.
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
            int ButtonHeight = 20;
            int SpacerHeight = 5;
            int Offset = 2;

            // Add button bounds area
            ButtonBounds1 = new RectangleF(Bounds.X + 2 * Offset,
                Bounds.Bottom + SpacerHeight,
                Bounds.Width - 4 * Offset, ButtonHeight);

            int ButtonGap = 0;
            // Both rectangles read Bounds.Bottom before Bounds is reassigned below; reassigning it
            // earlier would push the buttons down by the added height.
            ButtonBounds2 = new RectangleF(Bounds.X + 2 * Offset,
                Bounds.Bottom + ButtonGap + SpacerHeight + ButtonHeight + SpacerHeight,
                Bounds.Width - 4 * Offset, ButtonHeight);

            // Expand component bounds to include button
            Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width,
                Bounds.Height + ButtonHeight * 2 + SpacerHeight * 3 + ButtonGap);
        }

        /// <summary>
        /// The base draws the component first, so the buttons paint on top of it; they are drawn
        /// only in the Objects channel, so other channels do not repeat them.
        /// </summary>
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel); // Call the base method to render the default UI

            if (channel == GH_CanvasChannel.Objects)
            {
                // Render button
                RenderButton(canvas, graphics, ButtonBounds1, buttonText1, mouseDown1, mouseOver1);
                RenderButton(canvas, graphics, ButtonBounds2, buttonText2, mouseDown2, mouseOver2);
            }
        }

        /// <summary>
        /// Builds a closed path clockwise from the top-left corner, each corner a quarter arc of
        /// the given radius; a radius of 0 gives a plain rectangle. With overlay, the shape is cut
        /// to a top band one diameter high, rounded on top and straight along its bottom. The
        /// caller owns the returned path and disposes it.
        /// </summary>
        public static GraphicsPath RoundedRect(RectangleF bounds, int radius, bool overlay = false)
        {
            RectangleF rect = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);

            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            RectangleF arc = new RectangleF(rect.Location, size);
            GraphicsPath path = new GraphicsPath();

            if (overlay)
            {
                rect.Height = diameter;
            }

            // This check comes after the overlay trim, so a zero radius with overlay yields a
            // rectangle of zero height.
            if (radius == 0)
            {
                path.AddRectangle(rect);
                return path;
            }

            // GDI+ angles: 180 is the left side, and the sweep of 90 runs clockwise to the top;
            // the next arc at 270 covers the top-right corner.
            path.AddArc(arc, 180, 90);
            arc.X = rect.Right - diameter;
            path.AddArc(arc, 270, 90);

            if (!overlay)
            {
                arc.Y = rect.Bottom - diameter;
                path.AddArc(arc, 0, 90);
                arc.X = rect.Left;
                path.AddArc(arc, 90, 90);
            }
            else
            {
                // Bottom edge drawn from right to left; CloseFigure then joins it back to the
                // start of the first arc.
                path.AddLine(new PointF(rect.X + rect.Width, rect.Y + rect.Height), new PointF(rect.X, rect.Y + rect.Height));
            }

            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Fill priority is pressed, then hovered, then normal, and a pressed button also gets a
        /// thicker border in the base colour. The three fill brushes are new instances from
        /// ButtonColours and are disposed at the end; the text brush is a shared system brush and
        /// is left alone.
        /// </summary>
        private void RenderButton(GH_Canvas canvas, Graphics graphics, RectangleF buttonBounds, string buttonText, bool mouseDown, bool mouseOver)
        {
            var roundedPath = RoundedRect(buttonBounds, 2);

            // Define button colors and states
            var normalColor = ButtonColours.ButtonColor;
            var mouseOverColor = ButtonColours.HoverButtonColour;
            var mouseDownColor = ButtonColours.ClickedButtonColour;
            // Render button rectangle with rounded corners
            var color = mouseOver ? mouseOverColor : normalColor;
            graphics.FillPath(mouseDown ? mouseDownColor : color, roundedPath);
            Pen darkenedBorderPen = new Pen(mouseDown ? ButtonColours.ClickedBorderColour : ButtonColours.BorderColour, mouseDown ? 0.8f : 0.5f);
            graphics.DrawPath(darkenedBorderPen, roundedPath);

            // Render button text
            graphics.DrawString(buttonText, GH_FontServer.Standard, ButtonColours.AnnotationTextBright, buttonBounds, GH_TextRenderingConstants.CenterCenter);
            roundedPath.Dispose();
            normalColor.Dispose();
            mouseOverColor.Dispose();
            mouseDownColor.Dispose();
            darkenedBorderPen.Dispose();
        }

        /// <summary>
        /// Only a left press inside a button is handled, and button 1 is tested first. Capture
        /// keeps the mouse routed to this object so that RespondToMouseUp sees the release.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (ButtonBounds1.Contains(e.CanvasLocation))
                {
                    // Handle button click
                    mouseDown1 = true;
                    Owner.OnDisplayExpired(false);
                    return GH_ObjectResponse.Capture; // Handled the event
                }
                if (ButtonBounds2.Contains(e.CanvasLocation))
                {
                    // Handle button click
                    mouseDown2 = true;
                    Owner.OnDisplayExpired(false);
                    return GH_ObjectResponse.Capture; // Handled the event
                }
            }
            return base.RespondToMouseDown(sender, e); // Call the base method for default behavior
        }

        /// <summary>
        /// Marks both buttons pressed, not only the clicked one, so both look busy while the action
        /// runs.
        /// </summary>
        public void start_action()
        {
            in_action = true;
            mouseDown1 = true;
            mouseDown2 = true;
            Owner.OnDisplayExpired(false);
        }

        /// <summary>
        /// Public so that the running action can end the busy state; clears every press flag and
        /// repaints.
        /// </summary>
        public void stop_action()
        {
            mouseDown1 = false;
            mouseDown2 = false;
            in_action = false;
            Owner.OnDisplayExpired(false);
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Checked before the button tests, so no release can start a second action while one
            // is running; the press flags are left unchanged.
            if (in_action)
            {
                RhinoApp.WriteLine("mouse press ignored");
                return base.RespondToMouseUp(sender, e);
            }
            if (e.Button == MouseButtons.Left)
            {
                if (ButtonBounds1.Contains(e.CanvasLocation))
                {
                    // Requires the press to have started on this same button; a press on button 2
                    // released over button 1 falls through to stop_action below.
                    if (mouseDown1)
                    {
                        // start_action is called before the handler, so the handler may call
                        // stop_action itself, either before it returns or later. A handler that throws
                        // has the buttons released here.
                        start_action();
                        try { action1(); } catch { stop_action(); throw; }
                        // in_action is still true on return, so the buttons stay drawn pressed
                        // until stop_action runs.
                        return GH_ObjectResponse.Ignore; // Handled the event
                    }
                }
                else if (ButtonBounds2.Contains(e.CanvasLocation))
                {
                    if (mouseDown2)
                    {
                        start_action();
                        try { action2(); } catch { stop_action(); throw; }
                        return GH_ObjectResponse.Ignore; // Handled the event
                    }
                }
            }
            // A release that runs no action ends the press; stop_action draws both buttons released.
            stop_action();
            return base.RespondToMouseUp(sender, e);// Call the base method for default behavior
        }

        /// <summary>
        /// Over a button, this sets that button's flag, clears the other, shows a hand cursor and
        /// repaints on every move. Leaving both buttons clears the flags once, restores the cursor
        /// and returns Release; later moves outside go to the base handler.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (ButtonBounds1.Contains(e.CanvasLocation))
            {
                mouseOver1 = true;
                mouseOver2 = false;
                Owner.OnDisplayExpired(false);
                sender.Cursor = Cursors.Hand; // Set the cursor to a pointing hand
                return GH_ObjectResponse.Handled; // Handled the event
            }
            if (ButtonBounds2.Contains(e.CanvasLocation))
            {
                mouseOver2 = true;
                mouseOver1 = false;
                Owner.OnDisplayExpired(false);
                sender.Cursor = Cursors.Hand; // Set the cursor to a pointing hand
                return GH_ObjectResponse.Handled; // Handled the event
            }
            else if (mouseOver1 || mouseOver2)
            {
                mouseOver1 = false;
                mouseOver2 = false;
                Owner.OnDisplayExpired(false);
                Instances.CursorServer.ResetCursor(sender);
                return GH_ObjectResponse.Release;
            }
            return base.RespondToMouseMove(sender, e); // Call the base method for default behavior
        }
    }
}
