using System;
using Telranix.MediaExpert.Editor.FileTypes;
using Telranix.MediaExpert.LeadToolEffects.FileTypes;

namespace Telranix.MediaExpert.LeadToolEffects
{
    /// <summary>
    /// Joins this part to the editor: its file types go into the editor's file-type service under
    /// their extensions, and EffectTypes lists its effects for the shell's effect list.
    /// </summary>
    public static class LeadToolRegistration
    {
        public static readonly Type[] EffectTypes =
        {
            typeof(AdjustTint), typeof(Aging), typeof(AntiAliasing), typeof(AutoColorLevel), typeof(Cubism),
            typeof(Dry), typeof(Fire), typeof(Glass), typeof(Impressionist), typeof(LensFlare), typeof(Oilify),
            typeof(PicturizeList), typeof(Pointillism), typeof(Puzzle), typeof(SelectiveColor), typeof(Snow),
            typeof(Solarize), typeof(Vignnet)
        };

        public static void RegisterFileTypes(FileTypesService service)
        {
            if (service == null)
                throw new ArgumentNullException("service");
            service.Add(new IffFileType(), ".iff", ".lbm");
            service.Add(new Jp2FileType(), ".jp2", ".j2k");
            service.Add(new PcxFileType(), ".pcx");
            service.Add(new PsdFileType(), ".psd");
            service.Add(new RasFileType(), ".ras");
            service.Add(new SgiFileType(), ".sgi", ".rgb");
            service.Add(new TgaFileType(), ".tga");
            service.Add(new WbmpFileType(), ".wbmp");
        }
    }
}
