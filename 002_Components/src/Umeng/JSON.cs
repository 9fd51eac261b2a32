/*
 * Static entry point that hands JSON text to JSONNode.Parse.
 */
namespace Umeng
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
