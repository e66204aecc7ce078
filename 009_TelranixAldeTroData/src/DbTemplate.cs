/*
 * Holds a template record built from a Template entity and produces paired SQL CE parameter and
 * value arrays for insert or update. Its paper kind comes from a static cache keyed by
 * PaperKindId, so templates sharing a paper kind share one DbPaperKind built without locale text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;

namespace Telranix.AldeTro.Data
{
  public class DbTemplate
  {
    public int Id { get; internal set; }

    public int PaperKindId { get; set; }

    public Guid Guid { get; set; }

    public string Name { get; set; }

    public string FileName { get; set; }

    public string Extension { get; set; }

    public bool IsLandscape { get; set; }

    public Version Version { get; set; }

    public DateTime CreationTime { get; set; }

    public DateTime TouchTime { get; set; }

    public int TouchCount { get; set; }

    public bool IsHidden { get; set; }

    public DbPaperKind PaperKind { get; set; }

    /// <summary>
    /// Process-wide and never cleared in this class; the first entity seen for an id is kept, so
    /// later changes to that paper kind are not picked up.
    /// </summary>
    private static Dictionary<int, DbPaperKind> s_paperKindCache = new Dictionary<int, DbPaperKind>();

    public DbTemplate() { }

    /// <summary>
    /// Version.Parse throws on a malformed version string. The name comes from the first locale
    /// unless ignoreLocalization is set.
    /// </summary>
    public DbTemplate(Template template, bool ignoreLocalization = false)
    {
      Id = template.Id;
      Guid = template.Guid;
      PaperKindId = template.PaperKindId;
      FileName = template.FileName;
      Extension = template.Extension;
      IsLandscape = template.IsLandscape;
      Version = Version.Parse(template.Version);

      if (!ignoreLocalization)
        Name = template.Locales.First().Name;

      TouchCount = template.TouchCount;
      TouchTime = template.TouchTime;
      CreationTime = template.CreationTime;
      IsHidden = template.IsHidden;

      DbPaperKind paperKind;
      // The paper kind is built only on a cache miss, with ignoreName true, because the shared
      // instance belongs to no single template's locale.
      if (!s_paperKindCache.TryGetValue(PaperKindId, out paperKind))
      {
        paperKind = new DbPaperKind(template.PaperKind, true);
        s_paperKindCache.Add(PaperKindId, paperKind);
      }

      PaperKind = paperKind;
    }

    /// <summary>
    /// Order must match GetValues position by position; Name and PaperKind are not written through
    /// these parameters.
    /// </summary>
    public SqlCeParameter[] GetParameters(bool includeId)
    {
      var parameters = new List<SqlCeParameter>();

      if (includeId)
        parameters.Add(new SqlCeParameter("@Id", SqlDbType.Int));

      parameters.Add(new SqlCeParameter("@PaperKindId", SqlDbType.Int));
      parameters.Add(new SqlCeParameter("@Guid", SqlDbType.UniqueIdentifier));
      parameters.Add(new SqlCeParameter("@FileName", SqlDbType.NVarChar));
      parameters.Add(new SqlCeParameter("@Extension", SqlDbType.NVarChar));
      parameters.Add(new SqlCeParameter("@IsLandscape", SqlDbType.Bit));
      parameters.Add(new SqlCeParameter("@Version", SqlDbType.NVarChar));
      parameters.Add(new SqlCeParameter("@CreationTime", SqlDbType.DateTime));
      parameters.Add(new SqlCeParameter("@TouchCount", SqlDbType.Int));
      parameters.Add(new SqlCeParameter("@TouchTime", SqlDbType.DateTime));
      parameters.Add(new SqlCeParameter("@IsHidden", SqlDbType.Bit));

      return parameters.ToArray();
    }

    /// <summary> 
    /// Get an array of values required for INSERT or UPDATE. 
    /// </summary> 
    /// <param name="includeId">If true, will fetch all values including the Id (false for update)</param> 
    /// <returns>Parameter values for edit or create</returns>
    public object[] GetValues(bool includeId)
    {
      var values = new List<object>();

      if (includeId)
        values.Add(Id);

      values.Add(PaperKindId);
      values.Add(Guid);
      values.Add(FileName);
      values.Add(Extension);
      values.Add(IsLandscape);
      // Stored as text and read back through Version.Parse in the constructor.
      values.Add(Version.ToString());
      values.Add(CreationTime);
      values.Add(TouchCount);
      values.Add(TouchTime);
      values.Add(IsHidden);

      return values.ToArray();
    }
  }
}
