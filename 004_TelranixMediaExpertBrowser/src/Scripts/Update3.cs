/*
 * Upgrade step that only runs the embedded 3.sql script.
 */
namespace Telranix.MediaExpert.Browser.Scripts
{
	public sealed class Update3 : UpdateBase
	{
		protected override void Update()
		{
			RunScript("3.sql");
		}
	}
}
