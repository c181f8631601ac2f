using utils;

namespace UserData
{
	/// <summary>
	/// A talent of a hero: Ability is the ability id, UserUnit the owner's UserUnit.ID.
	/// </summary>
	public class HeroAbility
	{
		public int UserUnit;
		public int Ability;

		public static HeroAbility FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new HeroAbility
			{
				UserUnit = data.GetInt("UserUnit"),
				Ability = data.GetInt("Ability")
			};
		}
	}
}
