/*
 * Wraps one ListCollectionView; the pool tracks each handle weakly and reuses its view after the
 * handle is collected.
 */
namespace Telranix.MediaExpert.Editor.PropertySystem
{
    using System.Windows.Data;

    public sealed class ListCollectionViewHandle
    {
        public readonly ListCollectionView View;

        internal ListCollectionViewHandle(ListCollectionView view)
        {
            View = view;
        }
    }
}
