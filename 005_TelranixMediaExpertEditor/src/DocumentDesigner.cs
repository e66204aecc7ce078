using System.Windows;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.Properties;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Tools;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Designer that edits the document itself; it becomes the active designer for element drawing,
    /// element pointing and undefined tools.
    /// </summary>
    public sealed class DocumentDesigner : Designer
    {
        #region Fields

        static DocumentDesigner _current;

        #endregion
        #region Methods

        /// <summary>
        /// Provides the behavior for the OnDocumentChanged method.
        /// </summary>
        /// <param name="oldDocument"></param>
        /// <param name="newDocument"></param>
        protected override void OnDocumentChanged(Document oldDocument, Document newDocument)
        {
            // The whole document is the root that this designer edits, so it follows the document
            // directly.
            RootElement = newDocument;
        }

        /// <summary>
        /// Provides the behavior for the OnToolChanged method.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnToolChanged(Tools.Tool oldValue, Tools.Tool newValue)
        {
            base.OnToolChanged(oldValue, newValue);

            if (newValue == null)
                return;

            // Selection modes are left to the selection designer; only element and undefined modes
            // make this designer active.
            switch (newValue.EditMode)
            {
            case EditMode.ElementDrawing:
            case EditMode.ElementPointing:
            case EditMode.Undefined:
                EditorContext.Designer = this;
                break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the default designer of <see cref="Document"/> elements.
        /// </summary>
        public static DocumentDesigner Current
        {
            // Resolved lazily from application resources on first use and cached; yields null if
            // the resource is missing or of another type.
            get { return _current ?? (_current = Application.Current.FindResource("DocumentDesigner") as DocumentDesigner); }
        }
        #endregion
    }
}
