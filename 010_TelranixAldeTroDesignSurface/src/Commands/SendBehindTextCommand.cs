/*
 * Arrange command that is built from the scene view model and supplies its undo label from the
 * string table.
 */
using System.Collections.Generic;
using Telranix.DesignSurface;
using System.Windows.Controls;
using System.Windows;
using Telranix.AldeTro.Data;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class SendBehindTextCommand : ArrangeCommand
    {
        /// <summary>
        /// Passes the view model to `ArrangeCommand`, which holds the shared command state.
        /// </summary>
        public SendBehindTextCommand(SceneViewModel vm)
            :base(vm)
        {
        }
        #region Implementation

        protected override void ArrangeElements(SceneEditTransaction transaction, SceneElement node, IList<SceneElement> selectedChildren)
        {
           
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_SendBehindText; }
        }

        #endregion
    }
}
