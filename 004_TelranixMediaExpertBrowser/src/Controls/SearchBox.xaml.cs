/*
 * A WPF search control that wraps a templated autocomplete box and forwards its text and keys to
 * commands supplied by the host. When the template is applied, the part named PART_AutoCompleteBox
 * is looked up and wired once. Its suggestions and text are bound to this control's properties,
 * Escape runs the clear command, and text changes run the search filter command through an
 * attached trigger. Setting IsFiltered to false empties Text, and the two-way binding then empties
 * the box as well.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telranix.MediaExpert.Browser.Behaviors;
using Telranix.MediaExpert.Browser.Controls.WpfTK;
using System.Windows.Interactivity;

namespace Telranix.MediaExpert.Browser.Controls
{
    /// <summary>
    /// Provides a click through interface for performing and item filtering.
    /// </summary>
    [System.Windows.StyleTypedPropertyAttribute(Property="SearchButtonStyle", StyleTargetType=typeof(System.Windows.Controls.Button))]
	public class SearchBox : Control
	{
        #region Fields (8) 

        /// <summary>
        /// Backing field for the wired template part; it is assigned only through the
        /// AutoCompleteBox property, after wiring is complete.
        /// </summary>
        private AutoCompleteBox _autoCompleteBox;

        public static readonly DependencyProperty AutoCompleteSourceProperty =
            DependencyProperty.Register("AutoCompleteSource", typeof( IEnumerable ), typeof( SearchBox ),
                new UIPropertyMetadata());

        public static readonly DependencyProperty ClearFilterCommandProperty =
            DependencyProperty.Register("ClearFilterCommand", typeof( ICommand ), typeof( SearchBox ),
                new UIPropertyMetadata());

        public static readonly DependencyProperty SearchButtonStyleProperty =
            DependencyProperty.Register("SearchButtonStyle", typeof(Style), typeof(SearchBox), 
                new UIPropertyMetadata());

        public static readonly DependencyProperty SearchFilterCommandProperty =
            DependencyProperty.Register("SearchFilterCommand", typeof( ICommand ), typeof( SearchBox ),
                new UIPropertyMetadata());

        public static readonly DependencyProperty ShowSearchOptionsCommandProperty =
            DependencyProperty.Register( "ShowSearchOptionsCommand", typeof( ICommand ), typeof( SearchBox ),
                new UIPropertyMetadata());

        /// <summary>
        /// Defaults to false; the callback runs only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsFilteredProperty = DependencyProperty.Register(
            "IsFiltered", typeof( bool ), typeof( SearchBox ), new UIPropertyMetadata(false, HandleIsFilteredChanged));

        /// <summary>
        /// BindsTwoWayByDefault lets a plain binding on Text receive what the user types without
        /// specifying a Mode.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof( string ), typeof( SearchBox ),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
            ));
        #endregion

        #region Constructors (1) 

        static SearchBox()
        {
            // Makes the control resolve its default style by the SearchBox type; that style's
            // template is expected to supply PART_AutoCompleteBox.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBox), new FrameworkPropertyMetadata(typeof(SearchBox)));
        }


        #endregion

        #region Methods (1) 

        // Public Methods (1) 

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as-cast yields null when the part is absent or of another type, and the setter
            // then ignores it, leaving the control without autocomplete or search wiring.
            AutoCompleteBox = GetTemplateChild( "PART_AutoCompleteBox" ) as AutoCompleteBox;
        }

        #endregion

        #region Properties (8) 

        /// <summary>
        /// Gets the AutoComplete.
        /// </summary>
        private AutoCompleteBox AutoCompleteBox
        {
            get { return _autoCompleteBox; }
            set
            {
                // Reassigning the same instance returns early, so the key handler and trigger are
                // not added a second time, which would run each command twice.
                if( _autoCompleteBox == value )
                    return;

                // A null value is ignored, so any previously wired box stays in the field.
                if( value == null )
                    return;

                value.Bind( AutoCompleteBox.ItemsSourceProperty, this, AutoCompleteSourceProperty );
                // Suggestions are items whose text begins with the typed text under ordinal
                // comparison, so typing "Ca" matches "Cat" but not "cat".
                value.FilterMode = AutoCompleteFilterMode.StartsWithOrdinal;
                value.IsTextCompletionEnabled = true;
                // Two-way binding lets typing update Text and lets a cleared Text clear the box.
                value.Bind( AutoCompleteBox.TextProperty, this, TextProperty, BindingMode.TwoWay );

                // Escape runs ClearFilterCommand with a null parameter, but only while focus is
                // inside the box and a command is set.
                value.KeyDown += ( o, e ) =>
                {
                    // if we have the focus and a key is Escape and we have a clear filter action defined
                    if( value.IsKeyboardFocusWithin && e.Key == Key.Escape && ClearFilterCommand != null )
                        ClearFilterCommand.Execute(null);
                };

                // define the search command
                var cmd = new Behaviors.InvokeCommandAction();
                // The action's command is bound rather than copied, so replacing
                // SearchFilterCommand later still reaches this action.
                cmd.Bind( Behaviors.InvokeCommandAction.CommandProperty, this, SearchFilterCommandProperty );

                // define the action that occurs when the text in the editor changes
                var action = new TextChangedTrigger();
                action.Actions.Add( cmd );

                // Adding the trigger to the box's attached trigger collection attaches it to the
                // box, so its action runs on the box's text changes.
                System.Windows.Interactivity.TriggerCollection triggers = Interaction.GetTriggers( value );
                triggers.Add(action);


                _autoCompleteBox = value;
            }
        }

        /// <summary>
        /// Gets or sets the data source for AutoComplete suggestions.
        /// </summary>
        /// <value>The automatic complete source.</value>
        public IEnumerable AutoCompleteSource
        {
            get { return (IEnumerable) GetValue( AutoCompleteSourceProperty ); }
            set { SetValue( AutoCompleteSourceProperty, value ); }
        }


        public ICommand ClearFilterCommand
        {
            get { return (ICommand)GetValue(ClearFilterCommandProperty); }
            set { SetValue( ClearFilterCommandProperty, value ); }
        }

        /// <summary>
        /// Typed to Button styles through the class attribute, so designers offer Button styles for
        /// it.
        /// </summary>
        public Style SearchButtonStyle
        {
            get { return (Style)GetValue(SearchButtonStyleProperty); }
            set { SetValue(SearchButtonStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the search filter command.
        /// </summary>
        /// <value>The search command.</value>
        public ICommand SearchFilterCommand
        {
            get { return (ICommand) GetValue( SearchFilterCommandProperty ); }
            set { SetValue( SearchFilterCommandProperty, value ); }
        }

        public ICommand ShowSearchOptionsCommand
        {
            get { return (ICommand)GetValue(ShowSearchOptionsCommandProperty); }
            set { SetValue(ShowSearchOptionsCommandProperty, value); }
        }

        public bool IsFiltered
        {
            get { return (bool) GetValue(IsFilteredProperty); }
            set { SetValue(IsFilteredProperty, value); }
        }

        /// <summary>
        /// Only the change to false has an effect: Text becomes the empty string. Changing to true
        /// leaves the current text untouched.
        /// </summary>
        private static void HandleIsFilteredChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            if( (bool)e.NewValue )
                return;

            var box = (SearchBox) o;
            box.Text = string.Empty;
        }

        public string Text
        {
            get { return (string) GetValue( TextProperty ); }
            set { SetValue( TextProperty, value ); }
        }
        #endregion
    }
}
