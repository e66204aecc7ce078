/*
 * Implements a selective color adjustment that keeps separate cyan, magenta, yellow and black
 * amounts for each of nine color ranges while the property editor shows one range at a time.
 * Quadrant picks the range being edited; the Cyan, Magenta, Yellow and Black dependency properties
 * mirror that range's stored amounts, and their change callbacks write edits back into the
 * _settings array. Switching Quadrant loads the stored amounts into those four properties under a
 * flag that stops the callbacks from writing back. At apply time every stored setting, not just
 * the visible one, is reordered into the LEADTOOLS command's layout and queued on the image.
 */
using System;
using System.Windows;

using Leadtools;
using Leadtools.ImageProcessing;
using Leadtools.ImageProcessing.Color;

using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.LeadToolEffects.Properties;

namespace Telranix.MediaExpert.LeadToolEffects
{
    public sealed class SelectiveColor:LeadToolEffect
    {
        /// <summary>
        /// Holds one range's four amounts; a default instance is all zero, matching the int default
        /// of the four dependency properties.
        /// </summary>
        private struct QuadrantSetting
        {
            public int Cyan;
            public int Magenta;
            public int Yellow;
            public int Black;
        }


        /// <summary>
        /// One entry per quadrant, indexed by the quadrant's integer value. Because QuadrantSetting
        /// is a struct, the callbacks' _settings[i].X assignments modify the array element in
        /// place.
        /// </summary>
        private readonly QuadrantSetting[] _settings;
        /// <summary>
        /// True only while OnQuadrantChanged is copying stored values into the displayed
        /// properties.
        /// </summary>
        private bool _ignoreChangeSetting;


        public SelectiveColor()
        {
            _settings = new QuadrantSetting[9];
            
            DisplayInfo.SetDisplayName(this, Resources.SelectiveColorDisplayName);
        }

        /// <summary>
        /// The loop treats array indexes as quadrant values, and each setting lands at the slot
        /// given by the integer value of its mapped command color type, so the array follows the
        /// command's color-type order rather than the quadrant enum's order.
        /// </summary>
        protected override void OnApplyEffect(LeadToolImage image)
        {            
            var selectiveColors = new SelectiveColorCommandData[_settings.Length];

            for (var i = 0; i < selectiveColors.Length; i++)
            {
                var setting = _settings[i];

                // An index with no matching quadrant case makes ToSelectiveCommandColorTypes throw
                // ArgumentException, ending the apply before anything is queued.
                var selectiveColorPosition = (int) ToSelectiveCommandColorTypes((SelectiveColorQuadrant) i);
                selectiveColors[selectiveColorPosition] = new SelectiveColorCommandData(setting.Cyan, setting.Magenta,
                                                                                        setting.Yellow, setting.Black);
            }

            var command = new SelectiveColorCommand(selectiveColors);

            image.QueueCommand(command);
        }

        /// <summary>
        /// Maps each of the nine quadrant values to the same-named command color type; any other
        /// value throws ArgumentException.
        /// </summary>
        private static SelectiveCommandColorTypes ToSelectiveCommandColorTypes(SelectiveColorQuadrant quadrant)
        {
            switch (quadrant)
            {
                case SelectiveColorQuadrant.Black:
                    return SelectiveCommandColorTypes.Black;
                case SelectiveColorQuadrant.Blue:
                    return SelectiveCommandColorTypes.Blue;
                case SelectiveColorQuadrant.Cyan:
                    return SelectiveCommandColorTypes.Cyan;
                case SelectiveColorQuadrant.Green:
                    return SelectiveCommandColorTypes.Green;
                case SelectiveColorQuadrant.Magenta:
                    return SelectiveCommandColorTypes.Magenta;
                case SelectiveColorQuadrant.Neutral:
                    return SelectiveCommandColorTypes.Neutral;
                case SelectiveColorQuadrant.Red:
                    return SelectiveCommandColorTypes.Red;
                case SelectiveColorQuadrant.White:
                    return SelectiveCommandColorTypes.White;
                case SelectiveColorQuadrant.Yellow:
                    return SelectiveCommandColorTypes.Yellow;
                default:
                    throw new ArgumentException();
            }
        }


        public static readonly DependencyProperty BlackProperty = DependencyProperty.Register(
            "Black",
            typeof (int),
            typeof (SelectiveColor),
            new UIPropertyMetadata(OnBlackChanged));

        [PropertyEntry]
        public int Black
        {
            get { return (int) GetValue(BlackProperty); }
            set { SetValue(BlackProperty, value); }
        }

