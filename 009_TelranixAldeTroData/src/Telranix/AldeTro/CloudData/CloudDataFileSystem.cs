/*
 * Serves a browsable tree of images, cliparts, texts, paper kinds, papers and templates to the
 * FileSystem base class. Paths are category ids, and file names are asset ids. The constructor
 * fills eight public lists from zipped DataContract catalogs, either through files saved under a
 * local "data" folder or straight from memory. Listing and lookups need those lists filled first;
 * texts and locales alone are read through the DataEntities context instead.
 * GetFileSystemEntriesAsync turns a path into directories for child categories and entries for
 * assets. GetFile and GetFileAsync parse an entry's numeric file name back into an object carrying
 * URLs built on the shared root setting.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.AldeTro.Data;
using Telranix.AldeTro.Data.Properties;
using Telranix.Core;
using ICSharpCode.SharpZipLib.Zip;
using BeldeLor.Services.Contracts;

namespace Telranix.AldeTro.CloudData {
    /// <summary>
    /// Cette sous-classe de la classe FileSystem permet la récupération des données passant par cette classe
    /// et de ses descendants à partir d'un groupe de fichiers téléchargée depuis le cloud.
    /// </summary>
    public class CloudDataFileSystem : FileSystem {
        /// <summary>
        /// Static, so these two icons are created once for the class and shared by every instance;
        /// PaperKindIcon marks the ".pkl" and ".pkp" entries and TemplateIcon the ".pptx" entries.
        /// </summary>
        private static readonly ImageSource PaperKindIcon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/blueprint.png", UriKind.Relative));
        private static readonly ImageSource TemplateIcon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/document-text-image.png", UriKind.Relative));

        // The storage server (storage.example) is reached through a setting that points at this machine.
        private static string _containerUrl { get { return Settings.Default.CloudContainerUrl; } }

        // C'est crade, mais bon
        private const string _imageFolder = "images";
        /// <summary>
        /// Folder names used both on the container and under the local data folder;
        /// DownloadEverything, GetLocalPath and the in-memory loader all join them with a file
        /// name, and the images and cliparts root directories reuse the first two as their Path.
        /// </summary>
        private const string _clipartFolder = "cliparts";
        private const string _templateFolder = "modeles";
        private const string _paperFolder = "papers";
        /// <summary>
        /// The same categories file name exists in each of the four folders, so only the folder
        /// tells which category tree a file holds.
        /// </summary>
        private const string _categoriesFile = "categories.data.alt.zip";

        //C'Est encore plus crade
        private const string _localFolder = "data";

        /// <summary>
        /// Prefix of every asset and thumbnail URL, read from settings on each access; it is joined
        /// directly to text such as "images/", so the setting itself must end with a separator.
        /// </summary>
        private static string UriRoot { get { return Settings.Default.CloudSharedUrl; } }
        /// <summary>
        /// Path prefixes that choose a branch in listing and lookup, and the Path of their root
        /// directories; "paperkinds" does not start with "papers", so those two branches never
        /// capture each other's paths.
        /// </summary>
        private const string Templates = "templates";
        private const string BlankTemplates = "paperkinds";
        private const string Images = "images";
        private const string Cliparts = "cliparts";
        private const string Papers = "papers";
        private const string Texts = "texts";

        /// <summary>
        /// Created in the constructor and used only for texts and locales; the downloaded lists
        /// cover every other kind of asset.
        /// </summary>
        private DataEntities _ctx;

        /// <summary>
        /// Only reads the setting; any exception while reading it yields false instead of reaching
        /// the caller.
        /// </summary>
        public static bool IsAvailable {
            get {

                try {
                    return Settings.Default.DBFromCloud;
                }
                catch (Exception) {
                    return false;
                }
            }
        }

        /// <summary>
        /// Filled once by the constructor through AddRange, which appends, and read by every
        /// listing and lookup except texts; being public and mutable, changes made by outside code
        /// are seen by later calls.
        /// </summary>
        public List<CategoryDTO> AllImageCategories = new List<CategoryDTO>();
        public List<ImageResponseDTO> AllImages = new List<ImageResponseDTO>();
        public List<CategoryDTO> AllClipartCategories = new List<CategoryDTO>();
        public List<ClipartResponseDTO> AllCliparts = new List<ClipartResponseDTO>();
        public List<CategoryDTO> AllPaperKindCategories = new List<CategoryDTO>();
        public List<PaperKindDTO> AllPaperKinds = new List<PaperKindDTO>();
        public List<CategoryDTO> AllTemplateCategories = new List<CategoryDTO>();
        public List<ModeleDTO> AllTemplates = new List<ModeleDTO>();





        /// <summary>
        /// All downloading and parsing happens synchronously here, so the object is usable only
        /// once the constructor returns, and any network, file or deserialization exception
        /// propagates out of it; a null or empty connection string selects the context's default
        /// constructor.
        /// </summary>
        public CloudDataFileSystem(int productId, bool inMemory = false, string connectionString = null) {
            _ctx = !string.IsNullOrEmpty(connectionString) ? new DataEntities(connectionString) : new DataEntities();
            // NoTracking makes the context hand back entities from these sets without keeping them
            // in its change tracker, so repeated reads do not pile up in the context.
            _ctx.TemplateCategories.MergeOption = MergeOption.NoTracking;
            _ctx.TemplateCategoryLocales.MergeOption = MergeOption.NoTracking;
            _ctx.PaperKinds.MergeOption = MergeOption.NoTracking;
            _ctx.Templates.MergeOption = MergeOption.NoTracking;
            _ctx.PaperKindLocales.MergeOption = MergeOption.NoTracking;
            // Both paths fill the same lists in the same order; inMemory skips the disk copy,
            // while the other path writes every file under the data folder first and then reads it
            // back.
            if (inMemory) {
                DownloadAndLoadEverythingInMemory();
            }
            else {
                DownloadEverything();
                LoadEverything();
            }
        }




        /// <summary>
        /// An empty path yields the six root directories; otherwise the leading name picks a branch
        /// and the last segment gives the category id. A path matching no branch gives an empty
        /// collection. The callback is called exactly once, on the calling thread, before the
        /// method returns.
        /// </summary>
        public override void GetFileSystemEntriesAsync(string path, Regex searchPattern, SearchFlags searchFlags,
                                                       object userState, FileSystemResultEventHandler<FileSystemEntryCollection> callback) {
            var result = new FileSystemEntryCollection();
            // With OnlyFiles set, category directories that lead to nothing visible are dropped
            // from the images, cliparts and texts listings.
            var onlyFiles = (searchFlags & SearchFlags.OnlyFiles) != 0;

            if (!string.IsNullOrEmpty(path)) {
                // Child paths are built as this path plus the separator plus an id, so listing a
                // child path later lets GetParentId recover that id.
                var dirPath = (path + DirectorySeparator);
                // For "images" alone there is no separator, so the id is null and top-level
                // categories are listed; for "images" followed by the separator and "12",
                // categories whose ParentId is 12 are listed, along with the images of category
                // 12.
                var parentId = GetParentId(path);

                if (path.StartsWith("images", StringComparison.OrdinalIgnoreCase)) {
                    var categories = parentId == null
                        ? AllImageCategories.Where(x => x.ParentId == null)
                        : AllImageCategories.Where(c => c.ParentId == parentId);

                    // Only categories accepted by DTOHelper.IsVisible become directories;
                    // invisible ones are left out together with everything under them.
                    foreach (var category in categories.Where(x => DTOHelper.IsVisible(x))) {
                        var childrenCategories = GetCategoryChildren(category, AllImageCategories);
                        var photosInCategory = GetImageInCategory(category);

                        // A category is kept when it has at least one visible direct child
                        // category or at least one non-hidden image of its own; deeper levels are
                        // not examined.
                        if (onlyFiles && !childrenCategories.Any(x => DTOHelper.IsVisible(x)) && !photosInCategory.Any(x => !x.IsHidden))
                            continue;

                        var name = category.NameFR;
                        // Top-level names lose their first two characters through Substring(2),
                        // while nested names are shown whole; PrependId and AppendCount both
                        // return empty strings, so the display name is the name alone.
                        var displayName = category.ParentId == null
                                            ? PrependId(category.Id) + name.Substring(2) + AppendCount(childrenCategories.Count(), photosInCategory.Count())
                                              : PrependId(category.Id) + name + AppendCount(childrenCategories.Count(), photosInCategory.Count());
                        result.Add(new FileSystemDirectory {
                                                               Path = dirPath + category.Id,
                                                               Name = category.Id.ToString(),
                                                               DisplayName = displayName
                                                           });
                    }
                    // Files appear only inside a category, and only when the flags ask for neither
                    // directories alone nor top-level directories alone.
                    if (parentId != null && (searchFlags & (SearchFlags.OnlyDirectories | SearchFlags.OnlyTopLevelDirectories)) == 0) {
                        // An unknown id finds no category here, so the listing then holds only the
                        // directories found above.
                        var category = AllImageCategories.FirstOrDefault(c => c.Id == parentId.Value);
                        if (category != null) {
                            var photos = GetImageInCategory(category);
                            foreach (var photo in photos.Where(x => !x.IsHidden)) {
                                var fileExt = Path.GetExtension(photo.Name);
                                // The thumbnail joins the base of OnlineName with "_t" and the
                                // extension of Name: Name "sea.jpg" with OnlineName "k7.png" gives
                                // UriRoot + "images/k7_t.jpg".
                                result.Add(new ImageFileSystemEntry { Path = dirPath + photo.Id + fileExt,
                                                                      Name = photo.Id + fileExt,
                                                                      DisplayName = PrependId(photo.Id) + photo.Name,
                                                                      Width = photo.Width,
                                                                      Height = photo.Height,
                                                                      Copyright = photo.CopyrightDescription,
                                                                      Thumbnail = new OnlineFileSystemThumbnail(new Uri(UriRoot + "images/" + Path.GetFileNameWithoutExtension(photo.OnlineName) + "_t" + fileExt))});
                            }
                        }
                    }
                }
                else if (path.StartsWith("cliparts", StringComparison.OrdinalIgnoreCase)) {
                    // Visibility is filtered inside the query here rather than in the loop as for
                    // images; the set of categories listed is the same either way.
                    var categories = parentId == null
                        ? AllClipartCategories.Where(x => x.ParentId == null && DTOHelper.IsVisible(x))
                        : AllClipartCategories.Where(c => c.ParentId == parentId && DTOHelper.IsVisible(c));

                    foreach (var category in categories) {
                        var cliptArtsCategories = GetClipartInCategory(category);
                        var childrenCategories = GetCategoryChildren(category, AllClipartCategories);

                        // The same keep rule as images: a visible child category or a non-hidden
                        // clipart directly in this category.
                        if (onlyFiles && !childrenCategories.Any(x => DTOHelper.IsVisible(x)) && !cliptArtsCategories.Any(x => !x.IsHidden))
                            continue;

                        var name = category.NameFR;
                        result.Add(new FileSystemDirectory { Path = dirPath + category.Id,
                                                             Name = category.Id.ToString(),
                                                             DisplayName = PrependId(category.Id) + name + AppendCount(childrenCategories.Count(), cliptArtsCategories.Count()) });
                    }
                    if (parentId != null && (searchFlags & (SearchFlags.OnlyDirectories | SearchFlags.OnlyTopLevelDirectories)) == 0) {
                        var category = AllClipartCategories.FirstOrDefault(c => c.Id == parentId.Value);
                        if (category != null) {
                            var cliptArts = GetClipartInCategory(category);
                            // Clipart thumbnails are always a ".png" named after OnlineName
                            // without its extension: OnlineName "x.svg" gives UriRoot +
                            // "cliparts/x.png".
                            foreach (var photo in cliptArts.Where(x => !x.IsHidden)) {
                                var fileExt = Path.GetExtension(photo.Name);
                                result.Add(new ImageFileSystemEntry { Path = dirPath + photo.Id + fileExt,
                                                                      Name = photo.Id + fileExt,
                                                                      DisplayName = PrependId(photo.Id) + photo.Name,
                                                                      Width = photo.Width,
                                                                      Height = photo.Height,
                                                                      Copyright = photo.CopyrightDescription,
                                                                      Thumbnail = new OnlineFileSystemThumbnail(new Uri(UriRoot + "cliparts/" + Path.GetFileNameWithoutExtension(photo.OnlineName) + ".png"))});
                            }
                        }
                    }
                }
                else if (path.StartsWith(Texts, StringComparison.OrdinalIgnoreCase)) {
                    // Texts come from the database rather than from a downloaded catalog,
                    // localized through the id of the current UI language.
                    var localeId = GetLocaleId();
                    var categories = parentId != null
                                         ? _ctx.TextCategories.Where(c => c.ParentId == parentId)
                                         : _ctx.TextCategories.Where(c => c.ParentId == null);

                    // Hidden categories are skipped; with OnlyFiles, a category also needs a
                    // non-hidden child category or at least one text of its own.
                    foreach (var category in categories.Where(c => !c.IsHidden)) {
                        // Filtrage des dossier vide
                        if (onlyFiles && !category.Children.Any(x => !x.IsHidden) && !category.Texts.Any())
                            continue;

                        var name = category.Locales.First().Name;
                        // The category name uses the locale of the UI language and falls back to
                        // the category's first locale.
                        var locale = category.Locales.FirstOrDefault(l => l.LocaleId == localeId) ?? category.Locales.First();
                        if (locale != null) {
                            result.Add(new FileSystemDirectory { Path = dirPath + category.Id,
                                                                 Name = category.Id.ToString(),
                                                                 DisplayName = PrependId(category.Id) + locale.Name + AppendCount(category.Children.Count(), category.Texts.Count()) });
                        }

                    }

                    // Same flag rule as images: files are listed only inside a category and only
                    // when directories are not requested alone.
                    if (parentId != null && (searchFlags & (SearchFlags.OnlyDirectories | SearchFlags.OnlyTopLevelDirectories)) == 0) {
                        var category = _ctx.TextCategories.FirstOrDefault(c => c.Id == parentId.Value);
                        if (category != null) {
                            foreach (var text in category.Texts) {
                                // Texts have no fallback: a text lacking a locale for the current
                                // language is not listed at all.
                                var locale = text.Locales.FirstOrDefault(l => l.LocaleId == localeId);
                                if (locale != null) {
                                    var title = locale.Title ?? string.Empty;
                                    var content = locale.Content ?? string.Empty;
                                    // si le titre existe, on ajoute \n entre le titre et le contenu
                                    var fileSystemTextContent = RemoveSharpSymbols(title);
                                    // The newline is added only when both cleaned parts are
                                    // non-empty: title "Hi" with content "" gives "Hi", while
                                    // title "Hi" with content "There" gives "Hi", a newline, then
                                    // "There".
                                    if (fileSystemTextContent.Length > 0 && content.Length > 0)
                                        fileSystemTextContent += Environment.NewLine;
                                    fileSystemTextContent += RemoveSharpSymbols(content);
                                    // DisplayName carries the '#'-cleaned text, while Text keeps
                                    // the raw title and content with a newline between them even
                                    // when one of them is empty.
                                    result.Add(new TextFileSystemEntry {
                                        Path = dirPath + text.Id + ".txt",
                                        Name = text.Id + ".txt",
                                        DisplayName = PrependId(text.Id) + fileSystemTextContent,

                                        Thumbnail = new RichTextFileSystemThumbnail(title, content),
                                        Text = title + Environment.NewLine + content
                                    });
                                }
                            }
                        }
                    }
                }
                else if (path.StartsWith("papers", StringComparison.OrdinalIgnoreCase)) {
                    // Papers are listed only as category directories; no file entries are produced
                    // in this branch.
                    var categories = parentId == null
                        ? AllPaperKindCategories.Where(x => x.ParentId == null && DTOHelper.IsVisible(x))
                        : AllPaperKindCategories.Where(c => c.ParentId == parentId && DTOHelper.IsVisible(c));

                    foreach (var category in categories) {
                        var name = category.NameFR;
                        result.Add(new FileSystemDirectory { Path = dirPath + category.Id,
                                                             Name = category.Id.ToString(),
                                                             DisplayName = PrependId(category.Id) + name
                                                                           + AppendCount(GetCategoryChildren(category, AllPaperKindCategories).Count(),
                                                                                         GetPaperKindInCategory(category).Sum(x => x.Papers.Count)) });
                    }
                }
                else if (path.StartsWith(Templates, StringComparison.OrdinalIgnoreCase)) {
                    // Template categories are filtered for visibility, and the count passed for
                    // each is the number of templates in it.
                    var categories = parentId == null
                        ? AllTemplateCategories.Where(x => x.ParentId == null && DTOHelper.IsVisible(x))
                        : AllTemplateCategories.Where(c => c.ParentId == parentId && DTOHelper.IsVisible(c));

                    foreach (var category in categories) {
                        var templates = GetTemplateInCategory(category);

                        var name = category.NameFR;
                        result.Add(new FileSystemDirectory { Path = dirPath + category.Id,
                                                             Name = category.Id.ToString(),
                                                             DisplayName = PrependId(category.Id) + name
                                                                           + AppendCount(GetCategoryChildren(category, AllTemplateCategories).Count(), templates.Count) });
                    }
                    if (parentId != null && (searchFlags & (SearchFlags.OnlyDirectories | SearchFlags.OnlyTopLevelDirectories)) == 0) {
                        // First requires parentId to name an existing template category; an
                        // unknown id throws InvalidOperationException instead of returning an
                        // empty listing.
                        var category = AllTemplateCategories.First(c => c.Id == parentId.Value);

                        // Libération du pool de threads d'attente du générateur des miniatures
                        TemplateThumbnail.AsyncLoader.ClearWorkItem();
                        // Templates are listed only in categories with no child category at all,
                        // so a category holding both children and templates shows its children
                        // alone.
                        if (!CategoryHasAnyChild(category, AllTemplateCategories)) {
                            var templates = GetTemplateInCategory(category);
                            foreach (var template in templates) {
                                // Each template becomes a ".pptx" entry with an empty display
                                // name; its thumbnail URL is UriRoot + "modeles/thumbs/" +
                                // OnlineName + "_0.png", so OnlineName "t42" gives
                                // "modeles/thumbs/t42_0.png".
                                var content = new FileSystemEntry { Path = dirPath + template.Id + ".pptx",
                                                                    Name = template.Id + ".pptx",
                                                                    DisplayName = string.Empty,
                                                                    Icon = TemplateIcon,
                                                                    Thumbnail = new CloudTemplateThumbnail(template, new Uri(UriRoot + "modeles/thumbs/" + template.OnlineName + "_0.png"), this)
                                                                };
                                result.Add(content);
                            }
                        }

                    }
                }
                else if (path.StartsWith(BlankTemplates, StringComparison.OrdinalIgnoreCase)) {
                    // At the top level only categories are listed; inside a category only its
                    // paper kinds are listed, and subcategories are not shown.
                    var categories = parentId == null
                        ? AllPaperKindCategories.Where(x => x.ParentId == null && DTOHelper.IsVisible(x))
                        : AllPaperKindCategories.Where(c => c.ParentId == parentId && DTOHelper.IsVisible(c));

                    if (parentId == null) {
                        foreach (var category in categories) {
                            var name = category.NameFR;
                            result.Add(new FileSystemDirectory { Path = dirPath + category.Id,
                                                                 Name = category.Id.ToString(),
                                                                 DisplayName = PrependId(category.Id) + name
                                                                               + AppendCount(GetCategoryChildren(category, AllPaperKindCategories).Count(),
                                                                                             GetPaperKindInCategory(category).Count()) });
                        }
                    }
                    if (parentId != null && (searchFlags & (SearchFlags.OnlyDirectories | SearchFlags.OnlyTopLevelDirectories)) == 0) {
                        // As for templates, First throws when parentId names no paper-kind
                        // category.
                        var category = AllPaperKindCategories.First(c => c.Id == parentId.Value);
                        var paperKindInCategory = GetPaperKindInCategory(category);
                        foreach (var pKind in paperKindInCategory) {
                            // A paper kind is listed only when at least one of its papers is
                            // available.
                            if (pKind.Papers.Any(p => p.IsAvailable)) {
                                // The orientation suffix is added only when a kind allows both
                                // orientations; a kind allowing only one gets a single entry under
                                // its plain name.
                                var canBothOrientations = pKind.CanPortrait && pKind.CanLandscape;

                                // Landscape gets the ".pkl" file name and true for the thumbnail;
                                // portrait below gets ".pkp" and false. A kind allowing both
                                // therefore gives two entries with the same id, and GetFile
                                // resolves both to that one paper kind.
                                if (pKind.CanLandscape) {
                                    var displayNameSuffixLandscape = " (" + StringTable.Landscape + ")";
                                    result.Add(new FileSystemEntry {
                                        Path = dirPath + pKind.Id + ".pkl",
                                        Name = pKind.Id + ".pkl",
                                        DisplayName = PrependId(pKind.Id) + FixPaperKindName(pKind.Name)
                                                      + (canBothOrientations ? displayNameSuffixLandscape : string.Empty),
                                        Icon = PaperKindIcon,
                                        Thumbnail = new CloudPaperKindThumbnail(pKind, true, this)
                                    });
                                }
                                if (pKind.CanPortrait) {
                                    var displayNameSuffixPortrait = " (" + StringTable.Portrait + ")";
                                    result.Add(new FileSystemEntry {
                                        Path = dirPath + pKind.Id + ".pkp",
                                        Name = pKind.Id + ".pkp",
                                        DisplayName = PrependId(pKind.Id) + FixPaperKindName(pKind.Name)
                                                      + (canBothOrientations ? displayNameSuffixPortrait : string.Empty),
                                        Icon = PaperKindIcon,
                                        Thumbnail = new CloudPaperKindThumbnail(pKind, false, this)
                                    });
                                }
                            }
                        }
                    }
                }
            }
            else // Racine
			{

				// Each root Path is the bare prefix with no separator, so listing it yields a null
				// parentId and the top-level categories; the icons are created anew on every root
				// listing.
				result.Add(new FileSystemDirectory { Path = _imageFolder, Name = StringTable.DatabaseFileSystem_Images, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/images.png", UriKind.Relative)) });
				result.Add(new FileSystemDirectory { Path = _clipartFolder, Name = StringTable.DatabaseFileSystem_Cliparts, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/sports.png", UriKind.Relative)) });
				result.Add(new FileSystemDirectory { Path = Texts, Name = StringTable.DatabaseFileSystem_Texts, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/scripts-text.png", UriKind.Relative)) });
				result.Add(new FileSystemDirectory { Path = Papers, Name = StringTable.DatabaseFileSystem_Papers, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/documents.png", UriKind.Relative)) });
                result.Add(new FileSystemDirectory { Path = Templates, Name = StringTable.DatabaseFileSystem_Templates, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/documents-text.png", UriKind.Relative)) });
                result.Add(new FileSystemDirectory { Path = BlankTemplates, Name = StringTable.DatabaseFileSystem_BlankTemplates, Icon = new BitmapImage(new Uri("/Telranix.AldeTro.Data;component/Images/icons-16/blueprints.png", UriKind.Relative)) });
            }
            // The result carries no exception, so an empty listing looks like an ordinary success
            // to the caller.
            callback(this, new FileSystemResultEventArgs<FileSystemEntryCollection>(null, false, userState, result));
        }

        /// <summary>
        /// Reduces the UI culture to its language part, so "fr-CA" gives "fr" and a neutral "fr"
        /// stays as it is; when no locale has that name, the "en" locale is used.
        /// </summary>
        private int GetLocaleId() {
            var culture = CultureInfo.CurrentUICulture.Name;
            if (culture.Contains('-')) {
                culture = culture.Substring(0, culture.IndexOf('-'));
            }
            var locale = _ctx.Locales.FirstOrDefault(l => l.Name == culture) ?? _ctx.Locales.FirstOrDefault(l => l.Name == "en");
            return locale.Id;
        }

        /// <summary>
        /// Mirrors GetFile but answers through the callback; it handles images, cliparts, texts,
        /// templates and paper kinds, and any other path, or an id with no match, reaches the
        /// not-found call at the end.
        /// </summary>
        public override void GetFileAsync<T>(string path, object userState, FileSystemResultEventHandler<T> callback) {
            // The asset id is the last segment without its extension: a path ending in "12.jpg"
            // gives 12, and both "5.pkl" and "5.pkp" give 5. A path without a separator goes
            // straight to not found, and int.Parse throws on a non-numeric name.
            var index = path.LastIndexOf(DirectorySeparator);
            if (index != -1) {
                var assetId = int.Parse(Path.GetFileNameWithoutExtension(path.Substring(index + 1)));
                if (path.StartsWith("images", StringComparison.OrdinalIgnoreCase)) {
                    var image = AllImages.FirstOrDefault(i => i.Id == assetId);
                    if (image != null) {
                        PhotoSizeCollection photoSizes = new PhotoSizeCollection();
                        String rootUri = UriRoot + "images/" + Path.GetFileNameWithoutExtension(image.OnlineName);
                        String ext = Path.GetExtension(image.Name);
                        int width = image.Width;
                        int height = image.Height;

                        // Four sizes are built from one base URL: a fixed 75 by 75 "_s", a "_t"
                        // bounded by 100, a "_m" bounded by 240, and the original size with no
                        // suffix.
                        photoSizes.Add(new PhotoSize(75, 75, rootUri + "_s" + ext));
                        // The width is scaled by the smaller ratio, so 400 by 200 gives min(0.25,
                        // 0.5) and a size of 100, while 200 by 400 gives min(0.5, 0.25) and a size
                        // of 50; the same number fills both dimensions of the PhotoSize.
                        int scaledSize = (int)Math.Round(width * Math.Min(100.0 / width, 100.0 / height));
                        photoSizes.Add(new PhotoSize(scaledSize, scaledSize, rootUri + "_t" + ext));
                        scaledSize = (int)Math.Round(width * Math.Min(240.0 / width, 240.0 / height));
                        photoSizes.Add(new PhotoSize(scaledSize, scaledSize, rootUri + "_m" + ext));
                        photoSizes.Add(new PhotoSize(width, height, rootUri + ext));

                        // The "as T" cast gives null when T cannot hold an FSPhoto, and the
                        // callback then receives a null value without any error.
                        callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSPhoto(photoSizes) as T));
                        return;
                    }
                }
                else if (path.StartsWith("cliparts", StringComparison.OrdinalIgnoreCase)) {
                    var cliparts = AllCliparts.FirstOrDefault(i => i.Id == assetId);
                    if (cliparts != null) {
                        callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSClipart(UriRoot + "cliparts/" + cliparts.OnlineName) as T));
                        return;
                    }
                }
                else if (path.StartsWith(Texts, StringComparison.OrdinalIgnoreCase)) {
                    var text = _ctx.Texts.FirstOrDefault(i => i.Id == assetId);
                    if (text != null) {
                        // GetLocaleId sits inside the predicate, so it runs once for each locale
                        // examined, and each run queries the Locales set again.
                        var locale = text.Locales.FirstOrDefault(l => l.LocaleId == GetLocaleId());
                        callback(this, new FileSystemResultEventArgs<T>(null, false, userState,
                                                                        new FSText(RemoveSharpSymbols(locale.Title),
                                                                                   RemoveSharpSymbols(locale.Content)) as T));
                        return;
                    }
                }
                else if (path.StartsWith(Templates, StringComparison.OrdinalIgnoreCase)) {
                    var template = AllTemplates.FirstOrDefault(i => i.Id == assetId);
                    if (template != null) {
                        callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSTemplate(UriRoot + "modeles/" + template.OnlineName) as T));
                        return;
                    }
                }
                else if (path.StartsWith(BlankTemplates, StringComparison.OrdinalIgnoreCase)) {
                    var paperKind = AllPaperKinds.FirstOrDefault(i => i.Id == assetId);
                    if (paperKind != null) {
                        callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSPaperKind(new DbPaperKind(paperKind, false)) as T));
                        return;
                    }
                }
            }
            // Unmatched paths and ids report a FileNotFoundException carrying the path, instead of
            // throwing it.
            callback(this, new FileSystemResultEventArgs<T>(new FileNotFoundException(path), false, userState));
        }

        /// <summary>
        /// The synchronous counterpart differs from GetFileAsync in three ways: its prefix tests
        /// use the one-argument StartsWith, which is case-sensitive and culture-based; texts take
        /// their first locale rather than the UI language; and it also resolves individual papers.
        /// </summary>
        public override FileSystemResult<T> GetFile<T>(string path) {
            var index = path.LastIndexOf(DirectorySeparator);
            if (index != -1) {
                var assetId = int.Parse(Path.GetFileNameWithoutExtension(path.Substring(index + 1)));
                if (path.StartsWith("images")) {
                    var image = AllImages.FirstOrDefault(i => i.Id == assetId);
                    if (image != null) {
                        PhotoSizeCollection photoSizes = new PhotoSizeCollection();
                        String rootUri = UriRoot + "images/" + Path.GetFileNameWithoutExtension(image.OnlineName);
                        String ext = Path.GetExtension(image.Name);
                        int width = image.Width;
                        int height = image.Height;

                        photoSizes.Add(new PhotoSize(75, 75, rootUri + "_s" + ext));
                        int scaledSize = (int)Math.Round(width * Math.Min(100.0 / width, 100.0 / height));
                        photoSizes.Add(new PhotoSize(scaledSize, scaledSize, rootUri + "_t" + ext));
                        scaledSize = (int)Math.Round(width * Math.Min(240.0 / width, 240.0 / height));
                        photoSizes.Add(new PhotoSize(scaledSize, scaledSize, rootUri + "_m" + ext));
                        photoSizes.Add(new PhotoSize(width, height, rootUri + ext));

                        return new FileSystemResult<T>(null, new FSPhoto(photoSizes) as T);
                    }
                }
                else if (path.StartsWith("cliparts")) {
                    var cliparts = AllCliparts.FirstOrDefault(i => i.Id == assetId);
                    if (cliparts != null) {
                        return new FileSystemResult<T>(null, new FSClipart(UriRoot + "cliparts/" + cliparts.OnlineName) as T);
                    }
                }
                else if (path.StartsWith(Texts)) {
                    var text = _ctx.Texts.FirstOrDefault(i => i.Id == assetId);
                    if (text != null) {
                        // The first locale is used whatever the UI language, so the text may come
                        // back in another language than the one GetFileAsync would pick.
                        return new FileSystemResult<T>(null, new FSText(RemoveSharpSymbols(text.Locales.First().Title), RemoveSharpSymbols(text.Locales.First().Content)) as T);
                    }

                }
                else if (path.StartsWith(Templates)) {
                    var template = AllTemplates.FirstOrDefault(i => i.Id == assetId);
                    if (template != null) {
                        return new FileSystemResult<T>(null, new FSTemplate(UriRoot + "modeles/" + template.OnlineName) as T);
                    }
                }
                else if (path.StartsWith(BlankTemplates)) {
                    var paperKind = AllPaperKinds.FirstOrDefault(i => i.Id == assetId);
                    if (paperKind != null) {
                        // GetFileSystemEntriesAsync lists both ".pkl" and ".pkp" entries, and both
                        // give the same paper kind: the caller picks the orientation. false is
                        // ignoreName, so the name is kept.
                        return new FileSystemResult<T>(null, new FSPaperKind(new DbPaperKind(paperKind, false)) as T);
                    }
                }
                else if (path.StartsWith(Papers)) {
                    // Paper ids are searched across every paper kind, and the first kind holding a
                    // paper with this id supplies both the paper and its kind.
                    var paperKind = AllPaperKinds.FirstOrDefault(i => i.Papers.Any(c => c.Id == assetId));
                    if (paperKind != null) {
                        var paper = paperKind.Papers.FirstOrDefault(c => c.Id == assetId);
                        return new FileSystemResult<T>(null, new FSPaper(new DbPaper(paper, paperKind)) as T);
                    }
                }

            }
            // Unlike GetFileAsync, this returns the not-found exception inside the result for the
            // caller to inspect.
            return new FileSystemResult<T>(new FileNotFoundException(path));
        }

        #region Private Api
        /// <summary>
        /// Vérifie si la categorie passé en parametre à au moins une sous enfant
        /// </summary>
        /// <param name="category">le category parent</param>
        /// <param name="allCategories">Toutes les categories</param>
        /// <returns></returns>
        private bool CategoryHasAnyChild(CategoryDTO category, List<CategoryDTO> allCategories) {
            // Checks only direct children: any category whose ParentId equals this category's id.
            // A null category or an empty list gives false.
            return category != null && allCategories.Any()
                   && allCategories.Any(c => c.ParentId == category.Id && c.ParentId != null);
        }

        /// <summary>
        /// Récupération des sous categories
        /// </summary>
        /// <param name="category">le category parent</param>
        /// <param name="allCategories">Toutes les categories</param>
        /// <returns></returns>
        private List<CategoryDTO> GetCategoryChildren(CategoryDTO category, List<CategoryDTO> allCategories) {
            // Only direct children are returned, never grandchildren; an empty list of categories
            // gives an empty result.
            if (allCategories.Any()) {
                return allCategories.Where(c => c.ParentId == category.Id && c.ParentId != null).ToList();
            }
            return new List<CategoryDTO>();
        }

        /// <summary>
        /// Récupération des images par categorie
        /// </summary>
        /// <param name="category">le category parent</param>
        /// <returns></returns>
        private List<ImageResponseDTO> GetImageInCategory(CategoryDTO category) {
            // Membership comes from each image's CategoryIds, so an image filed under several
            // categories shows up in each of them.
            if (AllImages.Any()) {
                return AllImages.Where(c => c.CategoryIds.Contains(category.Id)).ToList();
            }
            return new List<ImageResponseDTO>();
        }

        /// <summary>
        /// Récupération des cliparts par categorie
        /// </summary>
        /// <param name="category">le category parent</param>
        /// <returns></returns>
        private List<ClipartResponseDTO> GetClipartInCategory(CategoryDTO category) {
            // Cliparts use the same CategoryIds membership rule as images.
            if (AllCliparts.Any()) {
                return AllCliparts.Where(c => c.CategoryIds.Contains(category.Id)).ToList();
            }
            return new List<ClipartResponseDTO>();
        }

        /// <summary>
        /// Récupération des papier kind par categorie
        /// </summary>
        /// <param name="category">le category parent</param>
        /// <returns></returns>
        private List<PaperKindDTO> GetPaperKindInCategory(CategoryDTO category) {
            if (AllPaperKinds.Any()) {
                // Paper kinds use PaperKindCategoriesIds rather than CategoryIds.
                return AllPaperKinds.Where(c => c.PaperKindCategoriesIds.Contains(category.Id)).ToList();
            }
            return new List<PaperKindDTO>();
        }

        /// <summary>
        /// Récupération des templates par category
        /// </summary>
        /// <param name="category">le category parent</param>
        /// <returns></returns>
        private List<ModeleDTO> GetTemplateInCategory(CategoryDTO category) {
            if (AllTemplates.Any()) {
                // Distinct drops repeated entries, as defined by ModeleDTO equality, before the
                // list is built.
                return AllTemplates.Where(c => c.ModeleCategoryIds.Contains(category.Id)).Distinct().ToList();
            }
            return new List<ModeleDTO>();
        }
        #endregion

        #region Download and Load
        /// <summary>
        /// Téléchargement de tout le fichier
        /// </summary>
        private void DownloadEverything() {
            // Eight files are downloaded: a categories file plus a catalog for each of the images,
            // cliparts, templates and papers folders.
            var filesToDownload = new List<String> {
                                                       _imageFolder + "/" + _categoriesFile,
                                                       _imageFolder + "/allimages.data.alt.zip",
                                                       _clipartFolder + "/" + _categoriesFile,
                                                       _clipartFolder + "/allcliparts.data.alt.zip",
                                                       _templateFolder + "/" + _categoriesFile,
                                                       _templateFolder + "/publicmodeles.data.alt.zip",
                                                       _paperFolder + "/" + _categoriesFile,
                                                       _paperFolder + "/allpaperkinds.data.alt.zip",
                                                   };

            foreach (var file in filesToDownload) {
                // Each URL is the container setting, a slash, then the folder-relative name, for
                // example the container plus "/images/categories.data.alt.zip".
                string url = string.Format("{0}/{1}", _containerUrl, file);
                // WebClient reports transfer errors as exceptions, which leave this loop. A false
                // return, meaning the file is missing afterwards, is only written to the console,
                // and LoadEverything then fails when it opens that file with FileMode.Open.
                if (!DownloadFile(url)) {
                    Console.WriteLine(url + " download failed!");
                }
            }
        }

        /// <summary>
        /// Télécharge un fichier de l'url vers le PC
        /// </summary>
        /// <param name="url">adresse du fichier</param>
        /// <param name="filePath">chemin du fichier</param>
        /// <returns></returns>
        private bool DownloadFile(string url, string filePath = null) {
            // The default local path keeps only the last folder and the file name: a URL ending in
            // "/images/allimages.data.alt.zip" gives "data/images/allimages.data.alt.zip",
            // relative to the process working directory.
            if (string.IsNullOrEmpty(filePath)) {
                filePath = string.Format("{0}/{1}/{2}", _localFolder, Path.GetFileName(Path.GetDirectoryName(url)), Path.GetFileName(url));
            }
            using (WebClient client = new WebClient()) {
                // Creates the folder chain when it is missing and does nothing when it already
                // exists.
                new FileInfo(filePath).Directory.Create();
                client.DownloadFile(url, filePath);
            }
            return File.Exists(filePath);
        }

        /// <summary>
        /// Download a rsource file into a MemoryStream
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private Stream DownloadFileToStream(string url) {
            // Setting BaseAddress lets the loader pass folder-relative names such as
            // "images/categories.data.alt.zip", which resolve to the container plus "/" plus that
            // name; the whole response is held in a MemoryStream that outlives the disposed
            // client.
            using (WebClient client = new WebClient()) {
                client.BaseAddress = _containerUrl + "/";
                return new MemoryStream(client.DownloadData(url));
            }
        }

        /// <summary>
        /// Obtention du chemin du fichier à partir de l'url
        /// </summary>
        /// <param name="url">url où se trouve le fichier</param>
        /// <returns></returns>
        private string GetLocalPath(string url) {
            // Builds the same path as DownloadFile's default, so LoadEverything reads exactly the
            // files DownloadEverything wrote.
            return _localFolder + "/" + Path.GetFileName(Path.GetDirectoryName(url)) + "/" + Path.GetFileName(url);
        }

        /// <summary>
        /// Chargement de tout le fichier téléchargé
        /// </summary>
        private void LoadEverything() {
            // Files are read in the order papers, images, cliparts, then templates. One serializer
            // serves all four category files, and each catalog gets a serializer for its own type.
            var serializer = new DataContractSerializer(typeof(CategoryDTO[]));
            string file = _paperFolder + "/" + _categoriesFile;
            // Each file is opened from the local copy, its first zip entry is unpacked into bytes,
            // and those bytes are deserialized.
            byte[] bytes = UnzipFirstFileFromZippedStream(new FileStream(GetLocalPath(file), FileMode.Open));
            CategoryDTO[] categories = (serializer.ReadObject(new MemoryStream(bytes)) as CategoryDTO[]);
            AllPaperKindCategories.AddRange(categories);

            file = _paperFolder + "/allpaperkinds.data.alt.zip";
            bytes = UnzipFirstFileFromZippedStream(new FileStream(GetLocalPath(file), FileMode.Open));
            var serializer2 = new DataContractSerializer(typeof(PaperKindDTO[]));
            PaperKindDTO[] paperKinds = serializer2.ReadObject(new MemoryStream(bytes)) as PaperKindDTO[];
            AllPaperKinds.AddRange(paperKinds);

            //Images
            file = _imageFolder + "/" + _categoriesFile;
            bytes = UnzipFirstFileFromZippedStream(new FileStream(GetLocalPath(file), FileMode.Open));
            categories = (serializer.ReadObject(new MemoryStream(bytes)) as CategoryDTO[]);
            AllImageCategories.AddRange(categories);

            file = _imageFolder + "/allimages.data.alt.zip";
            bytes = UnzipFirstFileFromZippedStream(new FileStream(GetLocalPath(file), FileMode.Open));
            serializer2 = new DataContractSerializer(typeof(ImageResponseDTO[]));
            ImageResponseDTO[] images = serializer2.ReadObject(new MemoryStream(bytes)) as ImageResponseDTO[];
            AllImages.AddRange(images);



            file = _clipartFolder + "/" + _categoriesFile;
            bytes = UnzipFirstFileFromZippedStream(new FileStream(GetLocalPath(file), FileMode.Open));
            categories = (serializer.ReadObject(new MemoryStream(bytes)) as CategoryDTO[]);
            AllClipartCategories.AddRange(categories);

            file = _clipartFolder + "/allcliparts.data.alt.zip";
            bytes = UnzipFirstFileFromZippedStream(new FileStream(GetLocalPath(file), FileMode.Open));
            serializer2 = new DataContractSerializer(typeof(ClipartResponseDTO[]));
            ClipartResponseDTO[] cliparts = serializer2.ReadObject(new MemoryStream(bytes)) as ClipartResponseDTO[];
            AllCliparts.AddRange(cliparts);


            file = _templateFolder + "/" + _categoriesFile;
            bytes = UnzipFirstFileFromZippedStream(new FileStream(GetLocalPath(file), FileMode.Open));
            categories = (serializer.ReadObject(new MemoryStream(bytes)) as CategoryDTO[]);
            AllTemplateCategories.AddRange(categories);

            file = _templateFolder + "/publicmodeles.data.alt.zip";
            bytes = UnzipFirstFileFromZippedStream(new FileStream(GetLocalPath(file), FileMode.Open));

            // The template catalog is wrapped in a StorageCollection, and only its Items are added
            // to the list.
            serializer2 = new DataContractSerializer(typeof(StorageCollection<ModeleDTO>));
            var templates = serializer2.ReadObject(new MemoryStream(bytes)) as StorageCollection<ModeleDTO>;
            AllTemplates.AddRange(templates.Items);
        }

        /// <summary>
        /// Download and and load all of the resource file in memory
        /// </summary>
        private void DownloadAndLoadEverythingInMemory() {
            // The list order gives the indexes used below: 0 and 1 are images, 2 and 3 cliparts, 4
            // and 5 templates, 6 and 7 papers, each as a categories file followed by its catalog.
            List<String> filesToDownload = new List<String> {
                                                                _imageFolder + "/" + _categoriesFile,
                                                                _imageFolder + "/allimages.data.alt.zip",
                                                                _clipartFolder + "/" + _categoriesFile,
                                                                _clipartFolder + "/allcliparts.data.alt.zip",
                                                                _templateFolder + "/" + _categoriesFile,
                                                                _templateFolder + "/publicmodeles.data.alt.zip",
                                                                _paperFolder + "/" + _categoriesFile,
                                                                _paperFolder + "/allpaperkinds.data.alt.zip",
                                                            };

            var serializer = new DataContractSerializer(typeof(CategoryDTO[]));
            // Papers are loaded first, by index 6 for categories and 7 for kinds, matching the
            // order LoadEverything uses.
            byte[] bytes = UnzipFirstFileFromZippedStream(DownloadFileToStream(filesToDownload[6]));
            CategoryDTO[] categories = serializer.ReadObject(new MemoryStream(bytes)) as CategoryDTO[];
            AllPaperKindCategories.AddRange(categories);

            bytes = UnzipFirstFileFromZippedStream(DownloadFileToStream(filesToDownload[7]));
            var serializer2 = new DataContractSerializer(typeof(PaperKindDTO[]));
            PaperKindDTO[] paperKinds = serializer2.ReadObject(new MemoryStream(bytes)) as PaperKindDTO[];
            AllPaperKinds.AddRange(paperKinds);

            //Images
            bytes = UnzipFirstFileFromZippedStream(DownloadFileToStream(filesToDownload[0]));
            categories = serializer.ReadObject(new MemoryStream(bytes)) as CategoryDTO[];
            AllImageCategories.AddRange(categories);

            bytes = UnzipFirstFileFromZippedStream(DownloadFileToStream(filesToDownload[1]));
            serializer2 = new DataContractSerializer(typeof(ImageResponseDTO[]));
            ImageResponseDTO[] images = serializer2.ReadObject(new MemoryStream(bytes)) as ImageResponseDTO[];
            AllImages.AddRange(images);


            //Cliparts
            bytes = UnzipFirstFileFromZippedStream(DownloadFileToStream(filesToDownload[2]));
            categories = serializer.ReadObject(new MemoryStream(bytes)) as CategoryDTO[];
            AllClipartCategories.AddRange(categories);

            bytes = UnzipFirstFileFromZippedStream(DownloadFileToStream(filesToDownload[3]));
            serializer2 = new DataContractSerializer(typeof(ClipartResponseDTO[]));
            ClipartResponseDTO[] cliparts = serializer2.ReadObject(new MemoryStream(bytes)) as ClipartResponseDTO[];
            AllCliparts.AddRange(cliparts);

            //Templates
            bytes = UnzipFirstFileFromZippedStream(DownloadFileToStream(filesToDownload[4]));
            categories = (serializer.ReadObject(new MemoryStream(bytes)) as CategoryDTO[]);
            AllTemplateCategories.AddRange(categories);

            bytes = UnzipFirstFileFromZippedStream(DownloadFileToStream(filesToDownload[5]));

            serializer2 = new DataContractSerializer(typeof(StorageCollection<ModeleDTO>));
            var templates = serializer2.ReadObject(new MemoryStream(bytes)) as StorageCollection<ModeleDTO>;
            AllTemplates.AddRange(templates.Items);
        }

        /// <summary>
        /// Extract the first file in the zipped stream
        /// </summary>
        /// <param name="zippedStream">The stream of the Zipped file containing some raw data </param>
        /// <returns>The Bytes of the first file encounted in the stream</returns>
        public static byte[] UnzipFirstFileFromZippedStream(Stream zippedStream) {
            // ZipInputStream reads the archive forward from the start, and GetNextEntry moves it
            // onto the first entry.
            ZipInputStream s2 = new ZipInputStream(zippedStream);
            ZipEntry entry = s2.GetNextEntry();

            // An archive without any entry throws here, before anything is read.
            if (entry == null) {
                throw new ArgumentNullException();
            }

            // Only the first entry of the archive is read. Any other entries are ignored.
            // Reads until the entry ends, as a read may return less and entry.Size is -1 when the
            // entry does not record its size.
            var bytes = new MemoryStream();
            s2.CopyTo(bytes);
            // Closing the zip reader ends the work on the stream it was given.
            s2.Close();
            return bytes.ToArray();
        }
        #endregion Download and Load

        #region Helper Methods
        /// <summary>
        /// Récupération de l'id du parent de category à partir du fichier
        /// </summary>
        /// <param name="path">chemin du fichier</param>
        /// <returns></returns>
        private int? GetParentId(string path) {
            // Returns null for a null or empty path and for a path without a separator; otherwise
            // the last segment is the id, so a path ending in the separator and "7" gives 7.
            int? parentId = null;
            if (!string.IsNullOrEmpty(path)) {
                var index = path.LastIndexOf(DirectorySeparator);
                if (index != -1) {
                    // int.Parse throws on a last segment that is not a whole number.
                    parentId = int.Parse(path.Substring(index + 1));
                }
            }
            return parentId;
        }

        /// <summary>
        /// Cache l'id 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string PrependId(int id) {
            // Returns an empty string for any id, so the ids never show up in display names.
            return string.Empty;
        }

        /// <summary>
        /// Cache le nombre de dossiers et fichiers
        /// </summary>
        /// <param name="directoryCount">nombre de dossiers</param>
        /// <param name="fileCount">nombre de fichiers</param>
        /// <returns></returns>
        string AppendCount(int directoryCount, int fileCount) {
            // Returns an empty string for any counts, so the directory and file counts are never
            // shown even though every caller computes them.
            return string.Empty;
        }

        /// <summary>
        /// Permet d'avoir un retour à la ligne entre le nom et la langues du paperKind
        /// </summary>
        /// <param name="name">The name of the paperKind in fench</param>
        /// <returns>a new string</returns>
        private string FixPaperKindName(string name) {
            // Breaks the name before its first parenthesis: "A4 (FR)" gives "A4", a newline, then
            // "(FR)"; a name without '(' comes back unchanged.
            var i = name.IndexOf('(');
            return i != -1 ? name.Substring(0, i).Trim() + Environment.NewLine + name.Substring(i) : name;
        }

        /// <summary>
        /// Enlève les '#'. Pour afficher des MRU d'images correctements sous la forme ExceptCopyright#VersionCopyright#VersionLibre#VersionAutreChose
        /// </summary>
        /// <param name="text">The input containing the URL tag</param>
        /// <returns>Writable text</returns>
        private string RemoveSharpSymbols(string text) {
            // A null input stays null, which lets the async lookup pass a locale's Title or
            // Content straight through.
            if (text == null) {
                return null;
            }

            // i marks the first '#', and the next four marks are looked up in turn after it;
            // together the five marks bound four values.
            int i = text.IndexOf('#');
            while (i != -1) {
                var nexti = text.IndexOf('#', i + 1);
                var nextnexti = text.IndexOf('#', nexti + 1);
                var nextnextnexti = text.IndexOf('#', nextnexti + 1);
                var nextnextnextnexti = text.IndexOf('#', nextnextnexti + 1);
                // Fewer than five marks from i onward end the loop, and the text is returned as it
                // stands from that point.
                if (nexti == -1 || nextnexti == -1 || nextnextnexti == -1 || nextnextnextnexti == -1) break;

                var values = new[] { text.Substring(i + 1, nexti - i - 1), text.Substring(nexti + 1, nextnexti - nexti - 1), text.Substring(nextnexti + 1, nextnextnexti - nextnexti - 1), text.Substring(nextnextnexti + 1, nextnextnextnexti - nextnextnexti - 1) };
                int j;
                for (j = 0; j < 4; ++j) {
                    if (!string.IsNullOrEmpty(values[j])) {
                        break;
                    }
                }
                // Each #a#b#c#d# group is replaced by its first non-empty value. For "x#A##B#C#y"
                // the result is "xAy". When all four are empty, j reaches 4 and indexing values
                // throws. Marks left over that cannot make a group of five stay in the text.
                text = string.Format("{0}{1}{2}", text.Substring(0, i), values[j], text.Substring(nextnextnextnexti + 1));
                // The search restarts at the beginning because the splice moves every later
                // position. Nothing before i holds a '#', and no value contains one, so each pass
                // removes exactly five marks and the loop always ends.
                i = text.IndexOf('#');
            }

            return text;
        }
        #endregion Helper Methods
    }
}
