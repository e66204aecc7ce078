using System.Collections.ObjectModel;

namespace Telranix.AldeTro.Data.Papers
{
    /// <summary>
    /// Source of the paper kinds and the printable papers of the design module.
    /// </summary>
    public interface IPaperService
    {
        DbPaperKind GetPaperKind(int id);

        ReadOnlyObservableCollection<DbPaperKind> PaperKinds { get; }

        DbPaper GetPaper(int id);

        ReadOnlyObservableCollection<DbPaper> Papers { get; }
    }
}
