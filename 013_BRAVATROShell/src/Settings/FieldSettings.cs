namespace BRAVATRO.Shell.Settings
{
    /// <summary>
    /// Elements of the info
    /// </summary>
    public enum FieldSettings
    {
        /// <summary>
        /// Values start at 1, so the default zero is no field.
        /// </summary>
        Filename = 1,    
        Description,
        Tags,
        Filesize,
        Dimension,
        DateTaken,
        Rating,
    }
}
