using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace CustomUI
{
    /// <summary>
    /// Component attributes with a row of dropdowns under the component: for each list, its spacer
    /// text and a box showing the current selection. The lists and selections are the owner's own,
    /// shown by reference, so the owner's changes to them appear at once.
    /// </summary>
    public class DropDownUIAttributes : GH_ComponentAttributes
    {
        private const float SpacerHeight = 16;
        private const float BoxHeight = 20;

        private readonly Action<int, int> selectionChanged;
        private readonly List<List<string>> dropdownContents;
        private readonly List<string> selections;
        private readonly List<string> spacerTexts;
        private readonly List<string> initialDescriptions;
        private readonly List<RectangleF> boxes = new List<RectangleF>();

        // The dropdown whose list is unfolded, or -1 while all are folded.
        private int unfolded = -1;

        public DropDownUIAttributes(GH_Component owner, Action<int, int> selectionChanged, List<List<string>> dropdownContents,
            List<string> selections, List<string> spacerTexts, List<string> initialDescriptions)
            : base(owner)
        {
            this.selectionChanged = selectionChanged;
            this.dropdownContents = dropdownContents;
            this.selections = selections;
            this.spacerTexts = spacerTexts;
            this.initialDescriptions = initialDescriptions;
        }

        protected override void Layout()
        {
            base.Layout();
            var bounds = Bounds;
            boxes.Clear();
            foreach (var unused in dropdownContents)
            {
                bounds.Height += SpacerHeight;
                boxes.Add(new RectangleF(bounds.X + 4, bounds.Bottom, bounds.Width - 8, BoxHeight));
                bounds.Height += BoxHeight + 4;
            }
            Bounds = bounds;
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Objects) return;
            for (int i = 0; i < boxes.Count; i++)
            {
                graphics.DrawString(spacerTexts[i], SystemFonts.DefaultFont, Brushes.DimGray, boxes[i].X, boxes[i].Y - SpacerHeight);
                // An empty selection shows the initial description, if there is one.
                DrawBox(graphics, boxes[i], string.IsNullOrEmpty(selections[i]) ? initialDescriptions?[i] : selections[i]);
            }
            // The unfolded list is drawn last, over whatever lies below its box.
            if (unfolded >= 0)
                for (int j = 0; j < dropdownContents[unfolded].Count; j++)
                    DrawBox(graphics, ItemBounds(j), dropdownContents[unfolded][j]);
        }

        private static void DrawBox(Graphics graphics, RectangleF box, string text)
        {
            graphics.FillRectangle(Brushes.White, box);
            graphics.DrawRectangle(Pens.DimGray, box.X, box.Y, box.Width, box.Height);
            graphics.DrawString(text, SystemFonts.DefaultFont, Brushes.Black, box.X + 3, box.Y + 3);
        }

        private RectangleF ItemBounds(int item) =>
            new RectangleF(boxes[unfolded].X, boxes[unfolded].Bottom + item * BoxHeight, boxes[unfolded].Width, BoxHeight);

        /// <summary>
        /// A left click on a box unfolds its list, or folds it again; a click on an item of the
        /// unfolded list folds it and hands (dropdown index, item index) to the select handler.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (unfolded >= 0)
                {
                    int list = unfolded;
                    for (int j = 0; j < dropdownContents[list].Count; j++)
                    {
                        if (!ItemBounds(j).Contains(e.CanvasLocation)) continue;
                        unfolded = -1;
                        sender.Invalidate();
                        selectionChanged(list, j);
                        return GH_ObjectResponse.Handled;
                    }
                }
                for (int i = 0; i < boxes.Count; i++)
                {
                    if (!boxes[i].Contains(e.CanvasLocation)) continue;
                    unfolded = unfolded == i ? -1 : i;
                    sender.Invalidate();
                    return GH_ObjectResponse.Handled;
                }
            }
            return base.RespondToMouseDown(sender, e);
        }
    }
}
