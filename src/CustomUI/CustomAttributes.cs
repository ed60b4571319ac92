/*
 * Adds three 20-unit-high strips below a Grasshopper component's standard capsule and turns left
 * clicks on them into Click(0), Click(1) or Click(2) on the owning component. Layout is the only
 * place the three strip rectangles are set; RespondToMouseDown hit-tests against them and Render
 * draws them. Render draws the capsule and the strips itself on the Objects channel and leaves
 * every other channel to the base class.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using System.Drawing;
using System.Windows.Forms;

namespace CustomUI
{
    public class CustomAttributes: GH_ComponentAttributes
    {
       public CustomAttributes (GH_Component owner): base (owner)
       {
       }
        
        private RectangleF SamplesFewBounds
            {
              get; set;
            }

            private RectangleF SamplesSomeBounds
            {
              get; set;
            }

            private RectangleF SamplesManyBounds
            {
              get; set;
            }
            
        protected override void Layout()
        {
            base.Layout();
            
            // The strips start at the base capsule's bottom edge, at offsets 0, 20 and 40; for
            // example, a base bottom of 100 puts the strips at y 100, 120 and 140.
            SamplesFewBounds = new RectangleF(this.Bounds.X, this.Bounds.Bottom, this.Bounds.Width, 20f);
            SamplesSomeBounds = new RectangleF(this.Bounds.X, this.Bounds.Bottom + 20, this.Bounds.Width, 20f);
            SamplesManyBounds = new RectangleF(this.Bounds.X, this.Bounds.Bottom + 40, this.Bounds.Width, 20f);
           
            // Bounds grows only after the strips are placed, since they use the base Bottom; doing
            // this first would put them 60 units lower, outside the enlarged bounds.
            this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + 60);
        }

        
            public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
            {
              if (e.Button == MouseButtons.Left)
              {
                velviRix.Computation comp = Owner as velviRix.Computation;
                // RectangleF.Contains excludes the bottom edge, so a point at y 120 in the example
                // falls only in the second strip, and at most one Click fires.
                if (SamplesFewBounds.Contains(e.CanvasLocation))
                {
                  comp.Click(0);
                }

                if (SamplesSomeBounds.Contains(e.CanvasLocation))
                {
                  comp.Click(1);
                }

                if (SamplesManyBounds.Contains(e.CanvasLocation))
                {
                  comp.Click(2);
                }
              }
              // The base response is returned in every case, so the normal mouse handling still
              // runs after a strip click.
              return base.RespondToMouseDown(sender, e);
            }

            protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
            {
              if (channel == GH_CanvasChannel.Objects)
              {
                // The capsule body is drawn here instead of through base.Render, so the strips can
                // be added on the same channel.
                base.RenderComponentCapsule(canvas, graphics, true, false, false, true, true, true);

                var comp = Owner;

                GH_Capsule SampleFewSwatch = GH_Capsule.CreateCapsule(SamplesFewBounds, GH_Palette.Black);
                SampleFewSwatch.Render(graphics, Selected, comp.Locked, comp.Hidden);
                SampleFewSwatch.Dispose();

                GH_Capsule SampleSomeSwatch = GH_Capsule.CreateCapsule(SamplesSomeBounds, GH_Palette.Black);
                SampleSomeSwatch.Render(graphics, Selected, comp.Locked, comp.Hidden);
                SampleSomeSwatch.Dispose();
                // The third strip uses the white palette and the first two use black.
                GH_Capsule SampleManySwatch = GH_Capsule.CreateCapsule(SamplesManyBounds, GH_Palette.White);
                SampleManySwatch.Render(graphics, Selected, comp.Locked, comp.Hidden);
                SampleManySwatch.Dispose();

                // Returning here skips base.Render for the Objects channel, which would draw the
                // capsule a second time.
                return;
              }
              base.Render(canvas, graphics, channel);
            }
        }

}
