namespace Telranix.MediaExpert.Editor
{
	/// <summary>
	/// Represents a structure containing inspection arguments that can be passed to an inspector.
	/// </summary>
	public struct InspectionArgs
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <c>InspectionArgs</c> structure.
		/// </summary>
		public InspectionArgs(ElementBase element, Designer designer, bool isWiring)
		{
			this.Designer = designer;
			this.Element = element;
			this.IsWiring = isWiring;
		}
		#endregion

		#region Fields
		/// <summary>
		/// The designer that inspected the element.
		/// </summary>
		public readonly Designer Designer;

		/// <summary>
		/// The inspected element.
		/// </summary>
		public readonly ElementBase Element;

		/// <summary>
		/// Indicates whether the inspection is due to a wiring work.
		/// </summary>
		public readonly bool IsWiring;
		#endregion
	}
}
