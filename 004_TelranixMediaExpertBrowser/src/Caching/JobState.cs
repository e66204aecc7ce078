/*
 * Lists the four states a job can be in, from cancelled to completed.
 */
namespace Telranix.MediaExpert.Browser.Caching
{
	public enum JobState
	{
		Cancelled,
		Pending, 
		Running, 
		Completed 
	} 
} 
