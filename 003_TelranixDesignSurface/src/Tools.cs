using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telranix.DesignSurface.Tools
{
    public enum ToolCategory
    {
        Selection,
        Shape,
        Text,
        Drawing,
        View,
        Custom
    }

    /// <summary>
    /// A tool of the designer's tool box.
    /// </summary>
    public abstract class Tool
    {
        protected Tool(string caption, object icon, ToolCategory category)
        {
            this.Caption = caption;
            this.Icon = icon;
            this.Category = category;
        }

        public string Caption { get; private set; }

        /// <summary>
        /// Gets the icon: an image or the pack path of one.
        /// </summary>
        public object Icon { get; private set; }

        public ToolCategory Category { get; private set; }

        /// <summary>
        /// Makes the behavior a view pushes while this tool is active; null for a tool with none.
        /// </summary>
        public virtual ToolBehavior CreateToolBehavior(ToolBehaviorContext context)
        {
            return null;
        }
    }

    /// <summary>
    /// A tool that selects elements.
    /// </summary>
    public interface ISelectionTool
    {
    }

    /// <summary>
    /// A tool that only stands for a tool pane of the program (pictures, cliparts, texts).
    /// </summary>
    public class CustomTool : Tool
    {
        public CustomTool(string caption, object icon, ToolCategory category)
            : base(caption, icon, category)
        {
        }
    }

    public class ToolEventArgs : EventArgs
    {
        public ToolEventArgs(Tool tool)
        {
            this.Tool = tool;
        }

        public Tool Tool { get; private set; }
    }

    public delegate void ToolEventHandler(object sender, ToolEventArgs e);

    /// <summary>
    /// The tools of a designer and the active one; it remembers the last selection tool made active.
    /// </summary>
    public class ToolManager
    {
        private readonly ObservableCollection<Tool> _tools = new ObservableCollection<Tool>();
        private Tool _activeTool;

        public ObservableCollection<Tool> Tools
        {
            get { return _tools; }
        }

        public Tool LastSelectionTool { get; private set; }

        public event ToolEventHandler ActiveToolChanged;

        public Tool ActiveTool
        {
            get { return _activeTool; }
            set
            {
                if (_activeTool == value)
                {
                    return;
                }
                _activeTool = value;
                if (value is ISelectionTool)
                {
                    this.LastSelectionTool = value;
                }
                if (this.ActiveToolChanged != null)
                {
                    this.ActiveToolChanged(this, new ToolEventArgs(value));
                }
            }
        }

        public Tool FindTool(Type toolType)
        {
            return _tools.FirstOrDefault(t => toolType.IsInstanceOfType(t));
        }
    }
}
