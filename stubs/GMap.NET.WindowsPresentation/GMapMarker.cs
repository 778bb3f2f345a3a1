// Stand-in for GMap.NET.WindowsPresentation's GMapMarker (not served): a position on the map with
// the element that is shown there.
using System.Windows;
using System.Windows.Controls;

namespace GMap.NET.WindowsPresentation
{
    /// <summary>
    /// A marker: its Shape is drawn on the map at Position, moved by Offset.
    /// </summary>
    public class GMapMarker
    {
        private PointLatLng m_Position;
        private UIElement m_Shape;
        private Point m_Offset;
        private int m_ZIndex;

        public GMapMarker(PointLatLng pos)
        {
            m_Position = pos;
        }

        /// <summary>
        /// The map this marker was added to, or null.
        /// </summary>
        public GMapControl Map { get; internal set; }

        public PointLatLng Position
        {
            get { return m_Position; }
            set
            {
                m_Position = value;
                Map?.PlaceMarker(this);
            }
        }

        public UIElement Shape
        {
            get { return m_Shape; }
            set
            {
                UIElement old = m_Shape;
                m_Shape = value;
                if (m_Shape != null)
                {
                    Panel.SetZIndex(m_Shape, m_ZIndex);
                }
                Map?.ReplaceShape(this, old);
            }
        }

        /// <summary>
        /// Pixel offset of the shape's top left corner from the marker's position.
        /// </summary>
        public Point Offset
        {
            get { return m_Offset; }
            set
            {
                m_Offset = value;
                Map?.PlaceMarker(this);
            }
        }

        public int ZIndex
        {
            get { return m_ZIndex; }
            set
            {
                m_ZIndex = value;
                if (m_Shape != null)
                {
                    Panel.SetZIndex(m_Shape, value);
                }
            }
        }
    }
}
