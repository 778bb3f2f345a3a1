/*
 * Pixel-shader effect that renders its input through a compiled greyscale shader. The static
 * constructor loads and freezes one PixelShader that all instances share, and each instance
 * constructor assigns it and pushes the Input sampler to the shader.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Valmebex.UILibrary.Wpf
{
    public class GreyscaleEffect : ShaderEffect
    {
        static GreyscaleEffect()
        {
            // Any exception while loading is swallowed, so the type still initializes and
            // instances get whatever the static field holds.
            try
            {
                pixelShader = new PixelShader();
                pixelShader.UriSource = Global.MakePackUri("Wpf/CustomEffects/Bytecode/Greyscale.ps");
                pixelShader.Freeze(); // needed to allow the effect to be accessed from threads other than its creation thread
            }
            catch (System.Exception)
            {
            }
        }

        public GreyscaleEffect()
        {
            PixelShader = pixelShader;
            // Pushes the current Input value to the shader, so sampler register 0 is set before
            // Input is ever assigned.
            UpdateShaderValue(InputProperty);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Binds Input to sampler register 0 of the shader.
        /// </summary>
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(GreyscaleEffect), 0);

        private static PixelShader pixelShader;
    }
}
