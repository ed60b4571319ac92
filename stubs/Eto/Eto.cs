// Stand-in for Eto.Forms (the real package cannot make a control without a platform package, and none is served).
// Only the members that BrirelioInspector and the example host use: a panel with content, a layout of rows and a
// button whose click can be performed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eto.Forms
{
    public class Control
    {
        /// <summary>This control and every control inside it.</summary>
        public virtual IEnumerable<Control> Children => Enumerable.Empty<Control>();
    }

    public class Panel : Control
    {
        public Control Content { get; set; }
        public override IEnumerable<Control> Children =>
            Content == null ? Enumerable.Empty<Control>() : new[] { Content }.Concat(Content.Children);
    }

    public class DynamicLayout : Panel
    {
        readonly List<Control> rows = new List<Control>();

        /// <summary>Adds one row; a null control (or null array) adds an empty, stretching row.</summary>
        public void AddRow(params Control[] controls)
        {
            if (controls != null)
                rows.AddRange(controls.Where(c => c != null));
        }

        public override IEnumerable<Control> Children => rows.Concat(rows.SelectMany(r => r.Children));
    }

    public class Button : Control
    {
        public string Text { get; set; }
        public event EventHandler<EventArgs> Click;
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }
}
