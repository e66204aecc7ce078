/*
 * Holds the data for one delete action: a single Error string field.
 */
namespace Telranix.MediaExpert.Browser.Indexing
{
    #region Class: DeleteActionArgs

    internal class DeleteActionArgs
    {
        #region Instance fields

        internal string Error;

        #endregion
    }

    #endregion
}
