/*
 * Moves a GMap marker with the mouse and hands the final place to MapView. The m_Dragging flag
 * links the three left-button handlers. A press sets it only when CanDrag is on and mouse capture
 * succeeds. Each move then converts the pointer's point on MainMap into a latitude and longitude
 * for the marker. The release clears the flag and reports the marker's position through
 * HandlePinMoved.
 */
using GMap.NET;
using GMap.NET.WindowsPresentation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// A logger's pin on the map page. While CanDrag is set, the pin can be dragged to a new place,
    /// which MapView then saves; a right-click opens the logger's information.
    /// </summary>
    public class CustomPin : ContentControl
    {
        #region Fields
        private readonly MapView m_MapView;
        private readonly GMapMarker m_Marker;
        private bool m_Dragging;
        #endregion Fields

        #region Public properties
        public bool IsDeploymentMarker { get; private set; }
        public string LoggerSerial { get; private set; }
        public bool CanDrag { get; set; }
        #endregion Public properties

        #region Constructors
        public CustomPin(MapView mapView, GMapMarker marker, string toolTip, string loggerSerial, string lcf, string cnv, bool isDeploymentMarker)
        {
            m_MapView = mapView;
            m_Marker = marker;
            ToolTip = toolTip;
            LoggerSerial = loggerSerial;
            IsDeploymentMarker = isDeploymentMarker;
            // CanDrag takes the checkbox's state when the pin is created; a later change of the
            // box reaches this pin only if CanDrag is set again.
            CanDrag = mapView.checkBoxDragLogger.IsChecked == true;
            Cursor = Cursors.Hand;
        }
        #endregion Constructors

        #region Mouse handling
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (CanDrag)
            {
                // The drag starts only if capture is granted; capture keeps later moves and the
                // release coming here even when the pointer leaves the pin.
                m_Dragging = CaptureMouse();
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_Dragging)
            {
                Point p = e.GetPosition(m_MapView.MainMap);
                // The point is relative to MainMap and truncated to whole pixels, so 120.7 becomes
                // 120.
                m_Marker.Position = m_MapView.MainMap.FromLocalToLatLng((int)p.X, (int)p.Y);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (m_Dragging)
            {
                // The flag is cleared first so no further move shifts the marker once the drop is
                // reported.
                m_Dragging = false;
                ReleaseMouseCapture();
                m_MapView.HandlePinMoved(this, this, m_Marker.Position);
                e.Handled = true;
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            // LoggerInfo opens its own popup at the mouse.
            new LoggerInfo(LoggerSerial, m_MapView, this);
            e.Handled = true;
        }
        #endregion Mouse handling
    }
}
