/*
 * Holds the serial number shown by the chart workspace: the constructor turns a hexadecimal serial
 * string into its decimal text and keeps the synchronization context passed in.
 */
using System;
using Valmebex.MVVM;
using Valmebex.MicroPhocus.Objects;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Application.Commands;

using System.Windows;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using Microsoft.Win32;
using Valmebex.MicroPhocus.Application.ViewModels;

using System.Threading;
using ValmebexCore;
using System.Windows.Threading;
namespace Valmebex.MicroPhocus.Application.ViewModels
{
    class ChartViewModel : WorkspaceViewModel
    {
        #region Fields...
        private SynchronizationContext context;
        private const string TAG = "ChartView ViewModel";

        public string m_DisplaySerial;
        #endregion

        #region Constructors...
        public ChartViewModel(SynchronizationContext synContext, string Serial)
        {
            // Base 16 parsing, e.g. "1A" becomes 26 and "FFFFFFFF" becomes -1 because eight hex
            // digits are read as a 32-bit two's-complement pattern; non-hex text throws from the
            // constructor.
            Int32 iDecValue = Convert.ToInt32(Serial, 16);
            DisplaySerial = iDecValue.ToString();

            context = synContext;
        }
        #endregion

        #region Propeties...
        public string DisplaySerial
        {
            get { return m_DisplaySerial; }
            set
            {
                m_DisplaySerial = value;
                // Notifies by string name, so renaming the property means updating this literal
                // too.
                OnPropertyChanged("DisplaySerial");
            }
        }
        #endregion

    }
}
