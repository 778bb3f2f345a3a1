// Stand-in for HelixToolkit.Wpf's MaterialHelper (not served): a plain diffuse material of a colour.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public static class MaterialHelper
    {
        /// <summary>
        /// A diffuse material of the given colour.
        /// </summary>
        public static Material CreateMaterial(Color color)
        {
            return new DiffuseMaterial(new SolidColorBrush(color));
        }
    }
}
