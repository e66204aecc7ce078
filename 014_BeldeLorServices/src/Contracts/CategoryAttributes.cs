namespace BeldeLor.Services.Contracts
{
    /// <summary>
    /// Values of CategoryDTO.Flag. A category flagged Normal is shown.
    /// </summary>
    public static class CategoryAttributes
    {
        public const int Normal = 0;
    }
}