        /// <summary>
        /// Stores the new amount in the entry of whichever quadrant is currently selected, unless a
        /// quadrant switch is loading values.
        /// </summary>
        private static void OnBlackChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var selectiveColor = (SelectiveColor) o;

            if (selectiveColor._ignoreChangeSetting)
                return;

            selectiveColor._settings[(int) selectiveColor.Quadrant].Black = (int) e.NewValue;
        }


        public static readonly DependencyProperty CyanProperty = DependencyProperty.Register(
            "Cyan",
            typeof (int),
            typeof (SelectiveColor),
            new UIPropertyMetadata(OnCyanChanged));

        [PropertyEntry]
        public int Cyan
        {
            get { return (int) GetValue(CyanProperty); }
            set { SetValue(CyanProperty, value); }
        }

        /// <summary>
        /// Same pattern as OnBlackChanged, for the Cyan field of the selected quadrant.
        /// </summary>
        private static void OnCyanChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var selectiveColor = (SelectiveColor) o;

            if (selectiveColor._ignoreChangeSetting)
                return;

            selectiveColor._settings[(int) selectiveColor.Quadrant].Cyan = (int) e.NewValue;
        }


        public static readonly DependencyProperty MagentaProperty = DependencyProperty.Register(
            "Magenta",
            typeof (int),
            typeof (SelectiveColor),
            new UIPropertyMetadata(OnMagentaChanged));

        [PropertyEntry]
        public int Magenta
        {
            get { return (int) GetValue(MagentaProperty); }
            set { SetValue(MagentaProperty, value); }
        }

        /// <summary>
        /// Same pattern as OnBlackChanged, for the Magenta field of the selected quadrant.
        /// </summary>
        private static void OnMagentaChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var selectiveColor = (SelectiveColor) o;

            if (selectiveColor._ignoreChangeSetting)
                return;

            selectiveColor._settings[(int) selectiveColor.Quadrant].Magenta = (int) e.NewValue;
        }


        /// <summary>
        /// Defaults to Red; the change callback does not run for the default value, which is
        /// consistent because stored settings and displayed amounts both start at zero.
        /// </summary>
        public static readonly DependencyProperty QuadrantProperty = DependencyProperty.Register(
            "Quadrant",
            typeof (SelectiveColorQuadrant),
            typeof (SelectiveColor),
            new UIPropertyMetadata(SelectiveColorQuadrant.Red, OnQuadrantChanged));

        [PropertyEntry]
        public SelectiveColorQuadrant Quadrant
        {
            get { return (SelectiveColorQuadrant) GetValue(QuadrantProperty); }
            set { SetValue(QuadrantProperty, value); }
        }

        /// <summary>
        /// When this runs, Quadrant already holds the new value. The stored setting is copied out
        /// first, then each displayed amount is set from it; WPF raises a property's change
        /// callback only when its value actually differs.
        /// </summary>
        private static void OnQuadrantChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var selectiveColor = (SelectiveColor) o;

            var quadrant = (int)(SelectiveColorQuadrant) e.NewValue;

            var setting = selectiveColor._settings[quadrant];
            // With the flag set, the four change callbacks return early, so loading values never
            // modifies _settings.
            selectiveColor._ignoreChangeSetting = true;
            try
            {
                selectiveColor.Black = setting.Black;
                selectiveColor.Cyan = setting.Cyan;
                selectiveColor.Magenta = setting.Magenta;
                selectiveColor.Yellow = setting.Yellow;
            }
            finally
            {
                // finally clears the flag even if a setter throws; otherwise every later user edit
                // would be silently dropped.
                selectiveColor._ignoreChangeSetting = false;
            }
        }


        public static readonly DependencyProperty YellowProperty = DependencyProperty.Register(
            "Yellow",
            typeof (int),
            typeof (SelectiveColor),
            new UIPropertyMetadata(OnYellowChanged));

        [PropertyEntry]
        public int Yellow
        {
            get { return (int) GetValue(YellowProperty); }
            set { SetValue(YellowProperty, value); }
        }

        /// <summary>
        /// Same pattern as OnBlackChanged, for the Yellow field of the selected quadrant.
        /// </summary>
        private static void OnYellowChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var selectiveColor = (SelectiveColor) o;

            if (selectiveColor._ignoreChangeSetting)
                return;

            selectiveColor._settings[(int) selectiveColor.Quadrant].Yellow = (int) e.NewValue;
        }
    }
}
