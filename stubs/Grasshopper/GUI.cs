// Stand-in for Grasshopper.dll's canvas and attributes: draws components plainly and hands them mouse clicks.
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel.Attributes
{
    /// <summary>
    /// A component drawn as a box with its icon and name, each output's nickname and value, and its
    /// errors in red.
    /// </summary>
    public class GH_ComponentAttributes
    {
        private bool layoutExpired = true;

        public GH_ComponentAttributes(GH_Component owner) { Owner = owner; }

        public GH_Component Owner { get; }
        public PointF Pivot { get; set; }
        public RectangleF Bounds { get; set; }

        public void ExpireLayout() => layoutExpired = true;

        public void PerformLayout()
        {
            if (!layoutExpired) return;
            Layout();
            layoutExpired = false;
        }

        /// <summary>
        /// The size here is fixed at 220 wide plus an 18-unit row per output, whereas Grasshopper
        /// sizes a component from its params and name.
        /// </summary>
        protected virtual void Layout() =>
            Bounds = new RectangleF(Pivot, new SizeF(220, 32 + 18 * Owner.Params.Output.Count + 44));

        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel) => Render(canvas, canvas.Graphics, channel);

        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects) return;
            var font = SystemFonts.DefaultFont;
            graphics.FillRectangle(Brushes.Gainsboro, Bounds);
            graphics.DrawRectangle(Pens.Black, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
            var icon = Owner.Icon_24x24;
            if (icon != null) graphics.DrawImage(icon, Bounds.X + 4, Bounds.Y + 4, 24, 24);
            graphics.DrawString(Owner.Name, font, Brushes.Black, Bounds.X + 32, Bounds.Y + 9);
            var y = Bounds.Y + 32;
            foreach (var output in Owner.Params.Output)
            {
                graphics.DrawString(output.NickName + ": " + output.VolatileData, font, Brushes.Black, Bounds.X + 4, y);
                y += 18;
            }
            var errors = string.Join(Environment.NewLine, Owner.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            graphics.DrawString(errors, font, Brushes.Red, new RectangleF(Bounds.X + 4, y, Bounds.Width - 8, 44));
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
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
}

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { Groups, Wires, Objects, Overlay }

    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }

    /// <summary>Paints the document's components and hands each mouse-down to them until one handles it.</summary>
    public class GH_Canvas : Control
    {
        private Kernel.GH_Document document;

        public GH_Canvas() { DoubleBuffered = true; }

        public Graphics Graphics { get; private set; }

        public Kernel.GH_Document Document
        {
            get => document;
            set
            {
                document = value;
                document.SolutionEnd += (s, e) => Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics = e.Graphics;
            // Only the Objects channel is painted here, while Grasshopper paints each channel in
            // turn.
            foreach (var obj in document.Objects)
            {
                obj.Attributes.PerformLayout();
                obj.Attributes.RenderToCanvas(this, GH_CanvasChannel.Objects);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The control's pixel location is passed here as the canvas location with no zoom or
            // pan applied, unlike Grasshopper, which converts it to canvas space.
            var ev = new GH_CanvasMouseEvent(e.Location, e.Button);
            foreach (var obj in document.Objects)
                if (obj.Attributes.RespondToMouseDown(this, ev) != GH_ObjectResponse.Ignore) break;
        }
    }
}
