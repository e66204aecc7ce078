using System;
using System.IO;
using Telranix.Core;
using Telranix.Core.Undo;
using Telranix.Documents;
using Telranix.Documents.Commands;
using Telranix.DesignSurface.Tools;

namespace Telranix.DesignSurface
{
    /// <summary>
    /// A document made of a tree of document nodes, edited through edit transactions that land on
    /// its undo service.
    /// </summary>
    public abstract class SceneDocument : IDocument
    {
        protected SceneDocument(DesignerContext designerContext)
        {
            this.DesignerContext = designerContext;
            this.UndoService = new UndoService();
        }

        protected SceneDocument(string path, bool isReadOnly, DesignerContext designerContext)
            : this(designerContext)
        {
            this.Path = path;
            this.IsReadOnly = isReadOnly;
        }

        public DesignerContext DesignerContext { get; private set; }

        public DocumentNode RootNode { get; protected set; }

        public UndoService UndoService { get; private set; }

        public string Path { get; set; }

        public bool IsReadOnly { get; private set; }

        public bool IsDirty { get; set; }

        /// <summary>
        /// Gets the file name of the document without its extension, empty before it is saved.
        /// </summary>
        public string Caption
        {
            get { return string.IsNullOrEmpty(this.Path) ? string.Empty : System.IO.Path.GetFileNameWithoutExtension(this.Path); }
        }

        public bool CanUndo
        {
            get { return this.UndoService.CanUndo; }
        }

        public bool CanRedo
        {
            get { return this.UndoService.CanRedo; }
        }

        public SceneEditTransaction CreateEditTransaction(string description)
        {
            return new SceneEditTransaction(this, description);
        }

        /// <summary>
        /// Undoes the units of a container, or the last undo step when it is null.
        /// </summary>
        public void Undo(IUndoUnitContainer unit)
        {
            if (unit == null)
            {
                this.UndoService.Undo();
                return;
            }
            for (int i = unit.UndoUnits.Count - 1; i >= 0; i--)
            {
                unit.UndoUnits[i].Undo();
            }
            this.IsDirty = true;
        }

        /// <summary>
        /// Redoes the units of a container, or the last undone step when it is null.
        /// </summary>
        public void Redo(IUndoUnitContainer unit)
        {
            if (unit == null)
            {
                this.UndoService.Redo();
                return;
            }
            foreach (IUndoUnit child in unit.UndoUnits)
            {
                child.Redo();
            }
            this.IsDirty = true;
        }

        public abstract IDocumentView CreateDefaultView();

        /// <summary>
        /// Saves the document to its path.
        /// </summary>
        public void Save()
        {
            using (FileStream stream = File.Create(this.Path))
            {
                this.SaveCore(stream);
            }
            this.IsDirty = false;
        }

        protected abstract void SaveCore(Stream stream);
    }

    /// <summary>
    /// The services a designer hands to its documents: the command service, the tool manager and
    /// any other service of the program's service provider.
    /// </summary>
    public class DesignerContext : IServiceProvider
    {
        private readonly IServiceProvider _services;

        public DesignerContext(IServiceProvider services, ToolManager toolManager)
        {
            _services = services;
            this.ToolManager = toolManager;
        }

        public ToolManager ToolManager { get; private set; }

        public ICommandService CommandService
        {
            get { return this.GetService(typeof(ICommandService)) as ICommandService; }
        }

        /// <summary>
        /// Gets a service, or null when the provider has none of that type.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return _services == null ? null : _services.GetService(serviceType);
        }
    }

    /// <summary>
    /// A style of calendar cells that each element gets its own copy of.
    /// </summary>
    public class CalendarCellStyle
    {
        public virtual CalendarCellStyle CloneStyle()
        {
            return (CalendarCellStyle)this.MemberwiseClone();
        }
    }
}
