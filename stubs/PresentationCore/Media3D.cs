// Stand-in for the PresentationCore types the CNV chart's view model keeps in fields or names in
// its methods (CNVChartViewModel's grid position, normal and centre, its bar material and label
// brush). Under Mono only; .NET Framework loads the real assembly.
namespace System.Windows.Media.Media3D
{
    /// <summary>
    /// A direction in 3D space.
    /// </summary>
    public struct Vector3D
    {
        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// A point in 3D space.
    /// </summary>
    public struct Point3D
    {
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// A 3D model.
    /// </summary>
    public abstract class Model3D
    {
    }

    /// <summary>
    /// The surface of a 3D model.
    /// </summary>
    public abstract class Material
    {
    }
}

namespace System.Windows.Media
{
    /// <summary>
    /// A paint of one colour.
    /// </summary>
    public sealed class SolidColorBrush
    {
    }
}
