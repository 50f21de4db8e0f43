// Stand-in for the ProtectedStrings library of the program's maker, which can't be had.
// The program hides these strings: this stand-in holds none and decodes nothing.
namespace ProtectedStrings
{
	public static class GetPrivate
	{
		/// <summary>
		/// Each id comes back as its own number in text
		/// </summary>
		public static string GetPublicInt32(int id) => id.ToString();
	}
}
