using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// A pixel-shader effect whose compiled shader (.ps) is a resource of this assembly under
    /// Effects/ (see Helper.CreatePixelShader; the shipped ones are placeholders, see README).
    /// </summary>
    public abstract class ShaderEffectBase : ShaderEffect
    {
        protected ShaderEffectBase(string shaderName)
        {
            PixelShader = Helper.CreatePixelShader(shaderName);
        }

        /// <summary>
        /// Registers a shader constant (register c<paramref name="register"/>).
        /// </summary>
        protected static DependencyProperty Constant(string name, Type type, Type owner, object defaultValue, int register)
        {
            return DependencyProperty.Register(name, type, owner, new UIPropertyMetadata(defaultValue, PixelShaderConstantCallback(register)));
        }

        protected Brush GetBrush(DependencyProperty property)
        {
            return (Brush)GetValue(property);
        }
    }
}
