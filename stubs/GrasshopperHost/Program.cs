// Stand-in for Grasshopper's window: places one Fern Distance component on a canvas, opens and saves its document.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Fern;
using GH_IO.Serialization;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var path = args.Length > 0 ? args[0] : "distance.ghx";
        var document = new GH_Document();
        var component = new GH_FernDistance();
        component.CreateAttributes();
        if (File.Exists(path))
        {
            var archive = new GH_Archive();
            archive.ReadFromFile(path);
            component.Read(archive.GetRootNode);
        }
        component.Attributes.Pivot = new PointF(40, 30);
        document.AddObject(component, true);

        var form = new Form { Text = "Fern - " + path, ClientSize = new Size(320, 320) };
        form.Controls.Add(new GH_Canvas { Document = document, Dock = DockStyle.Fill, BackColor = Color.LightGray });
        // The document is saved on every close without asking here, unlike Grasshopper, which
        // prompts before saving a changed document.
        form.FormClosing += (s, e) =>
        {
            var archive = new GH_Archive();
            component.Write(archive.CreateTopLevelNode("Fern Distance"));
            archive.WriteToFile(path, true, false);
        };
        Application.Run(form);
    }
}
