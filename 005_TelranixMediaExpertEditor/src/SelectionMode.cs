using System.Windows;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Specifies modality of a selection operation to be handled by a tool.
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// Selects all elements within selection bounds, deselecting everything else.
        /// </summary>
        [System.ComponentModel.Description("Replace")] Replace,
        /// <summary>
        /// Selects all elements within selection bounds, preserving the current
        /// selection.
        /// </summary>
        [System.ComponentModel.Description("Add")] Add,
        /// <summary>
        /// Deselects all elements within selection bounds, preserving the
        /// current selection outside selection bounds.
        /// </summary>
        [System.ComponentModel.Description("Remove")]Remove,
        /// <summary>
        /// Selects all elements within selection bounds and deselects everything
        /// else, preserving existing selection within selection bounds.
        /// </summary>
        [System.ComponentModel.Description("Intersect")]Intersect,
        /// <summary>
        /// Implicit mode associated to Replace or Add depending on the type of click datas.
        /// </summary>
        [System.ComponentModel.Description("Normal")]Normal
    };
}
