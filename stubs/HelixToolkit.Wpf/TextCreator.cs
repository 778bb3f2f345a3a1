// Stand-in for HelixToolkit.Wpf's TextCreator (not served): a text label as a flat 3D rectangle
// painted with the text.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public static class TextCreator
    {
        /// <summary>
        /// A label of the given height centred on center, its text running along over with its
        /// top towards up.
        /// </summary>
        public static GeometryModel3D CreateTextLabelModel3D(string text, Brush textColor, bool isDoubleSided, double height, Point3D center, Vector3D over, Vector3D up)
        {
            TextBlock block = new TextBlock { Text = text, Foreground = textColor, FontFamily = new FontFamily("Arial") };
            FormattedText measured = new FormattedText(text ?? "", CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface("Arial"), 12, textColor);
            double width = measured.Height > 0 ? height * measured.Width / measured.Height : 0;

            over.Normalize();
            up.Normalize();
            Vector3D halfOver = over * (width / 2);
            Vector3D halfUp = up * (height / 2);
            MeshGeometry3D mesh = new MeshGeometry3D();
            mesh.Positions.Add(center - halfOver - halfUp);
            mesh.Positions.Add(center + halfOver - halfUp);
            mesh.Positions.Add(center + halfOver + halfUp);
            mesh.Positions.Add(center - halfOver + halfUp);
            mesh.TextureCoordinates.Add(new Point(0, 1));
            mesh.TextureCoordinates.Add(new Point(1, 1));
            mesh.TextureCoordinates.Add(new Point(1, 0));
            mesh.TextureCoordinates.Add(new Point(0, 0));
            mesh.TriangleIndices = new Int32Collection(new[] { 0, 1, 2, 0, 2, 3 });

            Material material = new DiffuseMaterial(new VisualBrush(block));
            GeometryModel3D model = new GeometryModel3D(mesh, material);
            if (isDoubleSided)
            {
                model.BackMaterial = material;
            }
            return model;
        }
    }
}
