/*
 * Builds a small scene in memory and checks the design surface's editing model over it. A
 * BoxDocument holds a root node with BoxDocumentNode children, and a CountingViewModel maps those
 * nodes to scene elements. Edits are undo units added to an edit transaction: each unit changes
 * the document as soon as it is added. Commit turns all of a transaction's units into one undo
 * step, while disposing without Commit rolls them back. The view model's elements, selection set
 * and commands must follow the document through undo and redo, including undo issued from a view
 * model built later.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.Documents;
using Xunit;

namespace BRAVATRO.Tests.Part003Models
{
    /// <summary>
    /// A plain node with a Width that raises no change notification itself; BoxElement raises
    /// "Width" after each write.
    /// </summary>
    public class BoxDocumentNode : DocumentNode
    {
        public double Width { get; set; }
    }
}

namespace BRAVATRO.Tests.Part003ViewModels
{
    /// <summary>
    /// The last test expects GetSceneElement to return a BoxElement for a BoxDocumentNode. Width
    /// reads and writes the node the element wraps.
    /// </summary>
    public class BoxElement : SceneElement
    {
        public double Width
        {
            get { return ((Part003Models.BoxDocumentNode)DocumentNode).Width; }
            // The cast throws InvalidCastException if the element wraps a node of another type.
            set { ((Part003Models.BoxDocumentNode)DocumentNode).Width = value; OnPropertyChanged("Width"); }
        }
    }
}

namespace BRAVATRO.Tests
{
    using BRAVATRO.Tests.Part003Models;

    public class Part003DesignSurfaceTests
    {
        private class BoxDocument : SceneDocument
        {
            /// <summary>
            /// The designer context gets null for both arguments, and CreateDefaultView and
            /// SaveCore do nothing, so the tests need no window and no file.
            /// </summary>
            public BoxDocument() : base(new DesignerContext(null, null))
            {
                RootNode = new BoxDocumentNode();
            }

            public override IDocumentView CreateDefaultView() { return null; }

            protected override void SaveCore(Stream stream) { }
        }

        /// <summary>
        /// Counts RefreshSelection calls so the tests can see that undo and redo reach this view
        /// model: once per undo step, not once per unit.
        /// </summary>
        private class CountingViewModel : SceneViewModel
        {
            public int Refreshes;

            public CountingViewModel(SceneDocument document) : base(document, document.DesignerContext)
            {
                // The root's element is the insertion point, and every test uses it as the parent
                // of the boxes.
                ActiveSceneInsertionPoint = GetSceneElement(document.RootNode);
            }

            public override void RefreshSelection() { Refreshes++; }
        }

        /// <summary>
        /// Box widths grow by 10: CreateScene(3) gives widths 10, 20 and 30 in that order.
        /// </summary>
        private static CountingViewModel CreateScene(int boxes)
        {
            var document = new BoxDocument();
            for (int i = 0; i < boxes; i++)
            {
                document.RootNode.Children.Add(new BoxDocumentNode { Width = 10 * (i + 1) });
            }
            return new CountingViewModel(document);
        }

        [Fact]
        public void EditTransaction_CommitsOneUndoStep_UndoAndRedoGoThroughTheViewModel()
        {
            var vm = CreateScene(1);
            var root = vm.ActiveSceneInsertionPoint;
            var first = (Part003ViewModels.BoxElement)root.Children[0];
            var added = new BoxDocumentNode { Width = 5 };

            using (var transaction = vm.Document.CreateEditTransaction("edit"))
            {
                // Width goes from 10 to 99. Old and new values are both given, so undo can restore
                // 10 without reading the node.
                transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(vm, first.DocumentNode, "Width", first.Width, 99.0));
                // Index 0 with no old node and a new node is an insert at the front; 344 checks
                // that added becomes Children[0].
                transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(vm, root.DocumentNode, 0, null, added));
                transaction.Commit();
            }

            Assert.Equal(99.0, first.Width);
            Assert.Same(added, root.DocumentNode.Children[0]);
            // Two units make one undo step because they were added inside one transaction that was
            // committed.
            Assert.Equal(1, vm.Document.UndoService.UndoStack.Count);
            Assert.True(((BoxDocument)vm.Document).IsDirty);

            // Undo reverses both units: Width returns to 10, added leaves the list with its Parent
            // cleared, and the view model is refreshed once.
            vm.Document.Undo(null);
            Assert.Equal(10.0, first.Width);
            Assert.Equal(new[] { first.DocumentNode }, root.DocumentNode.Children.ToArray());
            Assert.Null(added.Parent);
            Assert.Equal(1, vm.Refreshes);
            Assert.True(vm.Document.CanRedo);

            vm.Document.Redo(null);
            Assert.Equal(99.0, first.Width);
            // After redo the root holds first and added again, so there are 2 children and a
            // second refresh.
            Assert.Equal(2, root.Children.Count);
            Assert.Equal(2, vm.Refreshes);
        }

        [Fact]
        public void EditTransaction_DisposedWithoutCommit_RollsBackInReverseOrder()
        {
            var vm = CreateScene(2);
            var root = vm.ActiveSceneInsertionPoint;
            var nodes = root.DocumentNode.Children.ToArray();

            using (var transaction = vm.Document.CreateEditTransaction("move"))
            {
                // Move the first box behind the second: remove, then insert at the end.
                transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(vm, root.DocumentNode, 0, nodes[0], null));
                // After the removal the list is [nodes[1]], so index 1 is the end of the list.
                transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(vm, root.DocumentNode, 1, null, nodes[0]));
                Assert.Equal(new[] { nodes[1], nodes[0] }, root.DocumentNode.Children.ToArray());
            }

            // Disposing without Commit undoes the units last first: the node leaves index 1, then
            // goes back to index 0. The original order returns and no undo step remains.
            Assert.Equal(nodes, root.DocumentNode.Children.ToArray());
            Assert.False(vm.Document.CanUndo);
        }

        [Fact]
        public void UndoServiceUnits_JoinTheOpenTransaction_OneStepOrNothing()
        {
            var vm = CreateScene(0);
            var root = vm.ActiveSceneInsertionPoint;
            // The design surface's scene tree follows the children through their change events.
            int changes = 0;
            ((System.Collections.Specialized.INotifyCollectionChanged)root.Children).CollectionChanged += (s, e) => changes++;

            // A two-item drop (MainPaneViewModel) inserts each node through the undo service.
            using (var transaction = vm.Document.CreateEditTransaction("drop"))
            {
                // InsertSceneNode records its change through the undo service, so both inserts
                // join the open transaction.
                vm.InsertSceneNode(root, new BoxDocumentNode());
                vm.InsertSceneNode(root, new BoxDocumentNode());
                transaction.Commit();
            }
            Assert.Equal(2, root.Children.Count);
            Assert.Equal(1, vm.Document.UndoService.UndoStack.Count);
            vm.Document.Undo(null);
            Assert.Equal(0, root.Children.Count);

            using (vm.Document.CreateEditTransaction("cancelled"))
            {
                vm.InsertSceneNode(root, new BoxDocumentNode());
            }
            // The uncommitted transaction removes its insert again and leaves nothing to undo.
            Assert.Equal(0, root.Children.Count);
            Assert.False(vm.Document.CanUndo);
            // Outside any transaction the insert becomes an undo step of its own.
            vm.InsertSceneNode(root, new BoxDocumentNode());
            Assert.Equal(1, vm.Document.UndoService.UndoStack.Count);
            // Seven change events: 2 inserts, 2 removals by undo, 1 insert and its rollback in the
            // cancelled transaction, and the last insert.
            Assert.Equal(7, changes);
        }

        [Fact]
        public void RemoveElement_GoesThroughTheUndoService()
        {
            var vm = CreateScene(2);
            var root = vm.ActiveSceneInsertionPoint;
            var second = root.Children[1];

            vm.RemoveElement(second);
            Assert.Equal(1, root.Children.Count);

            vm.Document.UndoService.Undo();
            // The same element object comes back at index 1, because the view model keeps one
            // element per node.
            Assert.Same(second, root.Children[1]);
        }

        [Fact]
        public void Undo_AfterTheViewIsRebuilt_ChangesTheElementsOfTheNewViewModel()
        {
            var vm = CreateScene(2);
            using (var transaction = vm.Document.CreateEditTransaction("remove"))
            {
                // The removal is recorded while vm is the view model in use.
                vm.RemoveElement(vm.ActiveSceneInsertionPoint.Children[1]);
                transaction.Commit();
            }

            // Visiting the print pane or another module closes the view; coming back builds a new
            // view model over the same document, whose elements the surface shows.
            var rebuilt = new CountingViewModel(vm.Document);
            var root = rebuilt.ActiveSceneInsertionPoint;
            int changes = 0;
            ((System.Collections.Specialized.INotifyCollectionChanged)root.Children).CollectionChanged += (s, e) => changes++;

            // The unit was recorded through vm, yet the test expects the undo to raise one change
            // on rebuilt's root children and to refresh rebuilt.
            new UndoCommand(rebuilt, false).Execute(null);
            Assert.Equal(2, root.Children.Count);
            Assert.Equal(1, changes);
            Assert.Equal(1, rebuilt.Refreshes);
            // Undo must not replace the element that rebuilt already handed out for the root.
            Assert.Same(root, rebuilt.GetSceneElement(vm.Document.RootNode));
        }

        [Fact]
        public void SelectionSet_KeepsDocumentOrderAndAPrimary_AndReportsOnlyRealChanges()
        {
            var vm = CreateScene(3);
            var children = vm.ActiveSceneInsertionPoint.Children.ToArray();
            int changed = 0;
            vm.SelectionChanged += (s, e) => changed++;

            // Selection is kept in document order, 0 then 2. With no primary passed, the first
            // element given, children[2], becomes primary.
            vm.ElementSelectionSet.SetSelection(new[] { children[2], children[0] }, null);
            Assert.Equal(new[] { children[0], children[2] }, vm.ElementSelectionSet.Selection.ToArray());
            Assert.Same(children[2], vm.ElementSelectionSet.PrimarySelection);
            Assert.Equal(1, changed);

            // The same members with the same primary is no change, so no event is raised.
            vm.ElementSelectionSet.SetSelection(new[] { children[0], children[2] }, children[2]);
            Assert.Equal(1, changed);

            // Removing the primary makes the remaining element, children[0], primary, and raises
            // the second event.
            vm.ElementSelectionSet.RemoveSelection(children[2]);
            Assert.Same(children[0], vm.ElementSelectionSet.PrimarySelection);
            Assert.Equal(2, changed);

            vm.ElementSelectionSet.Clear();
            Assert.True(vm.ElementSelectionSet.IsEmpty);
            Assert.Null(vm.ElementSelectionSet.PrimarySelection);
        }

        [Fact]
        public void DeleteCommand_RemovesTheSelectionInOneUndoStep()
        {
            var vm = CreateScene(3);
            var children = vm.ActiveSceneInsertionPoint.Children.ToArray();
            var delete = new DeleteCommand(vm, "delete");
            // Nothing is selected, so Delete cannot run.
            Assert.False(delete.CanExecute(null));

            vm.ElementSelectionSet.SetSelection(new[] { children[0], children[2] }, null);
            // Both selected boxes go and the selection is cleared; 488 shows one undo restores
            // both in their old places.
            delete.Execute(null);
            Assert.Equal(new[] { children[1] }, vm.ActiveSceneInsertionPoint.Children.ToArray());
            Assert.True(vm.ElementSelectionSet.IsEmpty);

            new UndoCommand(vm, false).Execute(null);
            Assert.Equal(children, vm.ActiveSceneInsertionPoint.Children.ToArray());
        }

        [Fact]
        public void GetSceneElement_MapsTheNodeTypeAndKeepsOneElementPerViewModel()
        {
            var vm = CreateScene(1);
            var node = vm.Document.RootNode.Children[0];
            var element = vm.GetSceneElement(node);
            Assert.IsType<Part003ViewModels.BoxElement>(element);
            Assert.Same(element, vm.GetSceneElement(node));
            // A child's element has the root's element as its ParentNode.
            Assert.Same(vm.ActiveSceneInsertionPoint, element.ParentNode);

            // Property paths through a child are read and written on the parent's element.
            var root = vm.ActiveSceneInsertionPoint;
            // A path through a child is resolved from the root's element; the first box has width
            // 10.
            Assert.Equal(10.0, root.GetPropertyValue("Children[0].Width"));
            // Redo writes the new value, 25, through the same path onto the child node.
            new PropertyDictionaryChangeUndoUnit(vm, root.DocumentNode, "Children[0].Width", 10.0, 25.0).Redo();
            Assert.Equal(25.0, ((BoxDocumentNode)node).Width);

            var other = new CountingViewModel(vm.Document);
            // Another view model over the same document makes its own element for the node.
            Assert.NotSame(element, other.GetSceneElement(node));
        }
    }
}
