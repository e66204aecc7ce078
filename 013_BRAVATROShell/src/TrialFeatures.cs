/*
 * Enforces per-feature usage limits while the application is in trial mode. TrialFeatures exposes
 * one static instance holding eight Feature objects and also keeps them in a static array, so that
 * toggling IsTrial refreshes each feature's NeedRegister flag. Callers run Feature.ApplyOrRegister
 * before using a feature. Outside trial it simply allows the use. In trial it compares the
 * in-memory count DatabaseCpt with the limit Cpt, opens the registration Url once the limit is
 * reached, and otherwise increments the count and stores it in the cpt table.
 */
using System.ComponentModel;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;

namespace BRAVATRO.Shell
{
  public sealed class Feature : DependencyObject
  {
    public static readonly DependencyProperty NeedRegisterProperty =
      DependencyProperty.Register("NeedRegister", typeof(bool), typeof(Feature), new UIPropertyMetadata());

    public Feature()
    {
      RegisterCommand = new RelayCommand(HandleRegisterCommand);
    }

    [XmlAttribute]
    public int Cpt { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlIgnore]
    public bool NeedRegister
    {
      get { return (bool)GetValue(NeedRegisterProperty); }
      set { SetValue(NeedRegisterProperty, value); }
    }

    [XmlIgnore]
    public ICommand RegisterCommand { get; private set; }

    [XmlAttribute]
    public string Url { get; set; }

    // When returnning false, show register
    public bool ApplyOrRegister()
    {
      if (!TrialFeatures.IsTrial)
        return true;

      // The limit is reached when the count equals or exceeds Cpt, for example Cpt 5 and
      // DatabaseCpt 5, so the use is refused; with Cpt 0 every trial use is refused.
      if (DatabaseCpt >= Cpt)
      {
        HandleRegisterCommand(null);
        return false;
      }

      // The count is raised in memory first, and the statements below then store that new value
      // under this feature's Name.
      DatabaseCpt++;

      using (var cnn = Database.CreateConnection())
      {
        using (var cmd = cnn.CreateCommand())
        {
          cmd.CommandText = "UPDATE [cpt] SET [value] = @value WHERE [name] = @name";
          cmd.Parameters.Add("value", SqlDbType.Int).Value = DatabaseCpt;
          cmd.Parameters.Add("name", SqlDbType.NVarChar, 100).Value = Name;
          cnn.Open();

          // Zero affected rows means no row exists yet for this name, so the same parameters are
          // reused for an insert.
          if (cmd.ExecuteNonQuery() == 0)
          {
            cmd.CommandText = "INSERT INTO [cpt] ([name], [value]) VALUES (@name, @value)";
            cmd.ExecuteNonQuery();
          }
        }
      }

      // Keeps bound UI current when this use reaches the limit; for example, with Cpt 3 a count
      // going from 2 to 3 sets NeedRegister true.
      UpdateNeedRegister();

      return true;
    }

    private void HandleRegisterCommand(object obj)
    {
      try
      {
        // A null or empty Url makes registration do nothing, and a Win32Exception from
        // Process.Start is shown in a dialog titled after the main window.
        if (!string.IsNullOrEmpty(Url))
          Process.Start(Url);
      }
      catch (Win32Exception ex)
      {
        MessageDialog.Show(ex.Message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
      }
    }

    internal int DatabaseCpt;

    internal void UpdateNeedRegister()
    {
      // This matches the refusal test in ApplyOrRegister: the flag is true only in trial mode once
      // DatabaseCpt is at least Cpt.
      NeedRegister = TrialFeatures.IsTrial && !(DatabaseCpt < Cpt);
    }
  }

  public sealed class TrialFeatures
  {
    private static readonly Feature[] Features;
    private static bool _isTrial;
    public static readonly TrialFeatures Current;

    static TrialFeatures()
    {
      Current = new TrialFeatures
      {
        BrowsePrint = new Feature(),
        BrowseEMail = new Feature(),
        BrowseOnlinePublishing = new Feature(),
        EditEffects = new Feature(),
        EditPrint = new Feature(),
        EditSave = new Feature(),
        CreatePrint = new Feature(),
        CreateSave = new Feature(),
      };

      // The array captures the eight instances created above, and IsTrial walks it. A Feature
      // assigned later through a property setter is not added here.
      Features = new[]
      {
        Current.BrowsePrint, Current.BrowseEMail, Current.BrowseOnlinePublishing, Current.EditEffects,
        Current.EditPrint, Current.EditSave, Current.CreatePrint, Current.CreateSave
      };
    }

    private TrialFeatures()
    {
    }

    public Feature BrowsePrint { get; set; }

    public Feature BrowseOnlinePublishing { get; set; }

    public Feature BrowseEMail { get; set; }

    public Feature EditEffects { get; set; }

    public Feature EditSave { get; set; }

    public Feature EditPrint { get; set; }

    public Feature CreateSave { get; set; }

    public Feature CreatePrint { get; set; }

    public static bool IsTrial
    {
      get { return _isTrial; }
      set
      {
        // Setting the same value again skips the refresh, so NeedRegister is recomputed only when
        // trial mode actually flips.
        if (_isTrial == value)
          return;

        _isTrial = value;

        foreach (var feature in Features)
        {
          if (feature != null)
            feature.UpdateNeedRegister();
        }
      }
    }
  }
}
