/*
 * A headered content control whose default style is looked up by its own type. It adds HintBox as
 * an owner of MinWidth and MinHeight with a default of 0.0, and gives Header a default of the text
 * "HintBox". After its template is applied, it looks up a Popup named PART_Popup.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Valmebex.UILibrary.Wpf
{
    public class HintBox : HeaderedContentControl
    {
        static HintBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HintBox),
                  new FrameworkPropertyMetadata(typeof(HintBox)));

            HintBox.MinWidthProperty.AddOwner(typeof(HintBox),
                new FrameworkPropertyMetadata(0.0));

            HintBox.MinHeightProperty.AddOwner(typeof(HintBox),
                new FrameworkPropertyMetadata(0.0));

            HeaderProperty.AddOwner(typeof(HintBox), new FrameworkPropertyMetadata("HintBox"));
        }

        private Popup m_Popup = null;

        public HintBox()
            : base()
        {

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The popup is searched for among resources rather than template children, and m_Popup
            // stays null when none is found.
            m_Popup = TryFindResource("PART_Popup") as Popup;

            if (m_Popup != null)
            {
            }
        }
    }
}
