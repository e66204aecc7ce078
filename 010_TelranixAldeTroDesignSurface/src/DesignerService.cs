using System;
using System.IO;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.Documents;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.AldeTro.DesignSurface.Tools;

namespace Telranix.AldeTro.DesignSurface
{
    /// <summary>
    /// The designer of the AldeTro module: its tools and the documents it makes, all sharing one
    /// designer context over the program's services.
    /// </summary>
    public class DesignerService
    {
        public DesignerService(IServiceProvider services)
        {
            ToolManager = new ToolManager();
            DesignerContext = new DesignerContext(services, ToolManager);
            ToolManager.Tools.Add(new SelectionTool());
            ToolManager.Tools.Add(new PanTool());
            ToolManager.Tools.Add(new CropTool());
            ToolManager.Tools.Add(new TextTool());
            ToolManager.Tools.Add(new ShapeTool(typeof(RectangleDocumentNode), StringTable.Tool_Rectangle));
            ToolManager.Tools.Add(new ShapeTool(typeof(EllipseDocumentNode), StringTable.Tool_Ellipse));
            ToolManager.Tools.Add(new ShapeTool(typeof(LineDocumentNode), StringTable.Tool_Line));
            ToolManager.Tools.Add(new ShapeTool(typeof(PolygonDocumentNode), StringTable.Tool_Polygon));
            ToolManager.Tools.Add(new PenTool());
            ToolManager.Tools.Add(new PencilTool());
            ToolManager.ActiveTool = ToolManager.Tools[0];
        }

        public ToolManager ToolManager { get; private set; }

        public DesignerContext DesignerContext { get; private set; }

        /// <summary>A blank document of a paper kind, its zones laid out.</summary>
        public PrintDocument CreateDocument(int paperKindId, bool landscape)
        {
            return new PrintDocument(DesignerContext, paperKindId, landscape);
        }

        /// <summary>A document read from a saved package.</summary>
        public PrintDocument LoadDocument(Stream stream)
        {
            return new PrintDocument(DesignerContext, stream);
        }

        /// <summary>A tool that only stands for a pane of the program, added to the tool box.</summary>
        public CustomTool CreateCustomTool(string caption, object icon, ToolCategory category)
        {
            CustomTool tool = new CustomTool(caption, icon, category);
            ToolManager.Tools.Add(tool);
            return tool;
        }
    }
}
