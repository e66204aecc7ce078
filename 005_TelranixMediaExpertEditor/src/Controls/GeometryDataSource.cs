using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// The shapes a GeometryDropDown offers.
    /// </summary>
    public sealed class GeometryDataSource : ObservableCollection<Geometry>
    {
    }
}
