/*
 * Carries the data of one rename action: the NewName and an Error string.
 */
namespace Telranix.MediaExpert.Browser.Indexing
{
    #region Class: RenameActionArgs

    internal class RenameActionArgs
    {
        #region Instance fields

        internal string Error;
        internal string NewName;

        #endregion
    }

    #endregion
}
