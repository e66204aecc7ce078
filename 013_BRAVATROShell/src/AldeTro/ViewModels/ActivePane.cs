/*
 * Lists the panes a view model can mark as active, plus a None value.
 */
namespace BRAVATRO.Shell.AldeTro.ViewModels
{
    public enum ActivePane
    {
        None,
        Projects,
        PhotosAndCliparts,
        TextsAndShapes,
        Print,
    }
}
