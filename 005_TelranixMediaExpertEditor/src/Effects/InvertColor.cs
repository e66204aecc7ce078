/*
 * Exposes InvertColorEffect as a named editor effect with a resource display name.
 */
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
	public sealed class InvertColor : WpfEffect
	{
		public InvertColor()
		{
			DisplayInfo.SetDisplayName(this, Resources.InvertColorDisplayName);
			Effect = new InvertColorEffect();
		}
	}
}
