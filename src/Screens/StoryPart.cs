namespace DunjaxXNA.Screens
{
	/// <summary>
	/// Provides enumeration of the differing parts of story to view.
	/// </summary>
	public enum StoryPart
	{
		/// <summary>
		/// No members are given values, so each value is its position, starting at 0.
		/// </summary>
		FirstLevel,
		SecondLevel,
		Registration,
		Ending
	}
}
