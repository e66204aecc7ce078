/*
 * Declares the pixel-shader effects. Each one registers its brush inputs with
 * RegisterPixelShaderSamplerProperty and its numeric settings with ShaderEffectBase.Constant,
 * which ties a property to a shader constant register. Every constructor loads the named .ps file
 * through the base constructor, then calls UpdateShaderValue for each property so the default
 * values reach the shader before anything is set. Shader constants are floating point, so on/off
 * flags are stored as doubles, 0 or 1, behind bool wrappers. Several classes have no CLR wrapper
 * for some of their properties; those are set with SetValue on the public property fields.
 */
using System.Windows;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor.Effects
{
    // The shader effects that the effect classes of this folder create; each names its .ps under
    // Shaders/, its sampler registers (s) and constant registers (c).

    /// <summary>
    /// Shows the decorator's output over its input (s0) through a mask (s1), by a transition
    /// level; IsInverted swaps the mask, IsVisible off shows the input alone.
    /// </summary>
    internal sealed class NormalBlend : ShaderEffectBase
    {
        /// <summary>
        /// When left unset, a sampler property holds Effect.ImplicitInput, so s0 samples the
        /// rendered element the effect is applied to.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(NormalBlend), 0);
        public static readonly DependencyProperty MaskProperty = RegisterPixelShaderSamplerProperty("Mask", typeof(NormalBlend), 1);
        /// <summary>
        /// TransitionLevel goes to c0 and defaults to 1.0. It has no clamp here, so any double
        /// reaches the shader.
        /// </summary>
        public static readonly DependencyProperty TransitionLevelProperty = Constant("TransitionLevel", typeof(double), typeof(NormalBlend), 1.0, 0);
        /// <summary>
        /// Inverted and Visible are floats in c1 and c2. The defaults, 0.0 and 1.0, mean not
        /// inverted and visible.
        /// </summary>
        public static readonly DependencyProperty InvertedProperty = Constant("Inverted", typeof(double), typeof(NormalBlend), 0.0, 1);
        public static readonly DependencyProperty VisibleProperty = Constant("Visible", typeof(double), typeof(NormalBlend), 1.0, 2);

        /// <summary>
        /// Without these calls, a register whose property is never set would not receive its
        /// default value.
        /// </summary>
        public NormalBlend() : base("NormalBlend.ps")
        {
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(MaskProperty);
            UpdateShaderValue(TransitionLevelProperty);
            UpdateShaderValue(InvertedProperty);
            UpdateShaderValue(VisibleProperty);
        }

        public Brush Input
        {
            get { return GetBrush(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public Brush Mask
        {
            get { return GetBrush(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        public double TransitionLevel
        {
            get { return (double)GetValue(TransitionLevelProperty); }
            set { SetValue(TransitionLevelProperty, value); }
        }

        public bool IsInverted
        {
            // Any nonzero value reads as true. For example, SetValue(InvertedProperty, 0.5) makes
            // IsInverted return true, while the setter only ever writes 0.0 or 1.0.
            get { return (double)GetValue(InvertedProperty) != 0; }
            set { SetValue(InvertedProperty, value ? 1.0 : 0.0); }
        }

        public bool IsVisible
        {
            get { return (double)GetValue(VisibleProperty) != 0; }
            set { SetValue(VisibleProperty, value ? 1.0 : 0.0); }
        }
    }

    /// <summary>
    /// NormalBlend while a mask is edited: the decorator's output (s1) over the input (s0), with
    /// the mask being painted shown in the element itself.
    /// </summary>
    internal sealed class NormalMaskBlend : ShaderEffectBase
    {
        /// <summary>
        /// Sampler s1 here is InternalOutput, not a mask, and this class has no Mask sampler.
        /// Input, InternalOutput and TransitionLevel have no CLR wrappers, so callers set them
        /// through the property fields.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(NormalMaskBlend), 0);
        public static readonly DependencyProperty InternalOutputProperty = RegisterPixelShaderSamplerProperty("InternalOutput", typeof(NormalMaskBlend), 1);
        public static readonly DependencyProperty TransitionLevelProperty = Constant("TransitionLevel", typeof(double), typeof(NormalMaskBlend), 1.0, 0);
        public static readonly DependencyProperty InvertedProperty = Constant("Inverted", typeof(double), typeof(NormalMaskBlend), 0.0, 1);
        public static readonly DependencyProperty VisibleProperty = Constant("Visible", typeof(double), typeof(NormalMaskBlend), 1.0, 2);

        public NormalMaskBlend() : base("NormalMaskBlend.ps")
        {
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(InternalOutputProperty);
            UpdateShaderValue(TransitionLevelProperty);
            UpdateShaderValue(InvertedProperty);
            UpdateShaderValue(VisibleProperty);
        }

        public bool IsInverted
        {
            get { return (double)GetValue(InvertedProperty) != 0; }
            // Same mapping as NormalBlend.IsInverted: true writes 1.0, false writes 0.0, and any
            // nonzero value reads back as true.
            set { SetValue(InvertedProperty, value ? 1.0 : 0.0); }
        }

        public bool IsVisible
        {
            get { return (double)GetValue(VisibleProperty) != 0; }
            set { SetValue(VisibleProperty, value ? 1.0 : 0.0); }
        }
    }

    /// <summary>
    /// Multiplies the input (s0) by the alpha of a mask (s1).
    /// </summary>
    public sealed class OpacityShader : ShaderEffectBase
    {
        /// <summary>
        /// Input has no wrapper. Left unset, it samples the element the effect is applied to, while
        /// Mask must be assigned for s1 to carry anything.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(OpacityShader), 0);
        public static readonly DependencyProperty MaskProperty = RegisterPixelShaderSamplerProperty("Mask", typeof(OpacityShader), 1);

        public OpacityShader() : base("Opacity.ps")
        {
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(MaskProperty);
        }

        public Brush Mask
        {
            get { return GetBrush(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }
    }

    /// <summary>
    /// Waves spreading from Center (c0).
    /// </summary>
    public sealed class RippleEffect : ShaderEffectBase
    {
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(RippleEffect), 0);
        /// <summary>
        /// Center is a Point sent to c0 as two floats. Its default, (0.5, 0.5), is the middle of
        /// the 0 to 1 texture coordinate range.
        /// </summary>
        public static readonly DependencyProperty CenterProperty = Constant("Center", typeof(Point), typeof(RippleEffect), new Point(0.5, 0.5), 0);

        public RippleEffect() : base("Ripple.ps")
        {
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(CenterProperty);
        }

        public Point Center
        {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }
    }

    /// <summary>
    /// A magnifying lens at Center (c0) of Radius (c1).
    /// </summary>
    public sealed class MagnifyEffect : ShaderEffectBase
    {
        /// <summary>
        /// MagnifyEffect exposes no CLR properties for Center (c0) or Radius (c1, default 0.25).
        /// They are changed only through SetValue with these fields.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(MagnifyEffect), 0);
        public static readonly DependencyProperty CenterProperty = Constant("Center", typeof(Point), typeof(MagnifyEffect), new Point(0.5, 0.5), 0);
        public static readonly DependencyProperty RadiusProperty = Constant("Radius", typeof(double), typeof(MagnifyEffect), 0.25, 1);

        public MagnifyEffect() : base("Magnify.ps")
        {
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(CenterProperty);
            UpdateShaderValue(RadiusProperty);
        }
    }

    /// <summary>
    /// A lens at Center (c0) that magnifies fully inside InnerRadius (c1) and fades out to
    /// OuterRadius (c2).
    /// </summary>
    public sealed class SmoothMagnifyEffect : ShaderEffectBase
    {
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(SmoothMagnifyEffect), 0);
        public static readonly DependencyProperty CenterProperty = Constant("Center", typeof(Point), typeof(SmoothMagnifyEffect), new Point(0.5, 0.5), 0);
        /// <summary>
        /// InnerRadius defaults to 0.2 in c1 and OuterRadius to 0.4 in c2. Nothing here keeps the
        /// inner radius below the outer one.
        /// </summary>
        public static readonly DependencyProperty InnerRadiusProperty = Constant("InnerRadius", typeof(double), typeof(SmoothMagnifyEffect), 0.2, 1);
        public static readonly DependencyProperty OuterRadiusProperty = Constant("OuterRadius", typeof(double), typeof(SmoothMagnifyEffect), 0.4, 2);

        public SmoothMagnifyEffect() : base("SmoothMagnify.ps")
        {
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(CenterProperty);
            UpdateShaderValue(InnerRadiusProperty);
            UpdateShaderValue(OuterRadiusProperty);
        }
    }

    /// <summary>
    /// Tone mapping around Center (c0) within Radius (c1).
    /// </summary>
    public sealed class ToneMappingEffect : ShaderEffectBase
    {
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(ToneMappingEffect), 0);
        public static readonly DependencyProperty CenterProperty = Constant("Center", typeof(Point), typeof(ToneMappingEffect), new Point(0.5, 0.5), 0);
        /// <summary>
        /// Radius defaults to 0.5 in c1. Like Center, it has no CLR wrapper.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = Constant("Radius", typeof(double), typeof(ToneMappingEffect), 0.5, 1);

        public ToneMappingEffect() : base("ToneMapping.ps")
        {
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(CenterProperty);
            UpdateShaderValue(RadiusProperty);
        }
    }

    /// <summary>
    /// A dark glow.
    /// </summary>
    public sealed class GloomEffect : ShaderEffectBase
    {
        /// <summary>
        /// The only property is the input sampler, so the shader itself fixes the whole look of the
        /// effect.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(GloomEffect), 0);

        public GloomEffect() : base("Gloom.ps")
        {
            UpdateShaderValue(InputProperty);
        }
    }

    /// <summary>
    /// A blur sampled on a growing Poisson disk.
    /// </summary>
    public sealed class GrowablePoissonDiskEffect : ShaderEffectBase
    {
        /// <summary>
        /// The blur has no adjustable constants; only its input can be set.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(GrowablePoissonDiskEffect), 0);

        public GrowablePoissonDiskEffect() : base("GrowablePoissonDisk.ps")
        {
            UpdateShaderValue(InputProperty);
        }
    }
}
