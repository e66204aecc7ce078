/*
 * Turns an XPS file into a PDF through the Telranix.PDF document model. Convert first copies the
 * package's /Resources/ parts into a sibling directory via ExtractResources, turning .odttf fonts
 * into .ttf files along the way. It then opens the XPS document, draws the children of each fixed
 * page onto a new PDF page scaled by 0.75, saves the PDF, and by default deletes the extracted
 * directory. The XPS path is fixed at construction, and _xpsDocument is set and disposed within
 * Convert's using block.
 */
using Telranix.PDF;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using System.IO.Packaging;
using System.IO;
using System.Windows.Media.Media3D;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class XpsToPdfConverter
    {
        /// <summary>
        /// Suffix of the extraction directory. For example, dir\report.xps extracts into
        /// dir\report.Resources.
        /// </summary>
        public static readonly string ExtractExtension = ".Resources";
        private string _xpsFile;
        private XpsDocument _xpsDocument;

        public XpsToPdfConverter(string xpsFile)
        {
            _xpsFile = xpsFile;
        }

        private string ReplaceExtension(string fileName, string ext)
        {
            // Keeps the directory and base name and swaps the extension. For example, a\b.odttf
            // with .ttf becomes a\b.ttf.
            return Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + ext);
        }

        private string CreateFilenameFromUri(string uri)
        {
            // Replace invalid filename chars with underscore.
            char[] invalidFilenameChars = Path.GetInvalidFileNameChars();
            // Each character listed by Path.GetInvalidFileNameChars becomes '_', so "a?b.png"
            // becomes "a_b.png". The output is as long as the input.
            StringBuilder sb = new StringBuilder(uri.Length);
            foreach (char ch in uri)
            {
                sb.Append((Array.IndexOf(invalidFilenameChars, ch) < 0) ? ch : '_');
            }
            return sb.ToString();
        }

        // To deobfuscate the font, xor its first 32 bytes with the
        // guid from the filename, mirrored.
        private void DeobfuscateFont(Stream stm, string outname)
        {
            using (FileStream fs = new FileStream(outname, FileMode.Create))
            {
                // Needs a stream with a known Length. The loop reads until the buffer is full or
                // the stream ends.
                byte[] data = new byte[stm.Length];
                int offset = 0;
                int read;
                while (offset < data.Length && (read = stm.Read(data, offset, data.Length - offset)) > 0)
                {
                    offset += read;
                }

                // The output name without its extension must parse as a GUID, or the Guid
                // constructor throws. The "N" format yields 32 hex digits, parsed two at a time
                // into 16 key bytes.
                string guid = new Guid(Path.GetFileNameWithoutExtension(outname)).ToString("N");
                byte[] deob = new byte[16];
                for (int i = 0; i < deob.Length; ++i)
                {
                    deob[i] = System.Convert.ToByte(guid.Substring(i * 2, 2), 16);
                }
                // Only the first 32 bytes change, so the data must hold at least 32 bytes. The
                // index runs from 15 down to 0 for i = 0..15 and again for i = 16..31, so each key
                // byte is used twice, last byte first.
                for (int i = 0; i < 32; ++i)
                {
                    int index = deob.Length - (i % deob.Length) - 1;
                    data[i] ^= deob[index];
                }

                fs.Write(data, 0, data.Length);
            }
        }

        public void ExtractResources(string path)
        {
            using (Package package = Package.Open(path, FileMode.Open, FileAccess.Read))
            {
                // CreateDirectory also succeeds when the directory already exists, and it returns
                // that directory.
                DirectoryInfo info = Directory.CreateDirectory(ReplaceExtension(path, ExtractExtension));
                foreach (PackagePart part in package.GetParts())
                {
                    // Only parts whose URI starts with /Resources/ are extracted. The prefix is
                    // stripped before the rest is made into a file name.
                    if (part.Uri.OriginalString.StartsWith("/Resources/"))
                    {
                        string outname = Path.Combine(info.FullName, CreateFilenameFromUri(part.Uri.OriginalString.Substring("/Resources/".Length)));
                        using (Stream stm = part.GetStream(FileMode.Open, FileAccess.Read))
                        {
                            // Parts ending in .odttf are XOR-decoded into a .ttf file. All other
                            // parts are copied unchanged in 4096-byte chunks.
                            if (outname.ToLowerInvariant().EndsWith(".odttf"))
                            {
                                DeobfuscateFont(stm, ReplaceExtension(outname, ".ttf"));
                            }
                            else
                            {
                                using (Stream outstm = File.OpenWrite(outname))
                                {
                                    byte[] buf = new byte[4096];
                                    int count;
                                    while ((count = stm.Read(buf, 0, buf.Length)) > 0)
                                    {
                                        outstm.Write(buf, 0, count);
                                    }
                                }
                            }
                        }
                        Console.WriteLine("Extracted {0}", outname);
                    }
                }
            }
        }

        public void Convert(string pdfFile, Telranix.PDF.Info info, bool deleteExtractedResources = true)
        {
            // Resources are extracted before the XPS document is opened, and they are removed only
            // after the PDF is saved.
            ExtractResources(_xpsFile);

            using (_xpsDocument = new XpsDocument(_xpsFile, FileAccess.Read))
            {
                DocumentPaginator paginator = _xpsDocument.GetFixedDocumentSequence().DocumentPaginator;

                Document doc = new Document();

                doc.Info.Title = info.Title;
                doc.Info.Subject = info.Subject;

                // Each page's content is drawn scaled by 0.75 onto a page created at the XPS page
                // size in pixels.
                double zoom = 0.75;
                // Loop through all pages
                for (int i = 0; i < paginator.PageCount; i++)
                {
                    DocumentPage docPage = paginator.GetPage(i);
                    Size pageSize = docPage.Size;

                    Page page = doc.AddPage(pageSize, Unit.Pixel);
                    GraphicsDrawingContext gdc = new GraphicsDrawingContext(page.Graphics);
                    gdc.PushTransform(new ScaleTransform(zoom, zoom));
                    
                    FixedPage fixedPage = docPage.Visual as FixedPage;
                    // The fixed page's children are drawn in collection order onto the scaled
                    // context.
                    foreach (UIElement elem in fixedPage.Children)
                    {
                        gdc.DrawElement(elem);
                    }
                }

                doc.Save(pdfFile);

                // A failed delete is shown in a message box instead of being thrown, so Convert
                // still completes with the PDF saved.
                if (deleteExtractedResources)
                {
                    try
                    {
                        Directory.Delete(ReplaceExtension(_xpsFile, ExtractExtension), true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }
    }
}
