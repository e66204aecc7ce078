using System.Collections.Generic;

namespace BRAVATRO.Shell.AldeTro.Converters
{
    /// <summary>What one converted template uses: the ids of its images, cliparts, texts and paper kinds.</summary>
    public class TemplateLinks
    {
        public TemplateLinks()
        {
            ImageIds = new List<int>();
            ClipartIds = new List<int>();
            TextIds = new List<int>();
            PaperKindIds = new List<int>();
        }

        public List<int> ImageIds { get; private set; }

        public List<int> ClipartIds { get; private set; }

        public List<int> TextIds { get; private set; }

        public List<int> PaperKindIds { get; private set; }
    }
}
