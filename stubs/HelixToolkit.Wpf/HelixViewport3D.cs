// Stand-in for HelixToolkit.Wpf's HelixViewport3D and DefaultLights (not served): a plain WPF
// Viewport3D with a camera looking at the origin; no mouse rotation, zoom or view cube.
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A 3D view whose content is its Children.
    /// </summary>
    [ContentProperty("Children")]
    public class HelixViewport3D : ContentControl
    {
        private readonly Viewport3D m_Viewport = new Viewport3D();

        public HelixViewport3D()
        {
            m_Viewport.Camera = new PerspectiveCamera(new Point3D(0, -60, 40), new Vector3D(0, 60, -40), new Vector3D(0, 0, 1), 45);
            Content = m_Viewport;
        }

        public Visual3DCollection Children
        {
            get { return m_Viewport.Children; }
        }

        public Camera Camera
        {
            get { return m_Viewport.Camera; }
            set { m_Viewport.Camera = value; }
        }
    }

    /// <summary>
    /// An ambient light and two directional lights.
    /// </summary>
    public class DefaultLights : ModelVisual3D
    {
        public DefaultLights()
        {
            Model3DGroup lights = new Model3DGroup();
            lights.Children.Add(new AmbientLight(Color.FromRgb(64, 64, 64)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(180, 180, 180), new Vector3D(-1, -1, -1)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(120, 120, 120), new Vector3D(1, 1, -1)));
            Content = lights;
        }
    }
}
