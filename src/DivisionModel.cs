/*
 * Holds one division's data, built by FromJson, which reads each field from the JSON key of the
 * same name.
 */
using utils;
/// <summary>
/// Division model.
/// </summary>
class DivisionModel  
{
	public int ID;	
	public string League;	
	public string Name;
	public string Icon;	
	public int PointsMin;		
	public int PointsMax;
	public int BonusWood;
	public int BonusStone;
	public int BonusGold;
		
	public static DivisionModel FromJson(JSONNode data) 
	{
		// A null node gives a null model instead of one filled with defaults.
		if (data == null) 
		{
			return null;
		}

		// Each lookup passes 0 or an empty string as its default value, so a node without some
		// keys still builds a model.
		return new DivisionModel 
		{
			ID = data.GetInt("ID", 0),
			League = data.GetKey("League", string.Empty),
			Name = data.GetKey("Name", string.Empty),
			Icon = data.GetKey("Icon", string.Empty),
			PointsMin = data.GetInt("PointsMin", 0),
			PointsMax = data.GetInt("PointsMax", 0),
			BonusWood = data.GetInt("BonusWood", 0),
			BonusStone = data.GetInt("BonusStone", 0),
			BonusGold = data.GetInt("BonusGold", 0)
		};
	}	

}
