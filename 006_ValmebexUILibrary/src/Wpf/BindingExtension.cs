using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Binds a property to several source paths at once, through a multi-value converter; for
    /// example {wpf:Binding Path='Width,Height', Converter={wpf:Lambda 'w,h=&gt;w*h'}}.
    /// </summary>
    public class BindingExtension : MarkupExtension
    {
        public BindingExtension() { }

        public BindingExtension(string path) { Path = path; }

        /// <summary>
        /// The source paths, separated by commas.
        /// </summary>
        public string Path { get; set; }

        public IMultiValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public BindingMode Mode { get; set; } = BindingMode.Default;

        /// <summary>
        /// Builds a MultiBinding with one Binding per path and lets it provide the value.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            MultiBinding p_Binding = new MultiBinding
            {
                Converter = Converter,
                ConverterParameter = ConverterParameter,
                Mode = Mode
            };
            foreach (string p_Path in (Path ?? "").Split(','))
                p_Binding.Bindings.Add(new Binding(p_Path.Trim()));

            return p_Binding.ProvideValue(serviceProvider);
        }
    }
}
