/*
 * Converts string and flag fields of cloud DTOs into WPF and paper-domain values.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Xml.Serialization;
using Telranix.Core;
using BeldeLor.Services.Contracts;
using Telranix.AldeTro.Data;

namespace Telranix.AldeTro.CloudData
{
    #region Helper Methods
    /// <summary>
    /// Stateless static conversion helpers.
    /// </summary>
    class DTOHelper
    {
        public static bool HasFold(ZoneDTO zone)
        {
            // Each fold string is parsed as a WPF DoubleCollection, and any single fold in either
            // direction counts.
            return System.Windows.Media.DoubleCollection.Parse(zone.HorizontalFolds).Count > 0 ||
                System.Windows.Media.DoubleCollection.Parse(zone.VerticalFolds).Count > 0;
        }

        public static bool IsVisible(CategoryDTO category)
        {
            // Only the exact Normal flag is visible; any other value, including combinations,
            // hides the category.
            return category.Flag == CategoryAttributes.Normal;
        }

        public static Thickness ConvertToThickness(string thick)
        {
            var converter = new System.Windows.ThicknessConverter();

            // Parses with the invariant culture, so "1,2,3,4" means left, top, right and bottom.
            return (System.Windows.Thickness)converter.ConvertFromInvariantString(thick);
        }
        public static Telranix.AldeTro.Data.Papers.PaperSide ConvertToPaperSide(string pside)
        {
            // "BothSides" is mapped by hand to FrontAndBack, while other strings must match an
            // enum name exactly, or Enum.Parse throws.
            if (pside != "BothSides")
                return (Telranix.AldeTro.Data.Papers.PaperSide)Enum.Parse(typeof(Telranix.AldeTro.Data.Papers.PaperSide), pside);
            else
                return Telranix.AldeTro.Data.Papers.PaperSide.FrontAndBack;
        }
    }
    #endregion
}
