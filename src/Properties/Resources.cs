using System.Drawing;

namespace Fern.Properties
{
    /// <summary>
    /// The plug-in's images, read from the PNGs embedded under Resources. FernDistance24 is a
    /// blank placeholder until the icon is drawn.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap FernDistance24 =>
            new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Fern.Resources.FernDistance24.png"));
    }
}
