/*
 * Wraps a Matrix struct in a class so that one value can be shared and changed by reference.
 */
using System.Windows.Media;
namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    internal class BoxedMatrix
    {
        public Matrix Value;
        public BoxedMatrix(Matrix value)
        {
            Value = value;
        }
    }
}
