/*
 * Base for plugin settings objects that hand persistence to whoever subscribes. Save and Load
 * raise RequiresSaving and RequiresLoading with the instance and do nothing when no handler is
 * attached. NotifyPropertyChanged lets subclasses report edited settings.
 */
using System.ComponentModel;

namespace Valmebex.Logger.DeltaSeries
{
    public abstract class PluginProperties : INotifyPropertyChanged
    {
        public event PluginPropertiesDelegate RequiresSaving;
        public event PluginPropertiesDelegate RequiresLoading;

        public delegate void PluginPropertiesDelegate(PluginProperties sender);

        protected virtual void Save()
        {
            if (RequiresSaving != null)
                RequiresSaving(this);
        }

        protected virtual void Load()
        {
            if (RequiresLoading != null)
                RequiresLoading(this);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
