using utils;

namespace StaticData
{
	/// <summary>
	/// A row of static/experience, keyed by level in DataStorage.Experience. No code reads its
	/// columns, so none are kept.
	/// </summary>
	public class Exp
	{
		public static Exp FromJson(JSONNode data)
		{
			return data == null ? null : new Exp();
		}
	}
}
