namespace BRAVATRO.Shell.Editor.FileOperations
{
    /// <summary>An operation of the editor's file menu (new, open, save, print, import, publish).</summary>
    public interface IFileOperation
    {
        string Name { get; }

        bool IsOpened { get; set; }

        void Invoke();

        void UpdateIsEnabled();
    }
}
