/*
 * Exposes GrowablePoissonDiskEffect as a named editor effect with a display name from resources.
 */
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
	public sealed class GrowablePoissonDisk : WpfEffect
	{
		public GrowablePoissonDisk()
		{
			DisplayInfo.SetDisplayName(this, Resources.GrowablePoissonDiskDisplayName);
			Effect = new GrowablePoissonDiskEffect();
		}
	}
}
