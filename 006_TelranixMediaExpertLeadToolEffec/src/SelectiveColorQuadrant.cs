/*
 * Enumerates nine colour groups in three blocks of three: magenta, red, yellow; green, cyan, blue;
 * then white, neutral, black, valued 0 to 8.
 */
using System.Windows;
using System.Linq.Expressions;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.PropertySystem;
using Leadtools;
using Leadtools.ImageProcessing;
using Telranix.MediaExpert.LeadToolEffects.Properties;
using Leadtools.ImageProcessing.Color;

namespace Telranix.MediaExpert.LeadToolEffects
{
    public enum SelectiveColorQuadrant
    {
        Magenta,
        Red,
        Yellow,

        Green,
        Cyan,
        Blue,

        White,
        Neutral,
        Black       
    }
}
