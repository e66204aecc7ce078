/*
 * Pixel shader effect that scales image brightness by an exposure given in stops. Setting Exposure
 * runs OnExposureChanged, which turns it into a multiplier and stores it in ShaderExposure, and
 * that property is fed to shader constant register c0. Input is the sampler in register 0. A
 * single PixelShader, loaded once in the static constructor, is shared by every instance, and each
 * instance pushes its starting Input and ShaderExposure to the shader when it is created.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Telranix.Controls.Effects
{
    public class ExposureEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty;
        public static readonly DependencyProperty ExposureProperty;
        public static readonly DependencyProperty ShaderExposureProperty;

        private static PixelShader _pixelShader;

        static ExposureEffect()
        {
            InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(ExposureEffect), 0);
            // The default of 0 means no change in brightness, and every change goes through
            // OnExposurePropertyChanged.
            ExposureProperty = DependencyProperty.Register("Exposure", typeof(double), typeof(ExposureEffect),
                new FrameworkPropertyMetadata(0.0, OnExposurePropertyChanged));
            // The default of 1.0 is the multiplier that matches an Exposure of 0, because the
            // change callback does not run for the starting default.
            ShaderExposureProperty = DependencyProperty.Register("ShaderExposure", typeof(double), typeof(ExposureEffect),
                new UIPropertyMetadata(1.0, PixelShaderConstantCallback(0)));

            _pixelShader = new PixelShader();
            _pixelShader.UriSource = Global.MakePackUri("Effects/ExposureEffect.ps");
        }

        public ExposureEffect()
        {
            PixelShader = _pixelShader;
            // Default values raise no change callbacks, so these calls send the starting values to
            // the shader registers.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(ShaderExposureProperty);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public double Exposure
        {
            get { return (double)GetValue(ExposureProperty); }
            set { SetValue(ExposureProperty, value); }
        }

        private static void OnExposurePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisObject = (ExposureEffect)d;
            thisObject.OnExposureChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Each branch gives 2 raised to newValue: an Exposure of 2 gives a multiplier of 4.0 and
        /// an Exposure of -1 gives 1 / 2 = 0.5.
        /// </summary>
        protected virtual void OnExposureChanged(double oldValue, double newValue)
        {
            // Use an increase by +2 EV pour direct multiplication of
            // color components but also try to have the -1 EV value
            // which is equal to half the exposure.
            if (newValue == 0.0)
                ShaderExposure = 1.0;
            else if (newValue > 0.0)
                ShaderExposure = Math.Pow(2, newValue);
            else
                ShaderExposure = 1 / Math.Pow(2, -newValue);
        }

        /// <summary>
        /// Setting this directly skips Exposure, and the next change to Exposure overwrites the
        /// value.
        /// </summary>
        public double ShaderExposure
        {
            get { return (double)GetValue(ShaderExposureProperty); }
            set { SetValue(ShaderExposureProperty, value); }
        }
    }
}
