using System.Data.SqlServerCe;

namespace Telranix.AldeTro.Data
{
	/// <summary>
	/// Represents a generic database object.
	/// </summary>
	public class DbObject
	{
		/// <summary>
		/// The base object supplies no parameters, so a subclass that is written to the database
		/// must override this. A caller must handle a null result.
		/// </summary>
		internal virtual SqlCeParameter[] GetParameters(bool includeId)
		{
			return null;
		}

		/// <summary>
		/// Gets the values of the database object in a specific order.
		/// </summary>
		/// <returns>The ordered array of values for this database.</returns>
		internal virtual object[] GetValues(bool includeId)
		{
			// Returns null here for the same reason.
			return null;
		}
	}
}
