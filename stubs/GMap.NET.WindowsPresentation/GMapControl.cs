// Stand-in for GMap.NET.WindowsPresentation's GMapControl (not served). No map tiles are
// downloaded or drawn: the control holds a plain canvas that places its markers' shapes with the
// Web Mercator projection around Position at Zoom, converts screen points back to positions and
// raises the position and map type events.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GMap.NET.MapProviders;

namespace GMap.NET.WindowsPresentation
{
    /// <summary>
    /// How tiles are scaled between zoom levels.
    /// </summary>
    public enum ScaleModes
    {
        Integer,
        ScaleUp,
        ScaleDown,
        Dynamic
    }

    /// <summary>
    /// The map control.
    /// </summary>
    public class GMapControl : ContentControl
    {
        private const double TILE_SIZE = 256;
        private const double MAX_LATITUDE = 85.05112878;

        private readonly Canvas m_Canvas = new Canvas { Background = Brushes.Gainsboro };
        private PointLatLng m_Position;
        private GMapProvider m_MapProvider = GMapProviders.BingMap;

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(GMapControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZoomChanged, CoerceZoom));

        public GMapControl()
        {
            MinZoom = 2;
            MaxZoom = 17;
            ClipToBounds = true;
            Content = m_Canvas;
            Markers = new ObservableCollection<GMapMarker>();
            Markers.CollectionChanged += Markers_CollectionChanged;
            SizeChanged += (s, e) => ReloadMap();
        }

        public event PositionChanged OnPositionChanged;

        public event MapTypeChanged OnMapTypeChanged;

        public ObservableCollection<GMapMarker> Markers { get; private set; }

        /// <summary>
        /// The tile manager.
        /// </summary>
        public GMaps Manager
        {
            get { return GMaps.Instance; }
        }

        /// <summary>
        /// Folder for the tile cache.
        /// </summary>
        public string CacheLocation { get; set; }

        /// <summary>
        /// ScaleMode, MouseWheelZoomType, DragButton and ShowCenter are only stored here: unlike
        /// the GMap.NET control, this stub scales no tiles, handles no mouse wheel zoom or drag
        /// panning, and draws no centre mark.
        /// </summary>
        public ScaleModes ScaleMode { get; set; }

        public int MinZoom { get; set; }

        public int MaxZoom { get; set; }

        public MouseWheelZoomType MouseWheelZoomType { get; set; }

        public MouseButton DragButton { get; set; }

        public bool ShowCenter { get; set; }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// The centre of the map.
        /// </summary>
        public PointLatLng Position
        {
            get { return m_Position; }
            set
            {
                m_Position = value;
                ReloadMap();
                OnPositionChanged?.Invoke(value);
            }
        }

        public GMapProvider MapProvider
        {
            get { return m_MapProvider; }
            set
            {
                m_MapProvider = value;
                OnMapTypeChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// The position under a point of the control.
        /// </summary>
        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            Point centre = ToPixel(m_Position);
            double size = MapSize();
            double px = centre.X + x - ActualWidth / 2;
            double py = centre.Y + y - ActualHeight / 2;
            double lng = px / size * 360 - 180;
            double lat = Math.Atan(Math.Sinh(Math.PI - 2 * Math.PI * py / size)) * 180 / Math.PI;
            return new PointLatLng(lat, lng);
        }

        /// <summary>
        /// Places every marker again (no tiles to load).
        /// </summary>
        public void ReloadMap()
        {
            foreach (GMapMarker marker in Markers)
            {
                PlaceMarker(marker);
            }
        }

        internal void PlaceMarker(GMapMarker marker)
        {
            if (marker.Shape == null)
            {
                return;
            }
            Point centre = ToPixel(m_Position);
            Point p = ToPixel(marker.Position);
            Canvas.SetLeft(marker.Shape, p.X - centre.X + ActualWidth / 2 + marker.Offset.X);
            Canvas.SetTop(marker.Shape, p.Y - centre.Y + ActualHeight / 2 + marker.Offset.Y);
        }

        internal void ReplaceShape(GMapMarker marker, UIElement old)
        {
            if (old != null)
            {
                m_Canvas.Children.Remove(old);
            }
            if (marker.Shape != null)
            {
                m_Canvas.Children.Add(marker.Shape);
                PlaceMarker(marker);
            }
        }

        private void Markers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                m_Canvas.Children.Clear();
            }
            if (e.OldItems != null)
            {
                foreach (GMapMarker marker in e.OldItems)
                {
                    marker.Map = null;
                    if (marker.Shape != null)
                    {
                        m_Canvas.Children.Remove(marker.Shape);
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (GMapMarker marker in e.NewItems)
                {
                    marker.Map = this;
                    ReplaceShape(marker, null);
                }
            }
        }

        private double MapSize()
        {
            return TILE_SIZE * Math.Pow(2, Zoom);
        }

        /// <summary>
        /// Web Mercator pixel coordinates of a position at the current zoom.
        /// </summary>
        private Point ToPixel(PointLatLng pos)
        {
            double size = MapSize();
            double lat = Math.Max(-MAX_LATITUDE, Math.Min(MAX_LATITUDE, pos.Lat));
            double sinLat = Math.Sin(lat * Math.PI / 180);
            double x = (pos.Lng + 180) / 360 * size;
            double y = (0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * size;
            return new Point(x, y);
        }

        private static object CoerceZoom(DependencyObject d, object value)
        {
            GMapControl map = (GMapControl)d;
            double zoom = (double)value;
            return Math.Max(map.MinZoom, Math.Min(map.MaxZoom, zoom));
        }

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GMapControl)d).ReloadMap();
        }
    }
}
