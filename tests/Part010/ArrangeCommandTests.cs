/*
 * Exercises the arrange and selection commands against a scene whose root holds five empty card
 * nodes, built through a minimal SceneDocument subclass. Each test takes a snapshot of the
 * insertion point's children before acting. It then compares the new child order against that
 * snapshot and checks the selection set and the undo stack.
 */
using System.IO;
using System.Linq;
using Telranix.AldeTro.DesignSurface.Commands;
using Telranix.DesignSurface;
using Telranix.Documents;
using Xunit;

namespace BRAVATRO.Tests.Part010Models
{
    public class CardDocumentNode : DocumentNode
    {
    }
}

namespace BRAVATRO.Tests.Part010ViewModels
{
    public class CardElement : SceneElement
    {
    }
}

namespace BRAVATRO.Tests
{
    public class Part010ArrangeCommandTests
    {
        /// <summary>
        /// Document subclass whose constructor alone builds the scene; it creates no view and
        /// SaveCore writes nothing, so only the node tree matters to these tests.
        /// </summary>
        private class CardDocument : SceneDocument
        {
            public CardDocument() : base(new DesignerContext(null, null))
            {
                RootNode = new Part010Models.CardDocumentNode();
                // Five children give selected items unselected neighbours on both sides, which the
                // ordering assertions below rely on.
                for (int i = 0; i < 5; i++)
                {
                    RootNode.Children.Add(new Part010Models.CardDocumentNode());
                }
            }

            public override IDocumentView CreateDefaultView() { return null; }

            protected override void SaveCore(Stream stream) { }
        }

        private static SceneViewModel CreateScene()
        {
            var vm = new SceneViewModel(new CardDocument(), null);
            // The tests read the child order from the active insertion point, so the root's scene
            // element is set as that insertion point before any command runs.
            vm.ActiveSceneInsertionPoint = vm.GetSceneElement(vm.Document.RootNode);
            return vm;
        }

        [Fact]
        public void BringForward_SwapsEachSelectedChildWithTheNextUnselectedOne_InOneUndoStep()
        {
            var vm = CreateScene();
            var c = vm.ActiveSceneInsertionPoint.Children.ToArray();
            var command = new BringForwardCommand(vm);
            // With nothing selected, the command reports that it cannot run.
            Assert.False(command.CanExecute(null));

            // Selecting c[1] and c[3], with c[3] as primary, makes c[1] swap with c[2] and c[3]
            // swap with c[4], giving the order 0,2,1,4,3.
            vm.ElementSelectionSet.SetSelection(new[] { c[1], c[3] }, c[3]);
            Assert.True(command.CanExecute(null));
            command.Execute(null);

            Assert.Equal(new[] { c[0], c[2], c[1], c[4], c[3] }, vm.ActiveSceneInsertionPoint.Children.ToArray());
            Assert.Same(c[3], vm.ElementSelectionSet.PrimarySelection);
            // A single Undo restores the original order, so both swaps have to be recorded as one
            // undo unit.
            vm.Document.Undo(null);
            Assert.Equal(c, vm.ActiveSceneInsertionPoint.Children.ToArray());
        }

        [Fact]
        public void BringToFrontAndSendToBack_KeepTheOrderOfTheSelectedChildren()
        {
            var vm = CreateScene();
            var c = vm.ActiveSceneInsertionPoint.Children.ToArray();
            vm.ElementSelectionSet.SetSelection(new[] { c[1], c[3] }, null);

            // With true, the selection moves to the end while keeping c[1] before c[3], giving
            // 0,2,4,1,3; with false, it then moves to the start, giving 1,3,0,2,4.
            new BringToFrontCommand(vm, true).Execute(null);
            Assert.Equal(new[] { c[0], c[2], c[4], c[1], c[3] }, vm.ActiveSceneInsertionPoint.Children.ToArray());

            new BringToFrontCommand(vm, false).Execute(null);
            Assert.Equal(new[] { c[1], c[3], c[0], c[2], c[4] }, vm.ActiveSceneInsertionPoint.Children.ToArray());
            // Each of the two executions adds exactly one entry to the undo stack.
            Assert.Equal(2, vm.Document.UndoService.UndoStack.Count);
        }

        [Fact]
        public void SelectNext_MovesToTheFollowingChildAndWrapsAround()
        {
            var vm = CreateScene();
            var c = vm.ActiveSceneInsertionPoint.Children.ToArray();
            var next = new SelectNextCommand(vm);
            // Starting from the last child, the next command wraps around to c[0] and then moves
            // on to c[1].
            vm.ElementSelectionSet.SetSelection(c[4]);
            next.Execute(null);
            Assert.Same(c[0], vm.ElementSelectionSet.PrimarySelection);
            next.Execute(null);
            Assert.Same(c[1], vm.ElementSelectionSet.PrimarySelection);
        }
    }
}
