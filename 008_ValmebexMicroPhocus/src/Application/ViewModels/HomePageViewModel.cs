/*
 * Declares a page type that derives from WPF's Page and has only an empty constructor, so any
 * instance carries Page's standard behaviour and defines no state, bindings or commands of its
 * own.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Valmebex.MVVM;
using System.Windows;
using System.Windows.Controls;
using Valmebex.MicroPhocus.Graphics.GMAP;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using GMap.NET;
using System.Security.Cryptography;
using Valmebex.MicroPhocus.Application;
using MahApps.Metro.Controls;
using Valmebex.MicroPhocus.Application.LoggerConfig;
using Firebase.Database;
using Firebase.Database.Query;
using System.Xml.Serialization;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class HomePageViewModel : Page
    {
        public HomePageViewModel()
        {
        }
    }
}
