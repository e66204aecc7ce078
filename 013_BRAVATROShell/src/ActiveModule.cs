namespace BRAVATRO.Shell
{
    /// <summary>The module that the main window shows.</summary>
    public enum ActiveModule
    {
        Browser,
        Editor,
        Create,
    }
}
