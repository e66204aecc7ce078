/*
 * Splits selected paths of several figures into separate paths. The command is enabled only while
 * the selection holds a path whose geometry has more than one figure, and it is queried again on
 * every selection change. Execute releases each such path inside one transaction and then selects
 * the resulting pieces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    /// <summary>
    /// Splits each selected path of more than one figure into one path per figure, as a single
    /// undo step; the opposite of MakeCompoundPathCommand.
    /// </summary>
    public class ReleaseCompoundPathCommand : SceneCommand
    {
        public ReleaseCompoundPathCommand(SceneViewModel vm)
            : base(vm)
        {
            vm.ElementSelectionSet.Changed += ElementSelectionSet_Changed;
        }

        private void ElementSelectionSet_Changed(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            SceneViewModel.ElementSelectionSet.Changed -= ElementSelectionSet_Changed;
            base.DisposeManagedResources();
        }

        private IEnumerable<PathElement> CompoundPaths
        {
            // Lazy: each enumeration reads the current selection, and it skips paths with no
            // geometry or with a single figure.
            get { return SceneViewModel.ElementSelectionSet.Selection.OfType<PathElement>().Where(p => p.PathGeometry != null && p.PathGeometry.Figures.Count > 1); }
        }

        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter) && CompoundPaths.Any();
        }

        public override void Execute(object parameter)
        {
            using (var transaction = SceneViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_ReleaseCompoundPath))
            {
                var selset = SceneViewModel.ElementSelectionSet;
                // Materialized before the selection is cleared, because the lazy query reads the
                // selection and would otherwise yield nothing.
                var paths = CompoundPaths.ToList();
                var pieces = new List<SceneElement>();

                selset.Clear();
                foreach (var path in paths)
                {
                    pieces.AddRange(PathElementHelper.ReleaseCompoundPaths(path, transaction));
                }
                // The first piece becomes the primary selection; with no pieces, FirstOrDefault
                // passes null.
                selset.SetSelection(pieces, pieces.FirstOrDefault());

                transaction.Commit();
            }
        }
    }
}
