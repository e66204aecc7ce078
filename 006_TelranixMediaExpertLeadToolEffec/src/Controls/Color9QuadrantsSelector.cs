/*
 * A round picker control that turns a click into one of nine selective-color groups and shows the
 * choice by toggling named template elements. OnApplyTemplate looks up a "big" and a "shadow"
 * element for each group, shows the pair for the current Quadrant, and only then starts handling
 * clicks. A click is measured against the fixed point (50,50). Outside a radius of 12 it picks one
 * of six colors from its side of the centre and its angle to the horizontal. Inside, it picks
 * White, Black or Neutral. Setting Quadrant reaches Update through the property-changed callback,
 * and _pieBig/_pieShadow remember which pair is visible so only that pair is hidden on the next
 * change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranix.MediaExpert.Editor;

namespace Telranix.MediaExpert.LeadToolEffects.Controls
{
	public sealed class Color9QuadrantsSelector : Control
	{
		static Color9QuadrantsSelector()
		{
			// Defaults to Red and binds two-way by default, so a bound source receives the value a
			// click produces. Every change runs HandleQuadrantChanged.
			QuadrantProperty = DependencyProperty.Register("Quadrant", typeof(SelectiveColorQuadrant), typeof(Color9QuadrantsSelector), new FrameworkPropertyMetadata(SelectiveColorQuadrant.Red, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleQuadrantChanged));
			// Points the control at its theme style so a template is applied, and OnApplyTemplate
			// can find the named parts.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Color9QuadrantsSelector), new FrameworkPropertyMetadata(typeof(Color9QuadrantsSelector)));
		}

	    /// <summary>
	    /// Hit-tests in control coordinates around a fixed centre at (50,50), so the result only
	    /// matches the drawing when the template is laid out about that point.
	    /// </summary>
	    private void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	    {
            var position = e.GetPosition(this);
            double distance = (position.X - 50) * (position.X - 50) + (position.Y - 50) * (position.Y - 50);
            distance = Math.Sqrt(distance);
            // Cosine of the angle between the click and the horizontal axis. A click exactly on
            // the centre gives 0/0 = NaN, every "> 30" test is then false, and the inner
            // upper-right branch yields Black.
            var adjacent = (position.X - 50) / distance;
            adjacent = Math.Acos(Math.Abs(adjacent));
            // Acos of the absolute cosine gives 0..90 degrees from horizontal, whichever quadrant
            // the click is in. Example: (60,40) gives dx 10, dy -10, distance about 14.14, cosine
            // 0.707 and 45 degrees, so it lands in the outer ring, right and upper, and 45 > 30
            // picks Red.
            adjacent = (adjacent * 180) / Math.PI;

            SelectiveColorQuadrant quadrant;

            // Outer ring: the six hue groups.
            if (distance >= 12)
            {
                if (position.X >= 50)
                {
                    if (position.Y <= 50)
                    {
                        // Within 30 degrees of the right horizontal it is Magenta whether above or
                        // below, so Magenta spans the right-hand band and Cyan the left-hand one.
                        quadrant = adjacent > 30 ? SelectiveColorQuadrant.Red : SelectiveColorQuadrant.Magenta;
                    }
                    else
                    {
                        quadrant = adjacent > 30 ? SelectiveColorQuadrant.Yellow : SelectiveColorQuadrant.Magenta;
                    }
                }
                else
                {
                    if (position.Y <= 50)
                    {
                        quadrant = adjacent > 30 ? SelectiveColorQuadrant.Green : SelectiveColorQuadrant.Cyan;
                    }
                    else
                    {
                        quadrant = adjacent > 30 ? SelectiveColorQuadrant.Blue : SelectiveColorQuadrant.Cyan;
                    }
                }
            }
            else
            {
                // Inner disc: the upper half is split into Black (right) and White (left), and the
                // steep part of the lower half is Neutral.
                if (position.X >= 50)
                {
                    if (position.Y <= 50)
                    {
                        quadrant = SelectiveColorQuadrant.Black;
                    }
                    else
                    {
                        // Below the centre on the right, steeper than 30 degrees is Neutral and
                        // flatter stays Black.
                        quadrant = adjacent > 30 ? SelectiveColorQuadrant.Neutral : SelectiveColorQuadrant.Black;
                    }
                }
                else
                {
                    if (position.Y <= 50)
                    {
                        quadrant = SelectiveColorQuadrant.White;
                    }
                    else
                    {
                        quadrant = adjacent > 30 ? SelectiveColorQuadrant.Neutral : SelectiveColorQuadrant.White;
                    }
                }
            }

            // The property callback only fires when the value changes. The explicit Update also
            // covers re-clicking the current group, and a second call changes nothing because
            // UpdateQuadrant skips a pair that is already current.
            Quadrant = quadrant;
            Update();
	    }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The "as" casts leave a field null when the template has no part of that name.
            _pieMagentaBig = GetTemplateChild("Magenta") as FrameworkElement;
            _pieRedBig = GetTemplateChild("Red") as FrameworkElement;
            _pieYellowBig = GetTemplateChild("Yellow") as FrameworkElement;
            _pieGreenBig = GetTemplateChild("Green") as FrameworkElement;
            _pieCyanBig = GetTemplateChild("Cyan") as FrameworkElement;
            _pieBlueBig = GetTemplateChild("Blue") as FrameworkElement;
            _pieWhiteBig = GetTemplateChild("White") as FrameworkElement;
            _pieGrayBig = GetTemplateChild("Gray") as FrameworkElement;
            _pieBlackBig = GetTemplateChild("Black") as FrameworkElement;
            _pieMagentaShadow = GetTemplateChild("MagentaShadow") as FrameworkElement;
            _pieRedShadow = GetTemplateChild("RedShadow") as FrameworkElement;
            _pieYellowShadow = GetTemplateChild("YellowShadow") as FrameworkElement;
            _pieGreenShadow = GetTemplateChild("GreenShadow") as FrameworkElement;
            _pieCyanShadow = GetTemplateChild("CyanShadow") as FrameworkElement;
            _pieBlueShadow = GetTemplateChild("BlueShadow") as FrameworkElement;
            _pieWhiteShadow = GetTemplateChild("WhiteShadow") as FrameworkElement;
            _pieGrayShadow = GetTemplateChild("GrayShadow") as FrameworkElement;
            _pieBlackShadow = GetTemplateChild("BlackShadow") as FrameworkElement;
            // Clears the tracked visible pair so elements from a previously applied template are
            // not touched by the next Update.
            _pieBig = null;
            _pieShadow = null;

            Update();

            // Clicks are handled only once a template has been applied.
            MouseLeftButtonDown += HandleMouseLeftButtonDown;
        }

        /// <summary>
        /// Maps Quadrant to its element pair. Black and any value not listed fall through to the
        /// default case.
        /// </summary>
        private void Update()
	    {
	        switch (Quadrant)
	        {
	            case SelectiveColorQuadrant.Magenta:
	                UpdateQuadrant(_pieMagentaBig, _pieMagentaShadow);
	                break;
                case SelectiveColorQuadrant.Red:
	                UpdateQuadrant(_pieRedBig, _pieRedShadow);
	                break;
                case SelectiveColorQuadrant.Yellow:
	                UpdateQuadrant(_pieYellowBig, _pieYellowShadow);
	                break;
                case SelectiveColorQuadrant.Green:
	                UpdateQuadrant(_pieGreenBig, _pieGreenShadow);
	                break;
                case SelectiveColorQuadrant.Cyan:
	                UpdateQuadrant(_pieCyanBig, _pieCyanShadow);
	                break;
                case SelectiveColorQuadrant.Blue:
	                UpdateQuadrant(_pieBlueBig, _pieBlueShadow);
	                break;
                case SelectiveColorQuadrant.White:
	                UpdateQuadrant(_pieWhiteBig, _pieWhiteShadow);
	                break;
                case SelectiveColorQuadrant.Neutral:
	                UpdateQuadrant(_pieGrayBig, _pieGrayShadow);
	                break;
                default:
	                UpdateQuadrant(_pieBlackBig, _pieBlackShadow);
	                break;
	        }
	    }

	    /// <summary>
	    /// Shows the given big and shadow elements and hides the ones shown before, each pair
	    /// tracked separately. Hidden rather than Collapsed keeps the hidden elements' layout
	    /// space.
	    /// </summary>
	    private void UpdateQuadrant(FrameworkElement pieBig, FrameworkElement pieShadow)
        {
            if (_pieBig != pieBig)
            {
                if (_pieBig != null)
                {
                    _pieBig.Visibility = Visibility.Hidden;
                }
                _pieBig = pieBig;
                pieBig.Visibility = Visibility.Visible;
            }
            if (_pieShadow != pieShadow)
            {
                if (_pieShadow != null)
                {
                    _pieShadow.Visibility = Visibility.Hidden;
                }
                _pieShadow = pieShadow;
                pieShadow.Visibility = Visibility.Visible;
            }
        }

	    /// <summary>
	    /// Template parts filled by OnApplyTemplate, one big and one shadow element per group.
	    /// </summary>
	    private FrameworkElement _pieMagentaBig;
        private FrameworkElement _pieRedBig;
        private FrameworkElement _pieYellowBig;
        private FrameworkElement _pieGreenBig;
        private FrameworkElement _pieCyanBig;
        private FrameworkElement _pieBlueBig;
        private FrameworkElement _pieWhiteBig;
        private FrameworkElement _pieGrayBig;
        private FrameworkElement _pieBlackBig;
        private FrameworkElement _pieMagentaShadow;
        private FrameworkElement _pieRedShadow;
        private FrameworkElement _pieYellowShadow;
        private FrameworkElement _pieGreenShadow;
        private FrameworkElement _pieCyanShadow;
        private FrameworkElement _pieBlueShadow;
        private FrameworkElement _pieWhiteShadow;
        private FrameworkElement _pieGrayShadow;
        private FrameworkElement _pieBlackShadow;
        /// <summary>
        /// The pair currently visible. It is null after a template is applied and until the first
        /// UpdateQuadrant.
        /// </summary>
        private FrameworkElement _pieBig;
        private FrameworkElement _pieShadow;
        
        public SelectiveColorQuadrant Quadrant
        {
            get { return (SelectiveColorQuadrant)GetValue(QuadrantProperty); }
            set { SetValue(QuadrantProperty, value); }
        }

        private static void HandleQuadrantChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Color9QuadrantsSelector view = (Color9QuadrantsSelector)o;
            view.Update();
        }

        /// <summary>
        /// Assigned in the static constructor.
        /// </summary>
        public static readonly DependencyProperty QuadrantProperty;
    }
}
