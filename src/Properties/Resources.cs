using System.Drawing;

namespace Rvt2Json.App.Properties
{
    /// <summary>
    /// The button images, embedded from Resources/. Both are blank placeholders until the art is
    /// added.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap BRU_Revit => Load("BRU_Revit.png");

        internal static Bitmap JsonLogo => Load("JsonLogo.png");

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(name));
        }
    }
}
