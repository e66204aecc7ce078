/*
 * Upgrade step that only runs the embedded 2.sql script.
 */
namespace Telranix.MediaExpert.Browser.Scripts
{
	public sealed class Update2 : UpdateBase
	{
		protected override void Update()
		{
			RunScript("2.sql");
		}
	}
}
