/*
 * Enumerates six result codes with fixed numeric values 0 through 5.
 */
namespace Telranix.Tools
{
	public enum SerialResult
	{
		Complete = 0x00,
		TrialDurationLimited = 0x01,
		TrialFeatureLimited = 0x02,
		Cancel = 0x03,
		Error = 0x04,
		CompletePro = 0x05

	}
}
