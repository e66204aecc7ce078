/*
 * Loads paper kinds and papers once, at construction, into in-memory observable collections, taken
 * either from the entity context or from a cloud data file system. It then answers lookups by id
 * from those collections. Papers read from the database are built with a locale id derived from
 * the current UI culture, while cloud papers are built with their owning kind.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Telranix.AldeTro.CloudData;
using BeldeLor.Services.Contracts;

namespace Telranix.AldeTro.Data.Papers
{
    public class PaperStore : IPaperService
    {
        private DataEntities _ctx;
        private CloudDataFileSystem _cdfs;

        /// <summary>
        /// Cuts the UI culture name to its language part, so "fr-CA" becomes "fr", and falls back
        /// to the "en" locale when no locale has that name. If neither exists, reading Id on null
        /// throws.
        /// </summary>
        private int GetLocaleId()
        {
            var culture = CultureInfo.CurrentUICulture.Name;
            if (culture.Contains('-')) culture = culture.Substring(0, culture.IndexOf('-'));
            var locale = _ctx.Locales.FirstOrDefault(l => l.Name == culture);
            if (locale == null) locale = _ctx.Locales.FirstOrDefault(l => l.Name == "en");
            return locale.Id;
        }

        private ObservableCollection<DbPaperKind> _paperKinds = new ObservableCollection<DbPaperKind>();
        private ObservableCollection<DbPaper> _papers = new ObservableCollection<DbPaper>();

        public PaperStore(string connectionString = null)
        {
            // A null or empty string uses the configured connection named DataEntities.
            _ctx = !string.IsNullOrEmpty(connectionString) ? new DataEntities(connectionString) : new DataEntities();
            foreach (var pk in _ctx.PaperKinds)
            {
                _paperKinds.Add(new DbPaperKind(pk, false));
            }
            var localeId = GetLocaleId();
            foreach (var p in _ctx.Papers)
            {
                _papers.Add(new DbPaper(p, localeId));
            }
        }

        public PaperStore(CloudDataFileSystem cdfs)
        {
            if (cdfs == null) throw new System.ArgumentNullException("cdfs");
            // In this mode _ctx stays null, so GetLocaleId must not run.
            _cdfs = cdfs;
            foreach (var pk in _cdfs.AllPaperKinds)
            {
                _paperKinds.Add(new DbPaperKind(pk, false));
                foreach (var p in pk.Papers)
                {
                    _papers.Add(new DbPaper((PaperDTO)p, pk));
                }
            }
        }

        #region IPaperService Members

        public DbPaperKind GetPaperKind(int id)
        {
            // Linear search; returns null when no kind has the id.
            return _paperKinds.Where(pk => pk.Id == id).FirstOrDefault();
        }

        public ReadOnlyObservableCollection<DbPaperKind> PaperKinds
        {
            // Each read wraps the same inner list in a new read-only view, so callers see its
            // contents but cannot add or remove.
            get { return new ReadOnlyObservableCollection<DbPaperKind>(_paperKinds); }
        }

        public DbPaper GetPaper(int id)
        {
            return _papers.Where(pk => pk.Id == id).FirstOrDefault();
        }

        public ReadOnlyObservableCollection<DbPaper> Papers
        {
            get { return new ReadOnlyObservableCollection<DbPaper>(_papers); }
        }
        #endregion
    }
}
