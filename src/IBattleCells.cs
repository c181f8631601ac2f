/*
 * Declares the contract for a team-sided battle grid that places, looks up and removes unit views
 * by cell index and maps cells to world positions.
 */
using UnityEngine;

public interface IBattleCells {
	Vector3 GetPos (int cell, Team side);
	void PlaceUnit (int cell, int size, UnitView view);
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
