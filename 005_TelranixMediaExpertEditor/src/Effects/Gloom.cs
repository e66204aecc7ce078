/*
 * Exposes GloomEffect as a named editor effect, titled from resources.
 */
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
	public sealed class Gloom : WpfEffect
	{
		public Gloom()
		{
			DisplayInfo.SetDisplayName(this, Resources.GloomDisplayName);
			Effect = new GloomEffect();
		}
	}
}
