/*
 * Groups the player's and enemy's ships and crews with two arena team arrays, adventure and PvP
 * crew lists, and an enemy name, all as plain public fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleData
{
	public UserData.UserShip UserShip;
	public List<UserData.UserCrew> UserCrew;
	public utils.JSONArray ArenaTeam0;
	public UserData.UserShip EnemyShip;
	public List<UserData.UserCrew> EnemyCrew;
	public utils.JSONArray ArenaTeam1;
	public List<StaticData.AdventureCrewModel> AdvCrew;
	public string EnemyName;
	public List<PvpCrewModel> PvpCrew;
}
