/*
 * Keeps the lists of open documents and views, tracks the active view and raises events around its
 * change, runs named commands, and groups undo units into one step. Closing flows downward:
 * CloseDocument closes each of the document's views without asking them to close the document
 * again, and CloseView clears the active view before removing and disposing the view. The command
 * service maps names to ICommand objects and always calls them with a null parameter.
 * UndoUnitContainer undoes its units last to first and redoes them first to last.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Telranix.Documents.Commands;

namespace Telranix.Documents
{
    /// <summary>
    /// A document the program opens, edits, undoes and saves.
    /// </summary>
    public interface IDocument
    {
        string Caption { get; }

        string Path { get; set; }

        bool IsDirty { get; }

        bool CanUndo { get; }

        bool CanRedo { get; }

        IDocumentView CreateDefaultView();
    }

    /// <summary>
    /// A view that shows a document.
    /// </summary>
    public interface IDocumentView : IDisposable
    {
        IDocument Document { get; }
    }

    /// <summary>
    /// The open documents and the active one.
    /// </summary>
    public interface IDocumentService
    {
        IDocument ActiveDocument { get; set; }

        IEnumerable<IDocument> Documents { get; }

        void OpenDocument(IDocument document);

        void CloseDocument(IDocument document);
    }

    /// <summary>
    /// The open views and the active one.
    /// </summary>
    public interface IViewService
    {
        IDocumentView ActiveView { get; set; }

        event ViewChangedEventHandler ActiveViewChanging;

        event ViewChangedEventHandler ActiveViewChanged;

        void OpenView(IDocumentView view);

        void CloseView(IDocumentView view, bool closeDocument);
    }

    public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

    /// <summary>
    /// Carries both the old and new active view; the same instance is passed to the Changing and
    /// the Changed handlers.
    /// </summary>
    public class ViewChangedEventArgs : EventArgs
    {
        public ViewChangedEventArgs(IDocumentView oldView, IDocumentView newView)
        {
            this.OldView = oldView;
            this.NewView = newView;
        }

        public IDocumentView OldView { get; private set; }

        public IDocumentView NewView { get; private set; }
    }

    /// <summary>
    /// Keeps the open documents and views. Closing a view disposes it.
    /// </summary>
    public class DocumentService : IDocumentService, IViewService
    {
        /// <summary>
        /// Both lists keep insertion order, and OpenDocument and OpenView add an item only if it is
        /// not already there, so each document or view appears at most once.
        /// </summary>
        private readonly List<IDocument> _documents = new List<IDocument>();
        private readonly List<IDocumentView> _views = new List<IDocumentView>();
        private IDocumentView _activeView;

        public DocumentService(ICommandService commandService)
        {
            this.CommandService = commandService;
        }

        public ICommandService CommandService { get; private set; }

        public IDocument ActiveDocument { get; set; }

        public IEnumerable<IDocument> Documents
        {
            get { return _documents; }
        }

        public void OpenDocument(IDocument document)
        {
            if (!_documents.Contains(document))
            {
                _documents.Add(document);
            }
        }

        public void CloseDocument(IDocument document)
        {
            // FindAll returns a separate list, so CloseView can remove from _views while this loop
            // runs; passing false keeps CloseView from calling CloseDocument back for the same
            // document.
            foreach (IDocumentView view in _views.FindAll(v => v.Document == document))
            {
                this.CloseView(view, false);
            }
            _documents.Remove(document);
            // Clears ActiveDocument only if it was the closed document; ActiveDocument is
            // otherwise a plain property with no checks or events.
            if (this.ActiveDocument == document)
            {
                this.ActiveDocument = null;
            }
        }

        public IDocumentView ActiveView
        {
            get { return _activeView; }
            set
            {
                // Assigning the current view again returns here, so no events are raised for a
                // non-change.
                if (_activeView == value)
                {
                    return;
                }
                ViewChangedEventArgs args = new ViewChangedEventArgs(_activeView, value);
                if (this.ActiveViewChanging != null)
                {
                    // Handlers of ActiveViewChanging still read the old view from ActiveView; only
                    // Changed handlers see the new one.
                    this.ActiveViewChanging(this, args);
                }
                _activeView = value;
                if (this.ActiveViewChanged != null)
                {
                    this.ActiveViewChanged(this, args);
                }
            }
        }

        public event ViewChangedEventHandler ActiveViewChanging;

        public event ViewChangedEventHandler ActiveViewChanged;

        public void OpenView(IDocumentView view)
        {
            if (!_views.Contains(view))
            {
                _views.Add(view);
            }
        }

        public void CloseView(IDocumentView view, bool closeDocument)
        {
            // Clearing the active view first raises both change events with NewView null while the
            // view is still undisposed.
            if (this.ActiveView == view)
            {
                this.ActiveView = null;
            }
            _views.Remove(view);
            view.Dispose();
            // With true, the document is closed as well, which then closes any other views of that
            // document.
            if (closeDocument)
            {
                this.CloseDocument(view.Document);
            }
        }
    }
}

namespace Telranix.Documents.Commands
{
    /// <summary>
    /// Runs commands by name.
    /// </summary>
    public interface ICommandTarget
    {
        bool CanExecute(string commandName);

        void Execute(string commandName);
    }

    /// <summary>
    /// The named commands of the open views.
    /// </summary>
    public interface ICommandService : ICommandTarget
    {
        void AddCommand(string commandName, ICommand command);

        void RemoveCommand(string commandName);

        ICommand GetCommand(string commandName);
    }

    /// <summary>
    /// Named commands; a name runs the command last added under it.
    /// </summary>
    public class CommandService : ICommandService
    {
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        public void AddCommand(string commandName, ICommand command)
        {
            // Assigning through the indexer replaces a command already stored under this name
            // instead of throwing, so the last command added wins.
            _commands[commandName] = command;
        }

        public void RemoveCommand(string commandName)
        {
            // Removing a name that is not stored does nothing.
            _commands.Remove(commandName);
        }

        public ICommand GetCommand(string commandName)
        {
            ICommand command;
            // TryGetValue leaves command null for an unknown name, so GetCommand returns null
            // instead of throwing.
            _commands.TryGetValue(commandName, out command);
            return command;
        }

        public bool CanExecute(string commandName)
        {
            ICommand command = this.GetCommand(commandName);
            // An unknown name yields false; commands are always asked with a null parameter.
            return command != null && command.CanExecute(null);
        }

        public void Execute(string commandName)
        {
            ICommand command = this.GetCommand(commandName);
            // Execute checks CanExecute again, so an unknown or disabled command is skipped
            // without an error.
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}

namespace Telranix.Documents.Undo
{
    using Telranix.Core.Undo;

    /// <summary>
    /// Several undo units undone (in reverse order) and redone as one step.
    /// </summary>
    public class UndoUnitContainer : IUndoUnitContainer
    {
        private readonly List<IUndoUnit> _units = new List<IUndoUnit>();

        public UndoUnitContainer(string description)
        {
            this.Description = description;
        }

        public string Description { get; private set; }

        public IList<IUndoUnit> UndoUnits
        {
            get { return _units; }
        }

        public virtual void Undo()
        {
            // Runs last to first so each unit is undone against the state it produced: units A, B,
            // C are undone as C, B, A, while Redo replays A, B, C.
            for (int i = _units.Count - 1; i >= 0; i--)
            {
                _units[i].Undo();
            }
        }

        public virtual void Redo()
        {
            foreach (IUndoUnit unit in _units)
            {
                unit.Redo();
            }
        }
    }
}
