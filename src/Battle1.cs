using UnityEngine;
using UnityEngine.UI;

public interface IBattleCells {
	Vector3 GetPos (int cell, Team side);
	void PlaceUnit (int cell, int size, UnitView view);
	/// <summary>
	/// The ignore argument is optional; callers that omit it pass null, so no unit is left out of
	/// the busy check.
	/// </summary>
	bool IsCellBusy (int cell, int size, UnitView ignore = null);
	int GetUnitCell (UnitView unit);
	void Clear ();
	void SetHighlightCell (int cell);
	int GetEnemyRandomPlace ();
	int GetPlayerRandomPlace ();

	bool IsHeap { get; }

	void Init (int width, int height, int placeWidth);
	int RemoveUnit (UnitView view);

	int NumCells { get; }

	Transform GetShipPos (Team team);
}

public interface IBattleAction {
	float GetNormalizedCooldown ();
	StaticData.TelegraphType TelegraphType { get; }
	string TelegraphPrefab { get; }
	float TelegraphAngle { get; }
	float TelegraphSize { get; }
	float AoeRange { get; }
	float RangeMin { get; }
	float RangeMax { get; }
	string Icon { get; }
	int Count { get; }
}

public interface IHttp {
	/// <summary>
	/// Receives the WWW request once it has finished loading.
	/// </summary>
	void LoadComplete (WWW request);
}

enum HeadPos {
	LeftBottom,
	RightBottom
}
