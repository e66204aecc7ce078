/*
 * Exposes the embossing pixel shader, EmbossedEffect, as a named editor effect.
 */
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
	public sealed class Embossed : WpfEffect
	{
		public Embossed()
		{
			DisplayInfo.SetDisplayName(this, Resources.EmbossedDisplayName);
			Effect = new EmbossedEffect();
		}
	}
}
