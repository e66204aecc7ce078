/*
 * Converts saved design templates, each a zip whose first entry holds document XAML, into packages
 * holding a content.xml document tree and, optionally, one JPEG thumbnail per zone. A template
 * arrives either as a file stream or as a database template id. Its XAML is parsed into a
 * RootDocumentNode with one page and one zone per zone of the chosen paper kind, and its shapes,
 * images, text and effects are rebuilt as design-surface nodes. Old image, clipart, text and
 * paper-kind ids are rewritten through lookup maps read from semicolon-separated files. The batch
 * entry points queue every input in static lists, and each conversion's callback writes its result
 * and starts the next one, so conversions run one after another. When ids are converted, the ids
 * each template used are collected and written to a CSV after the last template.
 */
namespace BRAVATRO.Shell.AldeTro.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Imaging;
    using System.Xml.Linq;
    using Telranix.Core;
    using Telranix.DesignSurface;
    using Telranix.AldeTro.Data;
    using Telranix.AldeTro.Data.Papers;
    using Telranix.AldeTro.DesignSurface;
    using Telranix.AldeTro.DesignSurface.Models;
    using Telranix.AldeTro.DesignSurface.ViewModels;
    using ICSharpCode.SharpZipLib.Zip;

    /// <summary>
    /// Batch state lives in static fields that every instance and callback shares, so only one
    /// batch can run at a time.
    /// </summary>
    public class TemplateConverter
    {
        /// <summary>
        /// Keyed by template id. Holds the new image, clipart, text and paper-kind ids each
        /// converted template refers to. It is filled only when a conversion is given a template
        /// id.
        /// </summary>
        public static Dictionary<int, TemplateLinks> TemplateLinkDict = new Dictionary<int, TemplateLinks>();

        /// <summary>
        /// Queue of source file paths for ConvertAll. Index 0 is always the file being converted,
        /// and OnModeleConverted relies on this to name its output before it removes the entry.
        /// </summary>
        private static List<string> TemplatesToConvert = new List<string>();

        /// <summary>
        /// Queue of template ids for ConvertAll2. Index 0 is the template being converted, in the
        /// same way as the file queue.
        /// </summary>
        private static List<int> TemplatesToConvertIds = new List<int>();

        /// <summary>
        /// Output folder that the completion callbacks write into. Each batch entry point sets it
        /// before the first conversion starts.
        /// </summary>
        private static string _destFolder;

        /// <summary>
        /// Loads the four id maps when the type is first used. If a map file is missing or
        /// malformed, the exception surfaces as a type initialization failure.
        /// </summary>
        static TemplateConverter()
        {
            // Map files are found relative to the entry assembly's folder, not the current
            // directory.
            string location = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            ImageMap = ReadMap(Path.Combine(location, @"AldeTro\Data\ImageMap.csv"));
            ClipartMap = ReadMap(Path.Combine(location, @"AldeTro\Data\ClipartMap.csv"));
            TextMap = ReadMap(Path.Combine(location, @"AldeTro\Data\TextMap.csv"));
            PaperKindMap = ReadMap(Path.Combine(location, @"AldeTro\Data\PaperKindMap.csv"));
        }

        /// <summary>
        /// Shared by all conversions. Each ConvertAsync overload overwrites it, and the callbacks
        /// reuse it to start the next conversion.
        /// </summary>
        public static FileManager FileManager { get; set; }

        /// <summary>
        /// Converts every file directly inside sourceFolder. Only the first conversion is started
        /// here; OnModeleConverted chains the rest. The files are not filtered, so a file that is
        /// not a zip with a readable first entry throws during its conversion.
        /// </summary>
        public static void ConvertAll(FileManager fm, string sourceFolder, string destFolder = null)
        {
            FileManager = fm;
            _destFolder = destFolder;

            // The folder is created only for the default "converted" subfolder. A destFolder that
            // is passed in must already exist.
            if (_destFolder == null)
            {
                _destFolder = Path.Combine(sourceFolder, "converted");
                if (!Directory.Exists(_destFolder))
                {
                    Directory.CreateDirectory(_destFolder);
                }
            }
            
            // GetFiles is not recursive. The "converted" subfolder itself is not listed as a file,
            // so its outputs are not picked up again in this run.
            var files = Directory.GetFiles(sourceFolder);

            foreach (var f in files)
            {
                TemplatesToConvert.Add(f);
            }
            
            // With an empty folder nothing is started and no callback fires.
            if (TemplatesToConvert.Count > 0)
            {
                var converter = new TemplateConverter();
                // The stream overload reads the zip entry synchronously before it does anything
                // asynchronous, so closing this stream when ConvertAsync returns does not cut off
                // the read.
                using (var inputStream = new FileStream(TemplatesToConvert[0], FileMode.Open, FileAccess.Read))
                {
                    converter.ConvertAsync(fm, inputStream, true, OnModeleConverted);
                }
            }
        }

        /// <summary>
        /// Completion callback for file conversions. Writes the result under the name of the queue
        /// head, removes the head, then starts the next file with the same callback, so the queue
        /// drains one file per call.
        /// </summary>
        private static void OnModeleConverted(byte[] data)
        {
            var name = Path.GetFileName(TemplatesToConvert[0]);

            // The full source file name is kept and ".zip" is appended, so "card.tpl" becomes
            // "card.tpl.zip".
            var outputFile = Path.Combine(_destFolder, name + ".zip");

            // A failed conversion still leaves a file behind: "error_" plus the name, holding four
            // zero bytes, so every input has a matching output.
            if (data == null)
            {
                outputFile = Path.Combine(_destFolder, "error_" + name + ".zip");
                File.WriteAllBytes(outputFile, new byte[4]);

                // The head must be removed before the next conversion starts, because the callback
                // always reads index 0 for the name.
                TemplatesToConvert.RemoveAt(0);
                if (TemplatesToConvert.Count > 0)
                {
                    var converter = new TemplateConverter();
                    using (var inputStream = new FileStream(TemplatesToConvert[0], FileMode.Open, FileAccess.Read))
                    {
                        converter.ConvertAsync(FileManager, inputStream, true, OnModeleConverted);
                    }
                }
            }
            else
            {
                // On success the package bytes are written as they are, and the same
                // remove-then-continue sequence follows.
                File.WriteAllBytes(outputFile, data);

                TemplatesToConvert.RemoveAt(0);
                if (TemplatesToConvert.Count > 0)
                {
                    var converter = new TemplateConverter();
                    using (var inputStream = new FileStream(TemplatesToConvert[0], FileMode.Open, FileAccess.Read))
                    {
                        converter.ConvertAsync(FileManager, inputStream, true, OnModeleConverted);
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback for database conversions. It works like OnModeleConverted but names
        /// outputs by template id and, after the last successful template, writes the collected
        /// links to template_links.csv.
        /// </summary>
        private static void OnModeleConvertedId(byte[] data)
        {
            var templateId = TemplatesToConvertIds[0];
            // The name is the id in text form, so template 57 produces "57.zip" or "error_57.zip".
            var name = Path.GetFileName(TemplatesToConvertIds[0].ToString());

            var outputFile = Path.Combine(_destFolder, name + ".zip");

            if (data == null)
            {
                // A failed template's links are dropped so that the CSV lists only templates that
                // produced a package.
                TemplateLinkDict.Remove(templateId);
                outputFile = Path.Combine(_destFolder, "error_" + name + ".zip");
                File.WriteAllBytes(outputFile, new byte[4]);

                TemplatesToConvertIds.RemoveAt(0);
                if (TemplatesToConvertIds.Count > 0)
                {
                    var converter = new TemplateConverter();
                    converter.ConvertAsync(FileManager, TemplatesToConvertIds[0], OnModeleConvertedId);
                }
            }
            else
            {

                File.WriteAllBytes(outputFile, data);

                TemplatesToConvertIds.RemoveAt(0);
                if (TemplatesToConvertIds.Count > 0)
                {
                    var converter = new TemplateConverter();
                    converter.ConvertAsync(FileManager, TemplatesToConvertIds[0], OnModeleConvertedId);
                }
                else
                {
                    // Only reached when the last queued template succeeded. Every entry remaining
                    // in TemplateLinkDict becomes one CSV line.
                    var sb = new StringBuilder();
                    foreach(var kv in TemplateLinkDict)
                    {
                        var imageIds = new StringBuilder();
                        var clipartIds = new StringBuilder();
                        var textIds = new StringBuilder();
                        var paperKindIds = new StringBuilder();

                        // Each id list is joined with commas. The length check keeps a comma off
                        // the front of the first id, and an empty list gives an empty field.
                        foreach (var e in kv.Value.ImageIds)
                        {
                            if (imageIds.Length > 0)
                            {
                                imageIds.Append(",");
                            }
                            imageIds.Append(e.ToString());
                        }

                        foreach (var e in kv.Value.ClipartIds)
                        {
                            if (clipartIds.Length > 0)
                            {
                                clipartIds.Append(",");
                            }
                            clipartIds.Append(e.ToString());
                        }

                        foreach (var e in kv.Value.TextIds)
                        {
                            if (textIds.Length > 0)
                            {
                                textIds.Append(",");
                            }
                            textIds.Append(e.ToString());
                        }

                        foreach (var e in kv.Value.PaperKindIds)
                        {
                            if (paperKindIds.Length > 0)
                            {
                                paperKindIds.Append(",");
                            }
                            paperKindIds.Append(e.ToString());
                        }

                        // Fields are id;images;cliparts;texts;paperkinds. For example, key 5 with
                        // images 10 and 11, no cliparts, text 3 and paper kind 2 gives
                        // "5;10,11;;3;2".
                        sb.AppendLine(string.Format("{0};{1};{2};{3};{4}", kv.Key, imageIds.ToString(), clipartIds.ToString(), textIds.ToString(), paperKindIds.ToString()));
                    }
                    // The file is overwritten on each run and written only once, after the queue
                    // has emptied.
                    File.WriteAllText(Path.Combine(_destFolder, "template_links.csv"), sb.ToString());
                }

                
            }
        }

        /// <summary>
        /// Old-to-new id maps. The converter looks keys up with the indexer, so an old id missing
        /// from a map throws KeyNotFoundException and aborts that conversion.
        /// </summary>
        public static Dictionary<int, int> ImageMap { get; set; }
        public static Dictionary<int, int> ClipartMap { get; set; }
        public static Dictionary<int, int> TextMap { get; set; }
        public static Dictionary<int, int> PaperKindMap { get; set; }

        /// <summary>
        /// Parses lines of the form "old;new" into a dictionary, so the line "12;345" maps 12 to
        /// 345. Text after a second semicolon is ignored.
        /// </summary>
        private static Dictionary<int, int> ReadMap(string path)
        {
            Dictionary<int, int> map = new Dictionary<int, int>();
            var separators = new[] { ';' };

            foreach (var l in File.ReadAllLines(path))
            {
                var sp = l.Split(separators);
                // A blank or non-numeric line throws FormatException, and a repeated old id throws
                // from Dictionary.Add. Either one fails the whole load.
                map.Add(int.Parse(sp[0]), int.Parse(sp[1]));
            }

            return map;
        }
        /// <summary>
        /// Converts every template in the database by id, writing one package per template to
        /// destFolder. That folder is not created here, so it must exist.
        /// </summary>
        public static void ConvertAll2(FileManager fm, string destFolder)
        {
            FileManager = fm;

            _destFolder = destFolder;

            string appFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            // Only the ids are read, and the context is disposed before conversion starts; each
            // template's data is fetched later through the FileManager.
            using (var dataContext = new DataEntities())
            {
                foreach(var template in dataContext.Templates)
                {
                    TemplatesToConvertIds.Add(template.Id);
                }
            }



            // Reloads the maps from the application folder itself. This replaces the maps that the
            // static constructor read from the AldeTro\Data subfolder.
            ImageMap = ReadMap(Path.Combine(appFolder, @"ImageMap.csv"));
            ClipartMap = ReadMap(Path.Combine(appFolder, @"ClipartMap.csv"));
            TextMap = ReadMap(Path.Combine(appFolder, @"TextMap.csv"));
            PaperKindMap = ReadMap(Path.Combine(appFolder, @"PaperKindMap.csv"));

            var converter = new TemplateConverter();

            // Only the first id is started here; OnModeleConvertedId chains the rest.
            if (TemplatesToConvertIds.Count > 0)
            {
                converter.ConvertAsync(fm, TemplatesToConvertIds[0], OnModeleConvertedId);
            }
        }
        /// <summary>
        /// Fetches the template with the given id, reads its stored bytes and converts them with
        /// previews. Any failure along the way reports null to the callback.
        /// </summary>
        public void ConvertAsync(FileManager fileManager, int templateId, Action<byte[]> callback)
        {
            FileManager = fileManager;

            fileManager.GetFileAsync<FSTemplate>("database://templates/" + templateId, (r) =>
            {
                if (!r.HasError)
                {
                    var template = r.Result;
                    // A second asynchronous step: the template record and its data bytes are
                    // loaded separately.
                    template.GetDataAsync(data =>
                    {
                        if (data.Error == null)
                        {
                            using (var input = new MemoryStream(data.Result))
                            {
                                // Passing templateId is what makes the stream overload record the
                                // ids this template uses in TemplateLinkDict. The stream holds its
                                // data in memory, so disposing it here only matters after the
                                // synchronous zip read has finished.
                                ConvertAsync(FileManager, input, true, callback, templateId);
                            }
                        }
                        else
                        {
                            // Failing to load the data reports null just as failing to find the
                            // template does, so the batch moves on to the next id either way.
                            callback(null);
                        }

                    });

                }
                else
                {
                    callback(null);
                }
            });



        }

        /// <summary>
        /// Rebuilds a document tree from one zipped template and reports the packaged bytes, or
        /// null, through the callback. Null comes only from a missing paper kind or a serialization
        /// failure; other bad input throws. With previews the callback runs from the loader's
        /// completion, otherwise it runs before this method returns.
        /// </summary>
        public void ConvertAsync(FileManager fm, Stream input, bool generatePreviews, Action<byte[]> callback, int? templateId = null)
        {
            FileManager = fm;

            string xaml = null;
            // Only the first zip entry is read; any further entries are ignored. The buffer is
            // sized from the entry's declared size.
            var zip = new ZipInputStream(input);
            ZipEntry entry = zip.GetNextEntry();
            byte[] data = new byte[entry.Size];
            zip.Read(data, (int)entry.Offset, (int)entry.Size);
            zip.Close();

            // The entry bytes are decoded as UTF-8 XAML text.
            xaml = Encoding.UTF8.GetString(data, 0, data.Length);
            RootDocumentNode RootNode = null;
            DbPaperKind paperKind = null;

            PaperOrientation orientation = PaperOrientation.Portrait;

            // Removes the old designer namespace prefix and both namespace declarations. Element
            // names then parse as plain local names, which is why XAML fragments later have the
            // WPF namespace added back before XamlReader parses them.
            xaml = xaml.Replace("SLMicroApp_Designer_Documents:", "")
                    .Replace("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" ", "")
                    .Replace("xmlns:SLMicroApp_Designer_Documents=\"clr-namespace:SLMicroApp.Designer.Documents;assembly=SLMicroApp.Designer\"", "");



            // The single root element carries the page-level attributes. Its first child element
            // is the document whose children are the zones.
            var rootElement = XDocument.Parse(xaml).Elements().First();

            RootNode = DocumentNodeFactory.CreateInstance(typeof(RootDocumentNode)) as RootDocumentNode;

            TemplateLinks templateLinks = null;

            // Links are tracked only for id-based conversions. An existing entry for the same id
            // is reused rather than replaced.
            if (templateId.HasValue && !TemplateLinkDict.TryGetValue(templateId.Value, out templateLinks))
            {
                templateLinks = new TemplateLinks();
                TemplateLinkDict.Add(templateId.Value, templateLinks);
            }

            // Each root attribute is handled by its local name. When both Orientation and
            // IsLandscape are present, the one that appears later decides the orientation.
            foreach (var a in rootElement.Attributes())
            {
                if (a.Name.LocalName == "Version")
                {
                    RootNode.Version = Version.Parse(a.Value);
                }
                else if (a.Name.LocalName == "PaperKindId")
                {
                    RootNode.PaperKindId = PaperKindMap[int.Parse(a.Value)];
                    var r = FileManager.GetFile<FSPaperKind>("database://paperkinds/" + RootNode.PaperKindId);
                    if (!r.HasError)
                    {
                        paperKind = r.Result.PaperKind;
                    }
                }
                else if (a.Name.LocalName == "Orientation")
                {
                    // Any Orientation value other than exactly "Landscape" means portrait.
                    RootNode.IsLandscape = a.Value == "Landscape";
                    orientation = RootNode.IsLandscape ? PaperOrientation.Landscape : PaperOrientation.Portrait;
                }
                else if (a.Name.LocalName == "IsLandscape")
                {
                    RootNode.IsLandscape = bool.Parse(a.Value);
                    orientation = RootNode.IsLandscape ? PaperOrientation.Landscape : PaperOrientation.Portrait;
                }
            }

            // Without a loadable paper kind there are no zones to build, so the conversion fails.
            // This also happens when no PaperKindId attribute is present.
            if (paperKind == null)
            {
                callback(null);
                return;
            }

            // The recorded id is the loaded paper kind's own Id.
            if (templateLinks != null)
            {
                templateLinks.PaperKindIds.Add(paperKind.Id);
            }

            // Exactly one page is created. Later code reaches it as RootNode.Children[0].
            var pageFixDoc = DocumentNodeFactory.CreateInstance(typeof(PageDocumentNode)) as PageDocumentNode;
            RootNode.Children.Add(pageFixDoc);

            {
                // One zone node is built for each paper zone in the chosen orientation, in the
                // order GetZones returns them. Source zones are later matched to these by
                // position.
                foreach (var zone in paperKind.GetZones(orientation, false))
                {
                    var zoneDoc = DocumentNodeFactory.CreateInstance(typeof(ZoneDocumentNode)) as ZoneDocumentNode;
                    pageFixDoc.Children.Add(zoneDoc);

                    zoneDoc.Width = zone.Size.Width;
                    zoneDoc.Height = zone.Size.Height;

                    // The page takes each zone's size as the loop runs, so the last zone's size is
                    // the one that remains.
                    pageFixDoc.Width = zoneDoc.Width;
                    pageFixDoc.Height = zoneDoc.Height;

                    zoneDoc.BleedArea = zone.Bleed;
                    zoneDoc.SafeArea = zone.SafeArea;
                    zoneDoc.IsBackSide = zone.Side == PaperSide.Back;

                    // Fold positions become snap lines. Each value is cast to double before it is
                    // added.
                    foreach (var h in zone.HorizontalFolds)
                    {
                        var hf = (double)h;
                        zoneDoc.HorizontalSnapLines.Add(hf);
                    }
                    foreach (var v in zone.VerticalFolds)
                    {
                        var vf = (double)v;
                        zoneDoc.VerticalSnapLines.Add(vf);
                    }

                    //CropMask
                    zoneDoc.CropMask = zone.CropMask;
                    zoneDoc.BleedAreaMask = zone.BleedMask;
                    zoneDoc.SafeAreaMask = zone.SafeAreaMask;
                }



            }



            // Only the first child element of the root is read as the document, and each of its
            // children is one zone.
            var documentElement = rootElement.Elements().First();
            {
                int i = 0;
                // i pairs the n-th source zone with the n-th zone node built above. A template
                // with more zones than its paper kind throws when that index is used.
                foreach (var z in documentElement.Elements())
                {

                    foreach (var a in rootElement.Attributes())
                    {
                        if (a.Name.LocalName == "IsEnabled")
                        {
                            ((ZoneDocumentNode)RootNode.Children[0].Children[i]).IsEnabled = bool.Parse(a.Value);
                        }
                    }

                    foreach (var e in z.Elements())
                    {
                        // Child elements named "ZoneDocumentNode.*" are property elements of the
                        // zone, not content, and are skipped.
                        if (!e.Name.LocalName.StartsWith("ZoneDocumentNode."))
                        {
                            var isHeart = false;
                            var isLine = false;
                            // The element name is resolved by reflection to a node type of the
                            // same name in the models assembly. Names with no matching type give
                            // null, and those elements are skipped silently.
                            var type = Type.GetType("Telranix.AldeTro.DesignSurface.Models." + e.Name.LocalName + ", Telranix.AldeTro.DesignSurface");
                            // Heart and line shapes have no node type of their own. They become
                            // path nodes, and their geometry is filled in after the attributes are
                            // read.
                            if (e.Name.LocalName == "HeartDocumentNode")
                            {
                                type = Type.GetType("Telranix.AldeTro.DesignSurface.Models.PathDocumentNode, Telranix.AldeTro.DesignSurface");
                                isHeart = true;
                            }
                            if (e.Name.LocalName == "LineDocumentNode")
                            {
                                type = Type.GetType("Telranix.AldeTro.DesignSurface.Models.PathDocumentNode, Telranix.AldeTro.DesignSurface");
                                isLine = true;
                            }

                            if (type != null)
                            {
                                // The node is added to its zone before any property is set, so
                                // properties are assigned to a node that is already in the tree.
                                var graph = Activator.CreateInstance(type) as Base2DDocumentNode;
                                RootNode.Children[0].Children[i].Children.Add(graph);

                                // Property elements such as "X.RenderTransform" or "X.Fill" are
                                // matched by the suffix of their name, so the owner prefix does
                                // not matter.
                                foreach (var d in e.Elements())
                                {

                                    if (d.Name.LocalName.EndsWith(".RenderTransform"))
                                    {
                                        foreach (var a in d.Elements().First().Attributes())
                                        {
                                            // Every attribute of the transform element is copied
                                            // onto the node's existing transform as an
                                            // invariant-culture double. A non-numeric attribute
                                            // throws FormatException.
                                            graph.RenderTransform.SetPropertyValue(a.Name.LocalName, double.Parse(a.Value, CultureInfo.InvariantCulture));
                                        }
                                    }
                                    else if (d.Name.LocalName.EndsWith(".BrushRelativeTransform"))
                                    {
                                        foreach (var a in d.Elements().First().Attributes())
                                        {
                                            ((MediaDocumentNode)graph).BrushRelativeTransform.SetPropertyValue(a.Name.LocalName, double.Parse(a.Value, CultureInfo.InvariantCulture));
                                        }
                                    }
                                    else if (d.Name.LocalName.EndsWith(".Fill"))
                                    {
                                        // Only linear and radial gradient brushes get the WPF
                                        // namespace added. The serialized fragment must carry it,
                                        // or XamlReader cannot resolve the element.
                                        var f = d.Elements().First().ToString();
                                        f = f.Replace("<LinearGradientBrush", "<LinearGradientBrush xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                                        f = f.Replace("<RadialGradientBrush", "<RadialGradientBrush xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                                        ((ShapeDocumentNode)graph).Fill = XamlReader.Parse(f) as Brush;
                                    }
                                    else if (d.Name.LocalName.EndsWith(".Stroke"))
                                    {
                                        var s = d.Elements().First().ToString();
                                        s = s.Replace("<LinearGradientBrush", "<LinearGradientBrush xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                                        s = s.Replace("<RadialGradientBrush", "<RadialGradientBrush xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                                        ((ShapeDocumentNode)graph).Stroke = XamlReader.Parse(s) as Brush;
                                    }
                                    else if (d.Name.LocalName.EndsWith(".PathGeometry"))
                                    {
                                        // Element-form geometry gets the namespace added on
                                        // PathGeometry and is assigned directly. The attribute
                                        // form further down parses path markup instead.
                                        var p = d.Elements().First().ToString();
                                        p = p.Replace("<PathGeometry", "<PathGeometry xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                                        ((PathDocumentNode)graph).PathGeometry = XamlReader.Parse(p) as PathGeometry;
                                    }
                                    else if (d.Name.LocalName.EndsWith(".Clip"))
                                    {
                                        // The clip is parsed the same way as PathGeometry. If the
                                        // fragment is not a PathGeometry, the as cast leaves the
                                        // clip null.
                                        var p = d.Elements().First().ToString();
                                        p = p.Replace("<PathGeometry", "<PathGeometry xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                                        graph.Clip = XamlReader.Parse(p) as PathGeometry;
                                    }
                                    else if (d.Name.LocalName.EndsWith(".Effects"))
                                    {

                                        // Each child of the Effects element becomes at most one
                                        // effect. Names that cannot be resolved are dropped.
                                        foreach (var effectElement in d.Elements())
                                        {
                                            Effect effect = null;

                                            var effectName = effectElement.Name.LocalName;
                                            // The two built-in WPF effects are parsed as XAML,
                                            // with the namespace added so XamlReader can resolve
                                            // them.
                                            if (effectName == "BlurEffect")
                                            {
                                                var blur = effectElement.ToString();
                                                blur = blur.Replace("<BlurEffect", "<BlurEffect xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                                                effect = XamlReader.Parse(blur) as Effect;
                                            }
                                            else if (effectName == "DropShadowEffect")
                                            {
                                                var shadow = effectElement.ToString();
                                                shadow = shadow.Replace("<DropShadowEffect", "<DropShadowEffect xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                                                effect = XamlReader.Parse(shadow) as Effect;
                                            }
                                            else
                                            {
                                                // Any other effect name is looked up as a type in
                                                // Telranix.Controls.Effects inside the
                                                // Telranix.Controls assembly.
                                                effectName = string.Format("Telranix.Controls.Effects.{0}, Telranix.Controls", effectName);

                                                var effectType = Type.GetType(effectName);
                                                if (effectType != null)
                                                {
                                                    effect = Activator.CreateInstance(effectType) as Effect;
                                                    if (effect != null)
                                                    {
                                                        foreach (var a in effectElement.Attributes())
                                                        {
                                                            // The "slmae" attribute is skipped and never set on
                                                            // the effect.
                                                            if (a.Name.LocalName == "slmae")
                                                            {
                                                                continue;
                                                            }

                                                            // Attributes that are not numeric or that match no
                                                            // property are ignored one by one, so a single bad
                                                            // value does not lose the whole effect.
                                                            try
                                                            {
                                                                effect.SetPropertyValue(a.Name.LocalName, double.Parse(a.Value, CultureInfo.InvariantCulture));
                                                            }
                                                            catch (Exception)
                                                            {
                                                            }
                                                        }

                                                    }
                                                }

                                            }

                                            if (effect != null)
                                            {
                                                graph.Effects.Add(effect);
                                            }
                                        }
                                    }
                                }

                                // Plain attributes are applied after the property elements.
                                // Attributes tied to a shape kind cast the node to that type, so
                                // an attribute on the wrong kind of node throws
                                // InvalidCastException.
                                foreach (var a in e.Attributes())
                                {

                                    if (a.Name.LocalName == "Width")
                                    {
                                        // All numbers use the invariant culture, so "12.5" parses
                                        // the same way under any system locale.
                                        graph.Width = double.Parse(a.Value, CultureInfo.InvariantCulture);
                                    }
                                    else if (a.Name.LocalName == "Height")
                                    {
                                        graph.Height = double.Parse(a.Value, CultureInfo.InvariantCulture);
                                    }
                                    else if (a.Name.LocalName == "RenderTransformOrigin")
                                    {
                                        // Point.Parse expects text such as "0.5,0.5".
                                        graph.RenderTransformOrigin = Point.Parse(a.Value);
                                    }
                                    else if (a.Name.LocalName == "Copyright")
                                    {
                                        ((MediaDocumentNode)graph).Copyright = a.Value;
                                    }
                                    else if (a.Name.LocalName == "Xaml")
                                    {
                                        // Rich text arrives as XAML inside an attribute and is
                                        // rebuilt into a WPF FlowDocument before it is stored.
                                        var textXaml = a.Value;

                                        // If the text holds no paragraph, or no closing Section
                                        // tag, the Xaml property is not set and the node keeps its
                                        // default.
                                        var paraIndex = textXaml.IndexOf("<Paragraph", StringComparison.Ordinal);

                                        if (paraIndex != -1)
                                        {
                                            var sectionIndex = textXaml.LastIndexOf("</Section>");

                                            if (sectionIndex != -1)
                                            {
                                                // Keeps the text from the first "<Paragraph" up to,
                                                // but not including, the last "</Section>". So
                                                // "<Section><Paragraph>Hi</Paragraph></Section>"
                                                // becomes "<Paragraph>Hi</Paragraph>".
                                                textXaml = textXaml.Substring(paraIndex, sectionIndex - paraIndex);
                                                // Drops one exact MouseOverForeground attribute
                                                // value and replaces the old "Portable User
                                                // Interface" font name with a Lucida font list.
                                                textXaml = textXaml.Replace("MouseOverForeground=\"#FFED6E00\"", string.Empty);
                                                textXaml = textXaml.Replace("Portable User Interface", "Lucida Sans Unicode, Lucida Grande");

                                                // Strips each font resource prefix up to and
                                                // including the next '#', leaving only the family
                                                // name.
                                                // FontFamily="/SLMicroApp.Fonts;component/f.ttf#Arial"
                                                // becomes FontFamily="Arial".
                                                var startFontIndex = textXaml.IndexOf("/SLMicroApp.Fonts;component/");
                                                while (startFontIndex != -1)
                                                {
                                                    var endFontIndex = textXaml.IndexOf('#', startFontIndex);
                                                    if (endFontIndex != -1)
                                                    {
                                                        endFontIndex++;
                                                        // Replace removes every copy of that exact prefix at
                                                        // once, not only the one found. The search then
                                                        // restarts from the same index, which now holds the
                                                        // text that followed the removed prefix.
                                                        textXaml = textXaml.Replace(textXaml.Substring(startFontIndex, endFontIndex - startFontIndex), string.Empty);
                                                    }
                                                    else
                                                    {
                                                        // A prefix with no '#' after it has no family name
                                                        // to keep, so the whole conversion fails with
                                                        // InvalidDataException.
                                                        throw new InvalidDataException();
                                                    }

                                                    // The loop ends once no prefix remains.
                                                    startFontIndex = textXaml.IndexOf("/SLMicroApp.Fonts;component/", startFontIndex);
                                                }

                                                // The fragment is wrapped in a FlowDocument with the
                                                // WPF namespace so XamlReader can parse it as one
                                                // document.
                                                textXaml = string.Format("<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">{0}</FlowDocument>", textXaml);

                                                // From here on, FlowDocument is assumed to be the
                                                // parsed root type.
                                                var flowDocument = XamlReader.Parse(textXaml) as FlowDocument;

                                                // Only top-level paragraphs are scanned for links,
                                                // and ToArray takes snapshots first. Hyperlinks
                                                // inside other blocks are left unchanged.
                                                foreach (var o in flowDocument.Blocks.Where(b => b is Paragraph).ToArray())
                                                {

                                                    var para = (Paragraph)o;
                                                    foreach (var io in para.Inlines.Where(inline => inline is Hyperlink).ToArray())
                                                    {
                                                        var link = (Hyperlink)io;

                                                        // Each hyperlink's TargetName holds a small XML tag
                                                        // that describes a data field. It is parsed and, for
                                                        // the three known tags, replaced with a serialized
                                                        // field object.
                                                        var tagElement = XDocument.Parse(link.TargetName).FirstNode as XElement;

                                                        // Database text fields are re-pointed at the new
                                                        // text id and recorded in the template links.
                                                        if (tagElement.Name.LocalName == "TextDataBaseTextField")
                                                        {
                                                            string path = null;
                                                            bool isTitle = false;

                                                            foreach (var ta in tagElement.Attributes())
                                                            {
                                                                if (ta.Name.LocalName == "Id")
                                                                {
                                                                    var id = int.Parse(ta.Value.Substring(ta.Value.LastIndexOf('/') + 1));
                                                                    path = string.Format("database://texts/{0}", TextMap[id]);
                                                                    if (templateLinks != null)
                                                                    {
                                                                        templateLinks.TextIds.Add(TextMap[id]);
                                                                    }
                                                                }
                                                                else if (ta.Name.LocalName == "Part")
                                                                {
                                                                    // Any Part value other than "Text" marks a title.
                                                                    // Without a Part attribute the field is not a title.
                                                                    isTitle = ta.Value != "Text";
                                                                }
                                                            }

                                                            // The tag is serialized back into TargetName as
                                                            // XAML, replacing the original XML tag.
                                                            var tag = new DbTextField() { Path = path, IsTitle = isTitle };
                                                            link.TargetName = XamlWriter.Save(tag);
                                                        }
                                                        else if (tagElement.Name.LocalName == "SenderTextField")
                                                        {
                                                            // Only the FieldName attribute is carried over. If
                                                            // it is missing, the field name stays null.
                                                            string fieldName = null;

                                                            foreach (var ta in tagElement.Attributes())
                                                            {
                                                                if (ta.Name.LocalName == "FieldName")
                                                                {
                                                                    fieldName = ta.Value;
                                                                }
                                                            }

                                                            var tag = new SenderTextField() { FieldName = fieldName };
                                                            link.TargetName = XamlWriter.Save(tag);
                                                        }
                                                        else if (tagElement.Name.LocalName == "ContactTextField")
                                                        {
                                                            // ContactTextField tags go through the same
                                                            // FieldName extraction and serialization as the
                                                            // sender branch.
                                                            string fieldName = null;

                                                            foreach (var ta in tagElement.Attributes())
                                                            {
                                                                if (ta.Name.LocalName == "FieldName")
                                                                {
                                                                    fieldName = ta.Value;
                                                                }
                                                            }

                                                            var tag = new SenderTextField() { FieldName = fieldName };
                                                            link.TargetName = XamlWriter.Save(tag);
                                                        }
                                                    }
                                                }

                                                ((RichTextDocumentNode)graph).Xaml = XamlWriter.Save(flowDocument);
                                            }
                                        }

                                    }
                                    else if (a.Name.LocalName == "UriSource")
                                    {
                                        // The numeric id is the text after the last '/'. It is
                                        // parsed before the prefix is checked, so a non-numeric
                                        // ending throws even for an unknown prefix.
                                        var index = int.Parse(a.Value.Substring(a.Value.LastIndexOf('/') + 1));

                                        if (a.Value.StartsWith("Pictures:"))
                                        {
                                            ((MediaDocumentNode)graph).Path = "database://images/" + ImageMap[index];
                                            if (templateLinks != null)
                                            {
                                                templateLinks.ImageIds.Add(ImageMap[index]);
                                            }
                                        }
                                        else if (a.Value.StartsWith("Metafiles:"))
                                        {
                                            ((MediaDocumentNode)graph).Path = "database://cliparts/" + ClipartMap[index];
                                            if (templateLinks != null)
                                            {
                                                templateLinks.ClipartIds.Add(ClipartMap[index]);
                                            }
                                        }
                                    }
                                    else if (a.Name.LocalName == "VerticalTextAlignment")
                                    {
                                        ((RichTextDocumentNode)graph).VerticalAlignment = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), a.Value);
                                    }
                                    else if (a.Name.LocalName == "Fill")
                                    {
                                        // Attribute-form brushes are color strings parsed with
                                        // BrushConverter, such as "#FF0000FF". Element-form
                                        // brushes are handled above.
                                        var converter = new BrushConverter();
                                        ((ShapeDocumentNode)graph).Fill = (Brush)converter.ConvertFromInvariantString(a.Value);
                                    }
                                    else if (a.Name.LocalName == "Stroke")
                                    {
                                        var converter = new BrushConverter();
                                        ((ShapeDocumentNode)graph).Stroke = (Brush)converter.ConvertFromInvariantString(a.Value);
                                    }
                                    else if (a.Name.LocalName == "StrokeThickness")
                                    {
                                        ((ShapeDocumentNode)graph).StrokeThickness = double.Parse(a.Value, CultureInfo.InvariantCulture);
                                    }
                                    else if (a.Name.LocalName == "Opacity")
                                    {
                                        // Opacity applies to every node type, so no cast is
                                        // needed.
                                        graph.Opacity = double.Parse(a.Value, CultureInfo.InvariantCulture);
                                    }
                                    else if (a.Name.LocalName == "RadiusX")
                                    {
                                        ((RectangleDocumentNode)graph).RadiusX = double.Parse(a.Value, CultureInfo.InvariantCulture);
                                    }
                                    else if (a.Name.LocalName == "RadiusY")
                                    {
                                        ((RectangleDocumentNode)graph).RadiusY = double.Parse(a.Value, CultureInfo.InvariantCulture);
                                    }
                                    else if (a.Name.LocalName == "InnerRadius")
                                    {
                                        ((PolygonDocumentNode)graph).InnerRadius = double.Parse(a.Value, CultureInfo.InvariantCulture);
                                    }
                                    else if (a.Name.LocalName == "PointCount")
                                    {
                                        ((PolygonDocumentNode)graph).PointCount = int.Parse(a.Value);
                                    }
                                    else if (a.Name.LocalName == "PathGeometry")
                                    {
                                        ((PathDocumentNode)graph).PathGeometry = PathGeometry.CreateFromGeometry(Geometry.Parse(a.Value));
                                    }
                                    else if (a.Name.LocalName == "Clip")
                                    {
                                        // Attribute-form geometry is path markup. It is parsed and
                                        // then converted to a PathGeometry, because the node
                                        // properties hold PathGeometry.
                                        graph.Clip = PathGeometry.CreateFromGeometry(Geometry.Parse(a.Value));
                                    }
                                }

                                // Runs after the attribute loop, so the fixed heart outline
                                // replaces any PathGeometry the element itself supplied. It is
                                // flattened into line segments.
                                if (isHeart)
                                {
                                    ((PathDocumentNode)graph).PathGeometry = Geometry.Parse("M 118.137,204.901C 100,165.685 37.4507,141.411 11.1653,101.689C 4.22534,91.204 0,78.7173 0,65.196C 0,29.1893 29.1893,-1.52588e-005 65.196,-1.52588e-005C 87.0067,-1.52588e-005 106.303,10.7213 118.137,27.1693C 129.972,10.7213 149.268,-1.52588e-005 171.079,-1.52588e-005C 207.085,-1.52588e-005 236.275,29.1893 236.275,65.196C 236.275,78.7173 232.049,91.204 225.109,101.689C 198.824,141.411 136.275,165.685 118.137,204.901 Z ").GetFlattenedPathGeometry();
                                }

                                // Lines get a fixed diagonal path from 0,0 to 100,100, which also
                                // replaces any supplied geometry.
                                if (isLine)
                                {
                                    ((PathDocumentNode)graph).PathGeometry = Geometry.Parse("M0,0L100,100z").GetFlattenedPathGeometry();
                                }
                            }
                        }
                    }





                    i++;
                }



            }

            // Previews need the images the document refers to, so the packaging waits for the
            // loader to finish, and the method returns without packaging synchronously.
            if (generatePreviews)
            {
                var _thumbnails = new List<BitmapSource>();

                // A single loader is shared by all zones, so one LoadAsync completion covers every
                // element they create.
                var loader = new FixedDocumentLoader(FileManager, true);

                var zones = new List<UIElement>();

                // Every child of the page is cast to ZoneDocumentNode. The page only ever receives
                // zone nodes above.
                foreach (ZoneDocumentNode zoneDoc in RootNode.Children[0].Children)
                {
                    var FrameworkElement = zoneDoc.ConvertToUIElement(loader) as FrameworkElement;
                    var bleedArea = zoneDoc.BleedArea;

                    // A white canvas gives the preview an opaque background, and the zone element
                    // is placed inside it.
                    var canvas = new Canvas { Background = Brushes.White };
                    canvas.Children.Add(FrameworkElement);

                    // Shifting by the negative bleed offsets, together with ClipToBounds, trims
                    // the bleed margin so the thumbnail shows only the trimmed page.
                    Canvas.SetLeft(FrameworkElement, -bleedArea.Left);
                    Canvas.SetTop(FrameworkElement, -bleedArea.Top);

                    canvas.Width = FrameworkElement.Width - bleedArea.Width();
                    canvas.Height = FrameworkElement.Height - bleedArea.Height();

                    canvas.ClipToBounds = true;

                    // The canvas is not hosted in a window, so it must be measured, arranged and
                    // laid out by hand before it can be rendered to a bitmap.
                    var size = new Size(canvas.Width, canvas.Height);
                    canvas.Measure(size);
                    canvas.Arrange(new Rect(new Point(), size));
                    canvas.UpdateLayout();


                    zones.Add(canvas);
                }

                // Rendering and packaging run only after the loader reports completion, so the
                // media can appear in the thumbnails.
                loader.LoadAsync(result =>
                {
                    for (var i = 0; i < zones.Count; i++)
                    {
                        // One bitmap is rendered for each zone, in zone order, so thumbnail_0
                        // corresponds to the first zone.
                        _thumbnails.Add(BitmapHelper.Render(zones[i] as FrameworkElement, int.MaxValue));
                    }

                    // The package is built in memory, and its bytes are read only after it has
                    // been disposed.
                    using (var ms = new MemoryStream())
                    {
                        // FileMode.Create starts an empty package in the memory stream.
                        using (var package = Package.Open(ms, FileMode.Create))
                        {
                            // add the XAML file
                            var nodeUri = PackUriHelper.CreatePartUri(new Uri("content.xml", UriKind.Relative));
                            // The document tree is stored as the "content.xml" part with content
                            // type text/xml.
                            var nodePart = package.CreatePart(nodeUri, "text/xml");
                            using (var stream = nodePart.GetStream())
                            {
                                // The saved document always carries the current version, whatever
                                // Version the source template declared.
                                RootNode.Version = PrintDocument.CurrentVersion;

                                string s = null;
                                try
                                {
                                    // XamlWriter throws InvalidOperationException for a tree it
                                    // cannot serialize. That case is reported as a null result
                                    // instead of an exception.
                                    s = XamlWriter.Save(RootNode);
                                }
                                catch (InvalidOperationException)
                                {
                                    // Returning here leaves the using blocks, so the package and
                                    // stream are disposed and callback(ms.ToArray()) is never
                                    // reached.
                                    callback(null);
                                    return;
                                }

                                using (var sw = new StreamWriter(stream))
                                {
                                    sw.Write(s);
                                }
                            }

                            // add the thumbnail
                            for (int i = 0; i < _thumbnails.Count; i++)
                            {
                                // Thumbnails are numbered parts "thumbnail_0.jpg",
                                // "thumbnail_1.jpg" and so on, in zone order.
                                nodeUri = PackUriHelper.CreatePartUri(new Uri(string.Format("thumbnail_{0}.jpg", i), UriKind.Relative));
                                nodePart = package.CreatePart(nodeUri, "image/jpeg");
                                using (var stream = nodePart.GetStream())
                                {
                                    try
                                    {
                                        // Each bitmap is wrapped in a WriteableBitmap and saved as
                                        // a JPEG frame. Any exception is ignored, so the remaining
                                        // thumbnails and the package are still written.
                                        var bitmapEncoder = new JpegBitmapEncoder();
                                        var screenshotWriteableBitmap = new WriteableBitmap(BitmapFrame.Create(_thumbnails[i]));
                                        var bytesPerPixel = screenshotWriteableBitmap.PixelWidth * 4;
                                        var pixels = new int[screenshotWriteableBitmap.PixelHeight * bytesPerPixel];
                                        screenshotWriteableBitmap.CopyPixels(pixels, bytesPerPixel, 0);
                                        bitmapEncoder.Frames.Add(BitmapFrame.Create(screenshotWriteableBitmap));
                                        bitmapEncoder.Save(stream);
                                    }

                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }

                        // Called after the package has been disposed, so all of its parts have
                        // been written to the memory stream before the bytes are copied.
                        callback(ms.ToArray());

                    }
                });
                // Stops the synchronous path from also packaging and calling back, which would
                // report a second result.
                return;
            }

            // Without previews the package holds only content.xml, and the callback runs before
            // this method returns.
            using (var ms = new MemoryStream())
            {

                // As in the preview path, the package is written in full to the memory stream when
                // it is disposed, before ToArray reads the bytes.
                using (var package = Package.Open(ms, FileMode.Create))
                {
                    var nodeUri = PackUriHelper.CreatePartUri(new Uri("content.xml", UriKind.Relative));
                    var nodePart = package.CreatePart(nodeUri, "text/xml");
                    using (var stream = nodePart.GetStream())
                    {
                        // The version is set to current here as well, so both paths produce
                        // documents with the same version.
                        RootNode.Version = PrintDocument.CurrentVersion;

                        string s = null;
                        try
                        {
                            s = XamlWriter.Save(RootNode);
                        }
                        catch (InvalidOperationException)
                        {
                            // A serialization failure reports null and skips the final callback,
                            // so the callback runs exactly once.
                            callback(null);
                            return;
                        }

                        using (var sw = new StreamWriter(stream))
                        {
                            sw.Write(s);
                        }
                    }
                }

                // Reached only after serialization succeeded, and the package is closed by this
                // point.
                callback(ms.ToArray());

            }
        }
    }
}
