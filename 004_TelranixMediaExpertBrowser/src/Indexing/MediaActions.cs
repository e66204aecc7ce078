/*
 * Groups up to six optional action argument objects for one media item. Each slot stays null when
 * that action is not requested, and HasActions is true as soon as any one slot is set.
 */
namespace Telranix.MediaExpert.Browser.Indexing
{
    #region Structure: MediaActions

    internal struct MediaActions
    {
        #region Properties

        internal bool HasActions
        {
            get
            {
                return Delete != null || Load != null || Rename != null || Rotate != null || Save != null || Writeback != null;
            }
        }

        #endregion
        #region Instance fields

        internal DeleteActionArgs Delete;
        internal LoadActionArgs Load;
        internal RenameActionArgs Rename;
        internal RotateActionArgs Rotate;
        internal SaveActionArgs Save;
        internal WritebackActionArgs Writeback;

        #endregion
    }

    #endregion
}
