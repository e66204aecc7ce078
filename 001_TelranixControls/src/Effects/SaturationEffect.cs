/*
 * A custom shader effect that adjusts image saturation, with a caption, category and icons
 * declared for an effect picker. Every instance shares one compiled pixel shader. Input feeds
 * sampler register 0 and Saturation feeds constant register 0, so changing either property updates
 * the running shader.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.ComponentModel;

namespace Telranix.Controls.Effects
{
    [Effect(Caption="Effect_Saturation" ,Category="EffectGroup_Color", ResourceSource=typeof(StringTable), Icon ="Images/icons-24/image-saturation.png", SmallIcon= "Images/icons-16/image-saturation-up.png")]
    public class SaturationEffect : ShaderEffect
    {
        #region Static Fields

        /// <summary>
        /// Loaded once, from a pack URI built by Global.MakePackUri, and shared by all instances.
        /// </summary>
        static PixelShader s_pixelShader = new PixelShader { UriSource = Global.MakePackUri("Effects/SaturationEffect.ps") };

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Sampler 0 receives the content the effect is applied to.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(SaturationEffect), 0);

        /// <summary>
        /// The default is 0.25. PixelShaderConstantCallback(0) copies each new value into shader
        /// constant c0.
        /// </summary>
        public static readonly DependencyProperty SaturationProperty =
            DependencyProperty.Register("Saturation", typeof(double), typeof(SaturationEffect),
                                        new UIPropertyMetadata(0.25, PixelShaderConstantCallback(0)));

        #endregion

        #region Constructor

        public SaturationEffect()
        {
            // The shader is assigned first, and then the default values are pushed so they reach
            // it even if the properties are never set.
            PixelShader = s_pixelShader;
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(SaturationProperty);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Hidden from designer serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// The editor allows −1 to 1 as a percentage, and the 0.25 default lies inside that range.
        /// </summary>
        [PropertyEditor( Caption="Effect_Saturation_Saturation" ,Category="EffectGroup_Basic", ResourceSource=typeof(StringTable), EditorType=PropertyEditorType.PercentSpinner,Minimum=-1.0,Maximum=1.0)]
        public double Saturation
        {
            get { return (double)GetValue(SaturationProperty); }
            set { SetValue(SaturationProperty, value); }
        }
        #endregion
    }
}
