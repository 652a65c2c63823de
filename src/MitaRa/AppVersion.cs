namespace MitaRa
{
	/// <summary>
	/// The app's version string (the same as SaveGameData's data version).
	/// </summary>
	public static class AppVersion
	{
		private const string c_version = "1.0.0";

		public static string GetString()
		{
			return c_version;
		}
	}
}
