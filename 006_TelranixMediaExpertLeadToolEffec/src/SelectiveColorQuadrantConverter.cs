/*
 * Turns a SelectiveColorQuadrant into its localized label for display, in one direction only. Each
 * of the nine quadrants maps to its own Adjust resource string, and ConvertBack throws
 * NotSupportedException, so a binding using this converter cannot write text back into a quadrant.
 */
using System;
using System.Windows.Data;

using Telranix.MediaExpert.LeadToolEffects.Properties;


namespace Telranix.MediaExpert.LeadToolEffects
{
    public sealed class SelectiveColorQuadrantConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // Null is treated as Red and yields the Reds label; a non-null value of an unrelated
            // type, such as a string, throws InvalidCastException from this cast.
            var selectiveQuadrant = value == null ? SelectiveColorQuadrant.Red : (SelectiveColorQuadrant) value;

        	switch (selectiveQuadrant)
            {
                case SelectiveColorQuadrant.Red:
                    return Resources.AdjustReds;

                case SelectiveColorQuadrant.Green:
                    return Resources.AdjustGreens;

                case SelectiveColorQuadrant.Blue:
                    return Resources.AdjustBlues;

                case SelectiveColorQuadrant.Cyan:
                    return Resources.AdjustCyans;

                case SelectiveColorQuadrant.Magenta:
                    return Resources.AdjustMagentas;

                case SelectiveColorQuadrant.Yellow:
                    return Resources.AdjustYellows;

                case SelectiveColorQuadrant.White:
                    return Resources.AdjustWhites;

                case SelectiveColorQuadrant.Neutral:
                    return Resources.AdjustNeutrals;

                case SelectiveColorQuadrant.Black:
                    return Resources.AdjustBlacks;
                // An integer cast to the enum that matches none of the nine cases yields an empty
                // label instead of throwing.
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
