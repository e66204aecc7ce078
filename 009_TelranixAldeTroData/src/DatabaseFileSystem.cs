/*
 * Presents database content (images, cliparts, texts, papers, templates and paper kinds) as a
 * virtual file system, with root folders named by the constants below and numeric record ids under
 * them. GetFileSystemEntriesAsync turns a path into a parent category id through GetParentId. It
 * lists that category's visible subcategories as directories and, below the root, its items as
 * file entries whose paths end in the record id plus an extension. GetFileAsync and GetFile
 * reverse that step: they read the id from the last path segment and build an FS object pointing
 * at URLs under the configured content root. All three share one DataEntities context created in
 * the constructor, and localized names fall back from the UI language to English to the first
 * stored locale.
 */
using System;
using Telranix.Core;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// Every listing and lookup here runs synchronously on the caller's thread, including the
    /// methods named Async, which invoke their callback before returning.
    /// </summary>
    public class DatabaseFileSystem : FileSystem
    {
        #region Constants

        /// <summary>
        /// Root folder paths: a path belongs to a root when it starts with one of these. None of
        /// the six is a prefix of another, so the order of the StartsWith tests does not change
        /// which branch runs.
        /// </summary>
        private const string Templates = "templates";
        /// <summary>
        /// This root lists paper kinds grouped by categories read from the same TemplateCategories
        /// table that the Templates root uses.
        /// </summary>
        private const string BlankTemplates = "paperkinds";
        private const string Images = "images";
        private const string Cliparts = "cliparts";
        private const string Texts = "texts";
        private const string Papers = "papers";
        /// <summary>
        /// Image categories whose chosen locale name equals this key are skipped in listings at
        /// every level.
        /// </summary>
        private const string MODEL_CREATOR_IMAGE_FOLDER_KEY = "0_Images_Graphistes_Externes";
        /// <summary>
        /// Clipart categories whose chosen locale name equals this key are skipped in listings at
        /// every level.
        /// </summary>
        private const string MODEL_CREATOR_CLIPART_FOLDER_KEY = "0_Cliparts_Graphistes_Externes";
        /// <summary>
        /// Read from settings on every access. Asset URLs are made by appending relative folders
        /// such as images/ directly to it, with no separator added in between.
        /// </summary>
        private static string UriRoot { get { return Telranix.Core.Properties.Settings.Default.ContentUrl; } }

        #endregion

        #region Members

        /// <summary>
        /// Shared by all instances; these pack URIs point at resources of the Telranix.AldeTro.Data
        /// assembly and serve as icons of paper kind and template file entries.
        /// </summary>
        private static readonly ImageSource PaperKindIcon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/blueprint.png", UriKind.Relative));
        private static readonly ImageSource TemplateIcon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/document-text-image.png", UriKind.Relative));

        private bool _useLocalStorage;
        /// <summary>
        /// The one context that every query in this class goes through; it is created in the
        /// constructor and never replaced.
        /// </summary>
        private DataEntities _ctx;

        #endregion

        #region Constructor

        /// <summary>
        /// A null or empty connectionString uses the DataEntities default constructor; any other
        /// value is passed through as the connection string.
        /// </summary>
        public DatabaseFileSystem(string connectionString = null, bool useLocalStorage = true)
        {
            // Set the icon
            Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/database.png", UriKind.Relative));

            // Create context
            _ctx = string.IsNullOrEmpty(connectionString) ? new DataEntities() : new DataEntities(connectionString);
            // NoTracking makes the context return entities from these five sets without tracking
            // them for changes; the image, clipart, text and paper sets keep their default option.
            _ctx.TemplateCategories.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            _ctx.TemplateCategoryLocales.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            _ctx.PaperKinds.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            _ctx.Templates.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            _ctx.PaperKindLocales.MergeOption = System.Data.Objects.MergeOption.NoTracking;

            _useLocalStorage = useLocalStorage;
        }

        #endregion

        #region FileSystem implementation

        /// <summary>
        /// Gets the file system entries contants within a specified directory.
        /// </summary>
        /// <param name="path">The path to the directory.</param>
        /// <param name="searchPattern">A regular expression to use to filter the results.</param>
        /// <param name="searchFlags">Options when searching for entries.</param>
        /// <param name="userState">Optional user state held on the result event arguments.</param>
        /// <param name="callback">Callback to be invoked on completion.</param>
        public override void GetFileSystemEntriesAsync(string path, Regex searchPattern, SearchFlags searchFlags, object userState, FileSystemResultEventHandler<FileSystemEntryCollection> callback)
        {
            // Entries are collected in full and handed to the callback once at the end. When the
            // AllowEmpty bit of searchFlags is set, excludeEmpty is true, and each branch then
            // skips categories that have no visible subcategory and no visible item.
            var entries = new FileSystemEntryCollection();

            // Determine behaviors
            var excludeEmpty = (searchFlags & SearchFlags.AllowEmpty) != 0;

            // Shared behavior
            var localeId = GetLocaleId();
            // Both ids are read once per listing and reused by every locale lookup in the branches
            // below.
            var englishLocaleId = GetEnglishLocaleId();

            // Null for a bare root path such as images, which lists the top-level categories.
            // Otherwise it holds the number after the last separator: images, the separator, then
            // 12 gives 12, and the listing shows category 12's children and items.
            int? parentId;
            // A null or empty path lists the six root folders instead of any database records.
            if (!string.IsNullOrEmpty(path))
            {
                // This is a virtual path that maps a database record ID to a virtual path
                var prefix = path + DirectorySeparator;
                // prefix plus an id forms each child path. A directory listed here, when opened
                // later, therefore yields its own id back through GetParentId.
                parentId = GetParentId(path);

                // Branches are chosen by prefix, ignoring case; a path under none of the six roots
                // produces an empty listing.
                if (path.StartsWith(Images, StringComparison.OrdinalIgnoreCase))
                {
                        // Find all the sub-directories
                        var categories = parentId != null
                            ? _ctx.ImageCategories.Where(c => c.ParentId == parentId)
                            : _ctx.ImageCategories.Where(c => !c.ParentId.HasValue);
                        // Hidden categories are left out; the query only runs when the foreach
                        // starts.
                        foreach (var imageDir in categories.Where(c => !c.IsHidden))
                        {
                            // Check the search flag for empty directories
                            if (excludeEmpty && !imageDir.Children.Any(c => !c.IsHidden) && !imageDir.Images.Any(i => !i.IsHidden))
                                continue;

                            // Locale choice: the UI language first, then English, then the first
                            // stored locale. First throws InvalidOperationException if a category
                            // has no locale rows at all.
                            var locale = imageDir.Locales.FirstOrDefault(l => l.LocaleId == localeId)
                                ?? imageDir.Locales.FirstOrDefault(l => l.LocaleId == englishLocaleId)
                                ?? imageDir.Locales.First();

                            var name = locale.Name;
                            // The key is compared with the chosen locale's name, so a category is
                            // skipped only when that particular name matches.
                            if (name == MODEL_CREATOR_IMAGE_FOLDER_KEY)
                                continue;

                            // Only top-level image categories lose the first two characters of
                            // their name, so XYName shows as Name; Substring throws if such a name
                            // is shorter than two characters. PrependId and AppendCount return
                            // empty strings, so the rest of the display name is the name itself.
                            var displayName = imageDir.ParentId == null
                                ? PrependId(imageDir.Id) + name.Substring(2) + AppendCount(imageDir.Children.Count(), imageDir.Images.Count())
                                : PrependId(imageDir.Id) + name + AppendCount(imageDir.Children.Count(), imageDir.Images.Count());
                            // Name is the category id as text, which is also how the path ends;
                            // the readable name goes only into DisplayName.
                            entries.Add(new FileSystemDirectory()
                            {
                                Path = prefix + imageDir.Id,
                                Name = imageDir.Id.ToString(),
                                DisplayName = displayName
                            });
                        }

                        // Retrieve images from this directory
                        if (parentId != null && (searchFlags & (SearchFlags.OnlyFiles | SearchFlags.OnlyDirectories)) == 0)
                        {
                            // Items are listed only below a category, never at the root, and only
                            // when neither OnlyFiles nor OnlyDirectories is set in searchFlags;
                            // the directories above are added regardless of those bits. A parentId
                            // with no matching row adds no items.
                            var category = _ctx.ImageCategories.FirstOrDefault(c => c.Id == parentId.Value);
                            if (category != null)
                            {
                                // Hidden images are left out. The path ends in the id plus the
                                // extension, which GetFile turns back into the id through
                                // GetFileNameWithoutExtension.
                                foreach (var image in category.Images.Where(i => !i.IsHidden))
                                {
                                    // The thumbnail URL inserts _t between the image Guid and its
                                    // extension, the same file name GetFile uses for its 100-pixel
                                    // size.
                                    entries.Add(new ImageFileSystemEntry()
                                    {
                                        Path = prefix + image.Id + image.Extension,
                                        Name = image.Id + image.Extension,
                                        DisplayName = PrependId(image.Id) + image.FileName,
                                        Width = image.Width,
                                        Height = image.Height,
                                        Copyright = image.Copyright,
                                        Thumbnail = new OnlineFileSystemThumbnail(new Uri(UriRoot + "images/" + image.Guid + "_t" + image.Extension))
                                    });
                                }
                            }
                        }
                    }
                    else if (path.StartsWith(Cliparts, StringComparison.OrdinalIgnoreCase))
                    {
                        // Enumerate categories
                        // Find all the sub-directories
                        var categories = parentId != null
                            ? _ctx.ClipartCategories.Where(c => c.ParentId == parentId)
                            : _ctx.ClipartCategories.Where(c => !c.ParentId.HasValue);
                        // Same hidden filter, emptiness test and locale fallback as image
                        // categories, but names are shown in full at every level, with no
                        // characters removed.
                        foreach (var clipartDir in categories.Where(c => !c.IsHidden))
                        {
                            // Check the search flag for empty directories
                            if (excludeEmpty && !clipartDir.Children.Any(c => !c.IsHidden) && !clipartDir.Cliparts.Any(c => !c.IsHidden))
                                continue;

                            var locale = clipartDir.Locales.FirstOrDefault(l => l.LocaleId == localeId)
                                ?? clipartDir.Locales.FirstOrDefault(l => l.LocaleId == englishLocaleId)
                                ?? clipartDir.Locales.First();

                            var name = locale.Name;
                            // Matching the clipart key skips the category here just as the image
                            // key does for images.
                            if (name == MODEL_CREATOR_CLIPART_FOLDER_KEY)
                                continue;

                            entries.Add(new FileSystemDirectory()
                            {
                                Path = prefix + clipartDir.Id,
                                Name = clipartDir.Id.ToString(),
                                DisplayName = PrependId(clipartDir.Id) + name + AppendCount(clipartDir.Children.Count(), clipartDir.Cliparts.Count())
                            });
                        }

                        // Retrieve cliparts from this directory
                        if (parentId != null && (searchFlags & (SearchFlags.OnlyFiles | SearchFlags.OnlyDirectories)) == 0)
                        {
                            // A parentId with no clipart category row adds no files.
                            var category = _ctx.ClipartCategories.FirstOrDefault(c => c.Id == parentId.Value);
                            if (category != null)
                            {
                                foreach (var clipart in category.Cliparts.Where(c => !c.IsHidden))
                                {
                                    // The thumbnail is always a .png named after the Guid, while
                                    // the full clipart returned by GetFile keeps the stored
                                    // extension.
                                    entries.Add(new ImageFileSystemEntry()
                                    {
                                        Path = prefix + clipart.Id + clipart.Extension,
                                        Name = clipart.Id + clipart.Extension,
                                        DisplayName = PrependId(clipart.Id) + clipart.FileName,
                                        Width = clipart.Width,
                                        Height = clipart.Height,
                                        Thumbnail = new OnlineFileSystemThumbnail(new Uri(UriRoot + "cliparts/" + clipart.Guid + ".png"))
                                    });
                                }
                            }
                        }
                    }
                    else if (path.StartsWith(Texts, StringComparison.OrdinalIgnoreCase))
                    {
                        // Enumerate categories
                        // Find all the sub-directories
                        var categories = parentId != null
                            ? _ctx.TextCategories.Where(c => c.ParentId == parentId)
                            : _ctx.TextCategories.Where(c => !c.ParentId.HasValue);
                        // In the emptiness test any text counts, since texts are not filtered by
                        // IsHidden here; subcategories still have to be visible.
                        foreach (var textDir in categories.Where(c => !c.IsHidden))
                        {
                            // Check the search flag for empty directories
                            if (excludeEmpty && !textDir.Children.Any(c => !c.IsHidden) && !textDir.Texts.Any())
                                continue;

                            var locale = textDir.Locales.FirstOrDefault(l => l.LocaleId == localeId)
                                ?? textDir.Locales.FirstOrDefault(l => l.LocaleId == englishLocaleId)
                                ?? textDir.Locales.First();

                            var name = locale.Name;

                            entries.Add(new FileSystemDirectory()
                            {
                                Path = prefix + textDir.Id,
                                Name = textDir.Id.ToString(),
                                DisplayName = PrependId(textDir.Id) + name + AppendCount(textDir.Children.Count(), textDir.Texts.Count())
                            });
                        }

                        // Retrieve texts from this directory
                        if (parentId != null && (searchFlags & (SearchFlags.OnlyFiles | SearchFlags.OnlyDirectories)) == 0)
                        {
                            var category = _ctx.TextCategories.FirstOrDefault(c => c.Id == parentId.Value);
                            if (category != null)
                            {
                                // Every text in the category is listed; no IsHidden filter is
                                // applied to texts.
                                foreach (var text in category.Texts)
                                {
                                    // Same locale fallback as for categories; First throws if a
                                    // text has no locale rows.
                                    var textLocale = text.Locales.FirstOrDefault(l => l.LocaleId == localeId)
                                        ?? text.Locales.FirstOrDefault(l => l.LocaleId == englishLocaleId)
                                        ?? text.Locales.First();
                                    if (textLocale != null)
                                    {
                                        // A null title or content becomes an empty string, so the
                                        // concatenations below always have strings to join.
                                        var title = textLocale.Title ?? string.Empty;
                                        var content = textLocale.Content ?? string.Empty;
                                        // Strip the completion and prefix symbols
                                        var result = RemoveSharpSymbols(title);
                                        // The line break is added only when both stripped parts
                                        // are non-empty: a title Hello with empty content gives
                                        // just Hello. The Text property below, by contrast, always
                                        // joins the two parts with a newline.
                                        if (result.Length > 0 && content.Length > 0) result += Environment.NewLine;
                                        result += RemoveSharpSymbols(content);
                                        // DisplayName uses the stripped text, while Thumbnail and
                                        // Text get the raw title and content with any # groups
                                        // still in place.
                                        entries.Add(new TextFileSystemEntry()
                                        {
                                            Path = prefix + text.Id + ".txt",
                                            Name = text.Id + ".txt",
                                            DisplayName = PrependId(text.Id) + result,
                                            Thumbnail = new RichTextFileSystemThumbnail(title, content),
                                            Text = title + Environment.NewLine + content
                                        });
                                    }
                                }
                            }
                        }
                    }
                    else if (path.StartsWith(Papers, StringComparison.OrdinalIgnoreCase))
                    {
                        // Enumerate categories
                        // Find all the sub-directories
                        var categories = parentId != null
                            ? _ctx.PaperCategories.Where(c => c.ParentId == parentId)
                            : _ctx.PaperCategories.Where(c => !c.ParentId.HasValue);
                        // This branch adds only category directories; no paper file entries are
                        // listed at any level.
                        foreach (var papDir in categories.Where(c => !c.IsHidden))
                        {
                            // Check the search flag for empty directories
                            if (excludeEmpty && !papDir.Children.Any(c => !c.IsHidden) && !papDir.Papers.Any(c => !c.IsHidden))
                                continue;

                            var locale = papDir.Locales.FirstOrDefault(l => l.LocaleId == localeId)
                                ?? papDir.Locales.FirstOrDefault(l => l.LocaleId == englishLocaleId)
                                ?? papDir.Locales.First();

                            var name = locale.Name;

                            entries.Add(new FileSystemDirectory()
                            {
                                Path = prefix + papDir.Id,
                                Name = papDir.Id.ToString(),
                                DisplayName = PrependId(papDir.Id) + name + AppendCount(papDir.Children.Count(), papDir.Papers.Count())
                            });
                        }
                    }
                    else if (path.StartsWith(Templates, StringComparison.OrdinalIgnoreCase))
                    {
                        // Enumerate categories
                        // Find all the sub-directories
                        var categories = parentId != null
                            ? _ctx.TemplateCategories.Where(c => c.ParentId == parentId)
                            : _ctx.TemplateCategories.Where(c => !c.ParentId.HasValue);
                        // Same hidden filter, emptiness test and locale fallback as the other
                        // category branches, counting visible templates.
                        foreach (var textDir in categories.Where(c => !c.IsHidden))
                        {
                            // Check the search flag for empty directories
                            if (excludeEmpty && !textDir.Children.Any(c => !c.IsHidden) && !textDir.Templates.Any(c => !c.IsHidden))
                                continue;

                            var locale = textDir.Locales.FirstOrDefault(l => l.LocaleId == localeId)
                                ?? textDir.Locales.FirstOrDefault(l => l.LocaleId == englishLocaleId)
                                ?? textDir.Locales.First();

                            var name = locale.Name;

                            entries.Add(new FileSystemDirectory()
                            {
                                Path = prefix + textDir.Id,
                                Name = textDir.Id.ToString(),
                                DisplayName = PrependId(textDir.Id) + name + AppendCount(textDir.Children.Count(), textDir.Templates.Count())
                            });
                        }

                        // Retrieve templates from this directory
                        if (parentId != null && (searchFlags & (SearchFlags.OnlyFiles | SearchFlags.OnlyDirectories)) == 0)
                        {
                            // Loads the category with its PaperKinds and Templates collections
                            // included. Unlike the FirstOrDefault calls in other branches, First
                            // throws InvalidOperationException when no template category has this
                            // id.
                            var category = _ctx.TemplateCategories.Include("PaperKinds").Include("Templates").First(c => c.Id == parentId.Value);
                            // Called once per listing, before any TemplateThumbnail is created for
                            // it.
                            TemplateThumbnail.AsyncLoader.ClearWorkItem();

                            // Templates are listed only in leaf categories; a category that has
                            // subcategories shows just those.
                            if (category.Children.Count == 0)
                            {
                                foreach (var template in category.Templates.Where(t => !t.IsHidden))
                                {
                                    // DisplayName is left empty and the template icon is set. The
                                    // thumbnail URL comes from the template's FileName plus
                                    // _0.png, while GetFile opens the template by its Guid.
                                    var file = new FileSystemEntry()
                                                   {
                                                       Path = prefix + template.Id + ".pptx",
                                                       Name = template.Id + ".pptx",
                                                       DisplayName = string.Empty,
                                                       Icon = TemplateIcon,
                                                       Thumbnail = new TemplateThumbnail(template, new Uri(UriRoot + "modeles/thumbs/" + template.FileName + "_0.png"))
                                                   };
                                    entries.Add(file);
                                }
                            }
                        }
                    }
                    else if (path.StartsWith(BlankTemplates, StringComparison.OrdinalIgnoreCase))
                    {
                        // Enumerate categories
                        var categories = parentId != null
                            ? _ctx.TemplateCategories.Where(c => c.ParentId == parentId)
                            : _ctx.TemplateCategories.Where(c => !c.ParentId.HasValue);
                        // Directories are listed only at the root of this folder; below it only
                        // paper kinds are added, never subcategories.
                        if (parentId == null) // For now there will not be any sub-categories
                        {
                            foreach (var templateDir in categories.Where(c => !c.IsHidden))
                            {
                                // Check the search flag for empty directories
                                if (excludeEmpty && !templateDir.Children.Any(c => !c.IsHidden) && !templateDir.PaperKinds.Any(pk => pk.Papers.Any(p => !p.IsHidden)))
                                    continue;

                                // Same locale fallback as the other branches; First throws if the
                                // category has no locale rows.
                                var locale = templateDir.Locales.FirstOrDefault(l => l.LocaleId == localeId)
                                    ?? templateDir.Locales.FirstOrDefault(l => l.LocaleId == englishLocaleId)
                                    ?? templateDir.Locales.First();

                                var name = locale.Name;

                                // The count passed to AppendCount is of paper kinds, but
                                // AppendCount returns an empty string, so nothing is shown.
                                entries.Add(new FileSystemDirectory()
                                {
                                    Path = prefix + templateDir.Id,
                                    Name = templateDir.Id.ToString(),
                                    DisplayName = PrependId(templateDir.Id) + name + AppendCount(templateDir.Children.Count(), templateDir.PaperKinds.Count())
                                });
                            }
                        }

                        // Retrieve paper kinds from this directory
                        if (parentId != null && (searchFlags & (SearchFlags.OnlyFiles | SearchFlags.OnlyDirectories)) == 0)
                        {               
                            // orientationPrefix holds the Portrait label and orientationSufix the
                            // Landscape label; each is appended only when a paper kind allows both
                            // orientations.
                            var orientationPrefix = " (" + StringTable.Portrait + ")";
                            var orientationSufix = " (" + StringTable.Landscape + ")";
                            // Same eager load, and the same throw on a missing id, as in the
                            // templates branch.
                            var category = _ctx.TemplateCategories.Include("PaperKinds").Include("Templates").First(c => c.Id == parentId.Value);
                            foreach (var paperKind in category.PaperKinds)
                            {
                                // A paper kind appears only if at least one of its papers is
                                // visible.
                                if (paperKind.Papers.Any(p => !p.IsHidden))
                                {
                                    // A kind allowing both orientations becomes two entries:
                                    // id.pkl with the Landscape label, then id.pkp with the
                                    // Portrait label. A kind allowing one orientation gives a
                                    // single unlabeled entry, and a kind allowing neither gives
                                    // none.
                                    var both = paperKind.CanPortrait && paperKind.CanLandscape;
                                    if (paperKind.CanLandscape)
                                    {
                                        // Landscape entry: it uses the .pkl extension and a
                                        // PaperKindThumbnail built with true. The name goes
                                        // through the locale fallback and then FixPaperKindName,
                                        // which splits it at its first parenthesis.
                                        entries.Add(new FileSystemEntry()
                                        {
                                            Path = prefix + paperKind.Id + ".pkl",
                                            Name = paperKind.Id + ".pkl",
                                            DisplayName = PrependId(paperKind.Id) + FixPaperKindName((paperKind.Locales.FirstOrDefault(l => l.LocaleId == localeId)
                                                ?? paperKind.Locales.FirstOrDefault(l => l.LocaleId == englishLocaleId)
                                                ?? paperKind.Locales.First()).Name) + (both ? orientationSufix : string.Empty),
                                            Icon = PaperKindIcon,
                                            Thumbnail = new PaperKindThumbnail(paperKind, true)
                                        });
                                    }

                                    if (paperKind.CanPortrait)
                                    {
                                        // Portrait entry: it uses the .pkp extension and a
                                        // thumbnail built with false, with the same name handling
                                        // as the landscape entry.
                                        entries.Add(new FileSystemEntry()
                                        {
                                            Path = prefix + paperKind.Id + ".pkp",
                                            Name = paperKind.Id + ".pkp",
                                            DisplayName = PrependId(paperKind.Id) + FixPaperKindName((paperKind.Locales.FirstOrDefault(l => l.LocaleId == localeId)
                                                ?? paperKind.Locales.FirstOrDefault(l => l.LocaleId == englishLocaleId)
                                                ?? paperKind.Locales.First()).Name) + (both ? orientationPrefix : string.Empty),
                                            Icon = PaperKindIcon,
                                            Thumbnail = new PaperKindThumbnail(paperKind, false),
                                        });
                                    }
                                }
                            }
                        }
                    }
            }
            else
            {
                // Root level
                entries.Add(new FileSystemDirectory() { Path = Images, Name = StringTable.DatabaseFileSystem_Images, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/images.png", UriKind.Relative)) });
                // Root entries take their Name from StringTable and leave DisplayName unset. Their
                // Path is the bare constant, which later calls match by prefix and for which
                // GetParentId returns null because no separator is present.
                entries.Add(new FileSystemDirectory() { Path = Cliparts, Name = StringTable.DatabaseFileSystem_Cliparts, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/sports.png", UriKind.Relative)) });
                entries.Add(new FileSystemDirectory() { Path = Texts, Name = StringTable.DatabaseFileSystem_Texts, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/scripts-text.png", UriKind.Relative)) });
                entries.Add(new FileSystemDirectory() { Path = Papers, Name = StringTable.DatabaseFileSystem_Papers, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/documents.png", UriKind.Relative)) });
                entries.Add(new FileSystemDirectory() { Path = Templates, Name = StringTable.DatabaseFileSystem_Templates, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/documents-text.png", UriKind.Relative)) });
                entries.Add(new FileSystemDirectory() { Path = BlankTemplates, Name = StringTable.DatabaseFileSystem_BlankTemplates, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/blueprints.png", UriKind.Relative)) });
            }

            // The error is null and the second argument false on every listing. An exception
            // thrown by a query or by int.Parse escapes to the caller instead of reaching the
            // callback.
            callback(this, new FileSystemResultEventArgs<FileSystemEntryCollection>(null, false, userState, entries));
        }

        /// <summary>
        /// Gets a file from the specified virtual path.
        /// </summary>
        /// <typeparam name="T">The type of file to get.</typeparam>
        /// <param name="path">The path to the file.</param>
        /// <param name="userState">Optional user state held on the result event arguments.</param>
        /// <param name="callback">Callback to be invoked on completion.</param>
        public override void GetFileAsync<T>(string path, object userState, FileSystemResultEventHandler<T> callback)
        {
            // The id is the last segment without its extension, so a path ending in the separator
            // then 57.jpg gives 57. A path with no separator goes straight to the not-found
            // callback, and a non-numeric segment makes int.Parse throw.
            int index = path.LastIndexOf(FileSystem.DirectorySeparator);
            if (index != -1)
            {
                int assetId = int.Parse(Path.GetFileNameWithoutExtension(path.Substring(index + 1)));
                    // Branches cover images, cliparts, texts, templates and paper kinds. A path
                    // under any other root, or an id with no matching row, falls through to the
                    // FileNotFoundException callback.
                    if (path.StartsWith(Images, StringComparison.OrdinalIgnoreCase))
                    {
                        var image = _ctx.Images.FirstOrDefault(i => i.Id == assetId);
                        if (image != null)
                        {
                            // Four sizes are built from the one Guid: a 75 by 75 _s image, a _t
                            // image scaled to fit 100 pixels, an _m image scaled to fit 240
                            // pixels, and the original.
                            var photoSizes = new PhotoSizeCollection();
                            var uri = UriRoot + "images/" + image.Guid;
                            var extension = image.Extension;
                            var w = image.Width;
                            var h = image.Height;

                            photoSizes.Add(new PhotoSize(75, 75, uri + "_s" + extension));

                            // Math.Min keeps the aspect ratio and fits the longer side: a 400 by
                            // 200 image has scale 0.25, giving 100 by 50. An image smaller than
                            // the box is enlarged, so 50 by 40 gives scale 2 and 100 by 80.
                            var scale = Math.Min(100.0 / w, 100.0 / h);
                            photoSizes.Add(new PhotoSize((int)Math.Round(w * scale), (int)Math.Round(h * scale), uri + "_t" + extension));

                            // For 400 by 200 the scale is min(0.6, 1.2) = 0.6, giving 240 by 120.
                            scale = Math.Min(240.0 / w, 240.0 / h);
                            photoSizes.Add(new PhotoSize((int)Math.Round(w * scale), (int)Math.Round(h * scale), uri + "_m" + extension));

                            photoSizes.Add(new PhotoSize(w, h, uri + extension));

                            // The as cast yields null when T is not compatible with FSPhoto, and
                            // that null is passed on as the result.
                            callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSPhoto(photoSizes) as T));
                            return;
                        }
                    }
                    else if (path.StartsWith(Cliparts, StringComparison.OrdinalIgnoreCase))
                    {
                        var clipart = _ctx.Cliparts.FirstOrDefault(i => i.Id == assetId);
                        if (clipart != null)
                        {
                            // The full clipart URL keeps the stored extension, unlike the .png
                            // thumbnail used in listings.
                            callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSClipart(UriRoot + "cliparts/" + clipart.Guid + clipart.Extension) as T));
                            return;
                        }
                    }
                    else if (path.StartsWith(Texts, StringComparison.OrdinalIgnoreCase))
                    {
                        var text = _ctx.Texts.FirstOrDefault(i => i.Id == assetId);
                        if (text != null)
                        {
                            // GetLocaleId and GetEnglishLocaleId sit inside the predicates here,
                            // so they run again for each locale checked; GetFile reads both ids
                            // once instead.
                            var locale = text.Locales.FirstOrDefault(l => l.LocaleId == GetLocaleId()) ?? text.Locales.FirstOrDefault(l => l.LocaleId == GetEnglishLocaleId()) ?? text.Locales.First();
                            // Title and content are stripped of # groups here; a null one stays
                            // null.
                            callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSText(RemoveSharpSymbols(locale.Title), RemoveSharpSymbols(locale.Content)) as T));
                            return;
                        }
                    }
                    else if (path.StartsWith(Templates, StringComparison.OrdinalIgnoreCase))
                    {
                        var template = _ctx.Templates.FirstOrDefault(i => i.Id == assetId);
                        if (template != null)
                        {
                            // The URL is modeles/ followed by the template Guid, with no extension
                            // appended.
                            callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSTemplate(UriRoot + "modeles/" + template.Guid) as T));
                            return;
                        }
                    }
                    else if (path.StartsWith(BlankTemplates, StringComparison.OrdinalIgnoreCase))
                    {
                        // The .pkl or .pkp extension was dropped when the id was read, so both
                        // entries of one paper kind resolve to the same DbPaperKind, built with
                        // false.
                        var template = _ctx.PaperKinds.FirstOrDefault(i => i.Id == assetId);
                        if (template != null)
                        {
                            callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSPaperKind(new DbPaperKind(template, false)) as T));
                            return;
                        }
                    }
            }
            // Reached when the path has no separator, matches no handled root, or names a missing
            // record.
            callback(this, new FileSystemResultEventArgs<T>(new FileNotFoundException(path), false, userState));
        }

        /// <summary>
        /// Gets a photo synchronously from the specified virtual path.
        /// </summary>
        /// <typeparam name="T">The type of file to get.</typeparam>
        /// <param name="path">The path to the photo.</param>
        public override FileSystemResult<T> GetFile<T>(string path)
        {
            // Uses the same id parsing and URL building as GetFileAsync, but returns a
            // FileSystemResult instead of calling back, and also resolves paths under the papers
            // root.
            var localeId = GetLocaleId();
            var englishLocaleId = GetEnglishLocaleId();

            var index = path.LastIndexOf(FileSystem.DirectorySeparator);
            if (index != -1)
            {
                int assetId = int.Parse(Path.GetFileNameWithoutExtension(path.Substring(index + 1)));
                // StartsWith without a comparison argument is case-sensitive and culture-aware,
                // unlike the OrdinalIgnoreCase checks in GetFileAsync.
                if (path.StartsWith(Images))
                {
                    var image = _ctx.Images.FirstOrDefault(i => i.Id == assetId);
                    if (image != null)
                    {
                        var photoSizes = new PhotoSizeCollection();
                        var uri = UriRoot + "images/" + image.Guid;
                        var extension = image.Extension;
                        var w = image.Width;
                        var h = image.Height;

                        // The 75 by 75 size is fixed whatever the image's aspect ratio; only the
                        // _t and _m sizes are scaled from the stored width and height.
                        photoSizes.Add(new PhotoSize(75, 75, uri + "_s" + extension));

                        var scale = Math.Min(100.0 / w, 100.0 / h);
                        photoSizes.Add(new PhotoSize((int)Math.Round(w * scale), (int)Math.Round(h * scale), uri + "_t" + extension));

                        scale = Math.Min(240.0 / w, 240.0 / h);
                        photoSizes.Add(new PhotoSize((int)Math.Round(w * scale), (int)Math.Round(h * scale), uri + "_m" + extension));

                        photoSizes.Add(new PhotoSize(w, h, uri + extension));

                        return new FileSystemResult<T>(null, new FSPhoto(photoSizes) as T);
                    }
                }
                else if (path.StartsWith(Cliparts))
                {
                    var clipart = _ctx.Cliparts.FirstOrDefault(i => i.Id == assetId);
                    if (clipart != null)
                    {
                        return new FileSystemResult<T>(null, new FSClipart(UriRoot + "cliparts/" + clipart.Guid + clipart.Extension) as T);
                    }
                }
                else if (path.StartsWith(Texts))
                {
                    var text = _ctx.Texts.FirstOrDefault(i => i.Id == assetId);
                    if (text != null)
                    {
                        // Uses the two ids read at the top, falling back from the UI language to
                        // English to the first locale.
                        var locale = text.Locales.FirstOrDefault(l => l.LocaleId == localeId) ?? text.Locales.FirstOrDefault(l => l.LocaleId == englishLocaleId) ?? text.Locales.First();
                        var title = RemoveSharpSymbols(locale.Title);
                        var content = RemoveSharpSymbols(locale.Content);

                        return new FileSystemResult<T>(null, new FSText(title, content) as T);
                    }
                }
                else if (path.StartsWith(Templates))
                {
                    var template = _ctx.Templates.FirstOrDefault(i => i.Id == assetId);
                    if (template != null)
                    {
                        return new FileSystemResult<T>(null, new FSTemplate(UriRoot + "modeles/" + template.Guid) as T);
                    }
                }
                else if (path.StartsWith(BlankTemplates))
                {
                    var template = _ctx.PaperKinds.FirstOrDefault(i => i.Id == assetId);
                    if (template != null)
                    {
                        return new FileSystemResult<T>(null, new FSPaperKind(new DbPaperKind(template, false)) as T);
                    }
                }
                else if (path.StartsWith(Papers))
                {
                    var paper = _ctx.Papers.FirstOrDefault(i => i.Id == assetId);
                    if (paper != null)
                    {
                        // The UI locale id is passed to DbPaper along with the paper record.
                        return new FileSystemResult<T>(null, new FSPaper(new DbPaper(paper, localeId)) as T);
                    }
                }
            }
            // Returned for a path with no separator, an unmatched root, or a missing record.
            return new FileSystemResult<T>(new FileNotFoundException(path));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns null for a null or empty path or for one with no separator; otherwise it parses
        /// the last segment. int.Parse throws FormatException when that segment is not a whole
        /// number.
        /// </summary>
        private int? GetParentId(string path)
        {
            int? parentId = default(int?);
            if (!string.IsNullOrEmpty(path))
            {
                var pos = path.LastIndexOf(FileSystem.DirectorySeparator);
                if (pos != -1)
                {
                    parentId = int.Parse(path.Substring(pos + 1));
                }
            }
            return parentId;
        }

        /// <summary>
        /// Returns an empty string whatever the id, so display names built with it start directly
        /// with the localized name.
        /// </summary>
        private string PrependId(int id)
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string whatever the counts, so the Count() arguments that callers pass
        /// add nothing to display names.
        /// </summary>
        private string AppendCount(int directoryCount, int fileCount)
        {
            return string.Empty;
        }

        /// <summary>
        /// Splits a name at its first '(' onto two lines, trimming the part before it: A4 (210 x
        /// 297) becomes A4, a newline, then (210 x 297). Names without '(' come back unchanged.
        /// </summary>
        private string FixPaperKindName(string name)
        {
            int index = name.IndexOf('(');
            if (index != -1)
            {
                return name.Substring(0, index).Trim() + Environment.NewLine + name.Substring(index);
            }
            return name;
        }

        /// <summary>
        /// Keeps only the language part of the UI culture name, so fr-CA gives fr, and looks that
        /// up by Name in Locales; if no row matches, the row named en is used instead.
        /// </summary>
        private int GetLocaleId()
        {
            var culture = System.Globalization.CultureInfo.CurrentUICulture.Name;
            if (culture.Contains('-')) culture = culture.Substring(0, culture.IndexOf('-'));
            var locale = _ctx.Locales.FirstOrDefault(l => l.Name == culture);
            if (locale == null)
            {
                locale = _ctx.Locales.FirstOrDefault(l => l.Name == "en");
            }
            return locale.Id;
        }

        /// <summary>
        /// Looks up the row named en; its id is the middle step of every locale fallback chain in
        /// this class.
        /// </summary>
        private int GetEnglishLocaleId()
        {
            var locale = _ctx.Locales.FirstOrDefault(l => l.Name == "en");
            return locale.Id;
        }

        /// <summary>
        /// Strip #included text# where the actual choice is the first text that is not null or empty
        /// </summary>
        /// <param name="text">Text to be stripped</param>
        /// <returns>Cleaned up text</returns>
        private string RemoveSharpSymbols(string text)
        {
            if (text == null)
            {
                return null;
            }

            // Each pass takes one group of five '#' marks holding four alternatives and keeps the
            // first one that is not empty. For example, "Hi #Sir#Madam###!" gives "Hi Sir!". The
            // loop repeats until fewer than five '#' are left; those stay in the text.
            var i = text.IndexOf('#');
            while (i != -1)
            {
                // When no second '#' exists, i2 is -1 and the following searches restart at index
                // 0. They find a '#' again, so nothing throws, and the check below ends the loop.
                var i2 = text.IndexOf('#', i + 1);
                var i3 = text.IndexOf('#', i2 + 1);
                var i4 = text.IndexOf('#', i3 + 1);
                var i5 = text.IndexOf('#', i4 + 1);
                if (i2 == -1 || i3 == -1 || i4 == -1 || i5 == -1) break;

                // The four alternatives are the texts between consecutive marks; any of them is
                // empty when two marks are adjacent.
                var strings = new[] { text.Substring(i + 1, i2 - i - 1), text.Substring(i2 + 1, i3 - i2 - 1), text.Substring(i3 + 1, i4 - i3 - 1), text.Substring(i4 + 1, i5 - i4 - 1) };
                var y = 0;

                for (y = 0; y < 4; y++)
                {
                    if (!string.IsNullOrEmpty(strings[y])) break;
                }

                // The whole group, from the first mark through the fifth, is replaced by the
                // chosen alternative. That alternative holds no '#', so each pass removes exactly
                // five marks and the loop always ends.
                text = string.Format("{0}{1}{2}", text.Substring(0, i), strings[y], text.Substring(i5 + 1));

                // Rescanning from the beginning means groups are always counted from the first
                // remaining '#'.
                i = text.IndexOf('#');
            }

            return text;
        }

        #endregion
    }
}
