// Stand-in for Grasshopper's canvas side: component attributes (layout, drawing, mouse), the canvas, capsules,
// palettes, text constants and the cursor server. They draw with System.Drawing onto the canvas's Graphics, so the
// example host can save a component's drawing as a picture.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static class Instances
    {
        public static GH_CursorServer CursorServer { get; } = new GH_CursorServer();
    }

    public class GH_CursorServer
    {
        public void ResetCursor(GH_Canvas canvas) => canvas.Cursor = Cursors.Default;
    }
}

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(PointF canvasLocation, MouseButtons button)
        {
            CanvasLocation = canvasLocation;
            Button = button;
        }
        public PointF CanvasLocation { get; }
        public MouseButtons Button { get; }
    }

    public static class GH_TextRenderingConstants
    {
        public static StringFormat CenterCenter => new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        public static StringFormat NearCenter => new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
    }
}

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { Groups, Wires, Objects, Overlay }
    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }
    public enum GH_Palette { Normal, Black, White }

    public class GH_Canvas
    {
        public Graphics Graphics { get; set; }
        public Cursor Cursor { get; set; } = Cursors.Default;
    }

    public class GH_Capsule : System.IDisposable
    {
        readonly RectangleF box;
        readonly GH_Palette palette;
        GH_Capsule(RectangleF box, GH_Palette palette) { this.box = box; this.palette = palette; }

        public static GH_Capsule CreateCapsule(RectangleF box, GH_Palette palette) => new GH_Capsule(box, palette);

        public void Render(Graphics graphics, bool selected, bool locked, bool hidden)
        {
            Color fill = palette == GH_Palette.Black ? Color.FromArgb(40, 40, 40)
                : palette == GH_Palette.White ? Color.White : Color.FromArgb(200, 200, 200);
            if (locked) fill = Color.FromArgb(fill.A / 2, fill);
            using (var brush = new SolidBrush(fill)) graphics.FillRectangle(brush, box);
            using (var pen = new Pen(selected ? Color.Green : Color.Black)) graphics.DrawRectangle(pen, box.X, box.Y, box.Width, box.Height);
        }

        public void Dispose() { }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public class GH_ComponentAttributes
    {
        /// <summary>
        /// Every component here is 150 units wide with 20-unit rows, whatever its names, unlike
        /// Grasshopper, which sizes a component to its contents.
        /// </summary>
        const float Width = 150, RowHeight = 20;

        public GH_ComponentAttributes(GH_Component owner) { Owner = owner; }

        public GH_Component Owner { get; }
        public PointF Pivot { get; set; }
        public RectangleF Bounds { get; set; }
        public bool Selected { get; set; }
        /// <summary>The component's own box, as the base layout made it.</summary>
        protected RectangleF ContentBox { get; private set; }

        public void PerformLayout() => Layout();
        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel) => Render(canvas, canvas.Graphics, channel);

        /// <summary>One row per input or output, whichever are more.</summary>
        protected virtual void Layout()
        {
            int rows = System.Math.Max(1, System.Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count));
            Bounds = ContentBox = new RectangleF(Pivot.X, Pivot.Y, Width, rows * RowHeight + RowHeight);
        }

        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Objects)
                RenderComponentCapsule(canvas, graphics, true, true, false, true, true, true);
        }

        /// <summary>Draws the component's box with its name and its inputs' and outputs' nicknames.</summary>
        protected void RenderComponentCapsule(GH_Canvas canvas, Graphics graphics, bool drawComponentBaseBox, bool drawComponentNameBox,
            bool drawJaggedEdges, bool drawParameterGrips, bool drawParameterNames, bool drawZuiElements)
        {
            // Of the flags, only drawParameterNames has an effect in this stub, and the box is a
            // plain rectangle; Grasshopper honours each flag and draws a rounded capsule.
            using (GH_Capsule capsule = GH_Capsule.CreateCapsule(ContentBox, GH_Palette.Normal))
                capsule.Render(graphics, Selected, Owner.Locked, Owner.Hidden);
            var title = new RectangleF(ContentBox.X, ContentBox.Y, ContentBox.Width, RowHeight);
            graphics.DrawString(Owner.NickName, GH_FontServer.Standard, Brushes.Black, title, GUI.GH_TextRenderingConstants.CenterCenter);
            if (!drawParameterNames) return;
            foreach (var side in new[] { Owner.Params.Input, Owner.Params.Output })
                for (int i = 0; i < side.Count; i++)
                {
                    float x = side == Owner.Params.Input ? ContentBox.X + 4 : ContentBox.X + ContentBox.Width / 2 + 4;
                    graphics.DrawString(side[i].NickName, GH_FontServer.Standard, Brushes.Black,
                        new RectangleF(x, ContentBox.Y + RowHeight * (i + 1), ContentBox.Width / 2 - 8, RowHeight),
                        GUI.GH_TextRenderingConstants.NearCenter);
                }
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GUI.GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GUI.GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GUI.GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }
}

namespace Grasshopper.Kernel.Special
{
    /// <summary>Not used: the namespace is imported by the plug-in's files.</summary>
    internal static class NamespaceMarker { }
}
