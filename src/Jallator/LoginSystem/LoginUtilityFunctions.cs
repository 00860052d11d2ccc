namespace Jallator.LoginSystem
{
	public static class LoginUtilityFunctions
	{
		/// <summary>
		/// Passes path to UIRoom.GetFileName unchanged and returns whatever that gives.
		/// </summary>
		public static string GetFileName(string path)
		{
			return UIRoom.GetFileName(path);
		}
	}
}
