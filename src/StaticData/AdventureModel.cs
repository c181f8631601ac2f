/*
 * Holds one adventure row of static data, built from a JSON node by FromJson, which returns null
 * for a null node. Type is read with AdventureType.None as its fallback.
 */
using utils;

namespace StaticData
{
	public class AdventureModel
	{
		public int ID;
		public int Act;
		public int Island;
		public string Name;
		public string Title;
		public string Description;
		public AdventureType Type;
		public int ShipSkinID;

		public static AdventureModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new AdventureModel
			{
				ID = data.GetInt("ID"),
				Act = data.GetInt("Act"),
				Island = data.GetInt("Island"),
				Name = data.GetKey("Name"),
				Title = data.GetKey("Title"),
				Description = data.GetKey("Description"),
				Type = data.GetEnum("Type", AdventureType.None),
				ShipSkinID = data.GetInt("ShipSkinID")
			};
		}
	}
}
