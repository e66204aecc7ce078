/*
 * Describes a 2D element of a design-surface document as a model and turns it into a WPF element.
 * ConvertToUIElement builds the element and passes it to ApplyProperties. ApplyProperties copies
 * size, transform, opacity and clip onto it, and first wraps it in an EffectDecorator when effects
 * are present. Derived nodes override both methods to add their own settings. UpdateDefaultValues
 * stores the current node's values in static fields, and SetDefaults applies them to nodes set up
 * afterwards.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Xml.Serialization;
using Telranix.Controls;
using Telranix.DesignSurface;
using Telranix.Core;

namespace Telranix.AldeTro.DesignSurface.Models
{
	public class Base2DDocumentNode : DocumentNode
	{

		/// <summary>
		/// These static defaults are shared by every instance of this class and of all derived node
		/// types; UpdateDefaultValues writes them and SetDefaults reads them.
		/// </summary>
		protected static double DefaultOpacity = 1;
		protected static double DefaultBlurRadius = 0;
		protected static string DefaultEffects = null;

        private EffectCollection _effects = new EffectCollection();

		public Base2DDocumentNode()
		{
			Opacity = 1;
			RenderTransform = new CompositeTransform();
		}

        public virtual UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            Border border = new Border();
            return ApplyProperties(border);
        }

		internal virtual UIElement ApplyProperties(UIElement element)
        {
            FrameworkElement baseElement = element as FrameworkElement;
			if (baseElement != null)
			{
				// With effects present, the decorator becomes the returned element and receives
				// the size, transform, opacity and clip, so the caller gets the wrapper rather
				// than the element it passed in.
				if (Effects.Count > 0)
				{
					var effectDecorator = new EffectDecorator()
                    {
                        Child = baseElement,
						Effects = this.Effects
					};
                    baseElement = effectDecorator;
				}

                baseElement.Width = this.Width;
                baseElement.Height = this.Height;
                // CloneCurrentValue gives the WPF element its own transform and clip instances,
                // separate from the model's.
                baseElement.RenderTransform = (Transform)this.RenderTransform.TransformGroup.CloneCurrentValue();
				baseElement.RenderTransformOrigin = this.RenderTransformOrigin;

                baseElement.Opacity = Opacity;
                baseElement.Clip = Clip == null ? null : Clip.CloneCurrentValue();
			}
            return baseElement;
        }

		public override void UpdateDefaultValues()
		{
			base.UpdateDefaultValues();
			DefaultOpacity = Opacity;
			DefaultBlurRadius = BlurRadius;

			if (Effects.Count > 0)
			{
				// Effects are stored as a XAML string so that SetDefaults can parse new effect
				// instances for each node instead of sharing one collection.
				DefaultEffects = XamlWriter.Save(Effects);
			}
			else
			{
				DefaultEffects = null;
			}
		}

		protected override void SetDefaults()
		{
			base.SetDefaults();
			Opacity = DefaultOpacity;
			BlurRadius = DefaultBlurRadius;
			if (!string.IsNullOrEmpty(DefaultEffects))
			{
				var es = XamlReader.Parse(DefaultEffects) as EffectCollection;
				foreach (var e in es) Effects.Add(e);
			}
			// Size and origin do not come from stored defaults: every node starts at 100 by 100
			// and transforms about its centre.
			this.Width = 100;
			this.Height = 100;
			this.RenderTransformOrigin = new Point(0.5, 0.5);
		}

        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double
            Width
        {
            get;
            set;
        }
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double
            Height
        {
            get;
            set;
        }

        /// <summary>The name the element goes by; pieces of a released compound path keep it.</summary>
        public string Caption { get; set; }

		private double _Opacity;
		[DefaultValue(1.0)]
		public double Opacity
		{
			get { return _Opacity; }
			set
			{
				if (_Opacity != value)
				{
					_Opacity = value;
				}
			}
		}

        public CompositeTransform RenderTransform { get; set; }

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public EffectCollection Effects
		{
			get
			{
				return _effects;
			}
		}

        /// <summary>
        /// Serializers that follow the ShouldSerialize naming pattern leave RenderTransform out
        /// when its matrix is the identity.
        /// </summary>
        public bool ShouldSerializeRenderTransform()
        {
            return !RenderTransform.TransformGroup.Value.IsIdentity;
        }

		[DefaultValue(typeof(Point), "0,0")]
		public Point RenderTransformOrigin { get; set; }

		[DefaultValue(0.0)]
		public double BlurRadius { get; set; }

		[DefaultValue(null)]
		public Geometry Clip { get; set; }
	}
}
