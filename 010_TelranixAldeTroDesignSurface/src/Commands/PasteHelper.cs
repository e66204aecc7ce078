/*
 * Moves document nodes through the system clipboard. SetNodes stores them as XAML under the
 * AldeTroNodes format. GetNodes reads either that format or cfXaml data, preferring cfXaml, and
 * turns the path shapes in cfXaml into path document nodes. HasNodes reports whether either format
 * is present.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class PasteHelper
    {
        private const string AldeTroNodes = "AldeTroNodes";
        private const string cfXaml = "cfXaml";

        public static void SetNodes(List<DocumentNode> nodes)
        {
            // The whole list is saved as one ArrayList, so it becomes a single XAML string that
            // GetNodes parses back into a list.
            ArrayList array = new ArrayList(nodes);
            string xaml = XamlWriter.Save(array);
            System.Windows.Clipboard.SetData(AldeTroNodes, xaml);
        }

        public static bool HasNodes
        {
            get { return System.Windows.Clipboard.ContainsData(AldeTroNodes) || System.Windows.Clipboard.ContainsData(cfXaml); }
        }

        public static List<DocumentNode> GetNodes()
        {
            List<DocumentNode> result = new List<DocumentNode>();
            // When both formats are present, cfXaml wins and the AldeTroNodes data is ignored.
            if (System.Windows.Clipboard.ContainsData(cfXaml))
            {
                using (Stream cfxamlStream = System.Windows.Clipboard.GetData(cfXaml) as Stream)
                {
                    Canvas cfXamlCanvas = CfXamlHelper.Load(cfxamlStream, true);

                    foreach (object element in cfXamlCanvas.Children)
                    {
                        // Only Path shapes with geometry become nodes; other shapes and non-shape
                        // children are skipped. Width, height, brushes and stroke thickness are
                        // copied, and Data is wrapped in a new PathGeometry.
                        Shape shape = element as Shape;
                        if (shape != null)
                        {
                            System.Windows.Shapes.Path path = element as System.Windows.Shapes.Path;
                            if (path != null && path.Data != null)
                            {
                                Models.PathDocumentNode pathNode = DocumentNodeFactory.CreateInstance(typeof(Models.PathDocumentNode)) as Models.PathDocumentNode;
                                pathNode.Width = shape.Width;
                                pathNode.Height = shape.Height;
                                pathNode.Fill = shape.Fill;
                                pathNode.Stroke = shape.Stroke;
                                pathNode.StrokeThickness = shape.StrokeThickness;
                                PathGeometry geometry = new PathGeometry();
                                geometry.AddGeometry(path.Data);
                                pathNode.PathGeometry = geometry;

                                result.Add(pathNode);
                            }
                        }
                    }
                }
            }
            else if (System.Windows.Clipboard.ContainsData(AldeTroNodes))
            {
                string xaml = System.Windows.Clipboard.GetData(AldeTroNodes) as string;
                // If the parsed object is not an ArrayList, the cast gives null and nothing is
                // added.
                ArrayList array = XamlReader.Parse(xaml) as ArrayList;
                if (array != null)
                {
                    foreach (DocumentNode node in array)
                    {
                        result.Add(node);
                    }
                }
            }
            // With neither format present the list comes back empty, never null.
            return result;
        }
    }
}
