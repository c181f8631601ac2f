/*
 * Builds a battle placement grid from clones of CellCorner, records in _cells which UnitView
 * stands on each cell, and moves units between cells by mouse or touch drag, recolouring cells
 * each frame. A cell index is x + PlacementWidth*y. Strip mode gives the player PlacementWidth
 * columns and stores enemy cells after them, mirrored to the far side of the field. Heap mode,
 * used when PlacementWidth equals GameFieldWidth, is one grid with a central enemy block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[Serializable]
public class PlacementCells : MonoBehaviour, IBattleCells
{
	/// <summary>
	/// Template image and also cell 0; GetPos and GetCellByPos measure from its position.
	/// </summary>
	public Image CellCorner;
	public Transform PlayerShipPlace;
	public Transform EnemyShipPlace;
	public ChestView Chest;

	private readonly List<Image> _playerCells = new List<Image>();
	private BattleCamera _camera;
	private UnitView _dragUnit;
	private Vector2 _lastTouchPos;
	/// <summary>
	/// Occupant of each cell or null, allocated lazily by CheckCellsInited; a 2x2 unit fills four
	/// entries with the same view.
	/// </summary>
	private UnitView[] _cells;
	public int GameFieldWidth = 20;
	public int GameFieldHeight = 12;

	public int PlacementWidth = 4;
	/// <summary>
	/// Origin cell of the current drag, or -1; rejected drops return here.
	/// </summary>
	private int _dragFrom = -1;
	private int _highlightCell = -1;
	private bool _heapMode;
	private bool _needCreate;
	#region IBattleCells Members

	int IBattleCells.NumCells
	{
		get { return GameFieldHeight*PlacementWidth; }
	}

	/// <summary>
	/// Only ever set to true in this class: after an accepted drop or after Clear.
	/// </summary>
	public bool NeedStorePosition { get; private set; }

	private void Start()
	{
		_camera = Camera.main.GetComponent<BattleCamera>();
		if (_needCreate)
			CreateCells();
	}

	public void Init(int width, int height, int placeWidth)
	{
		GameFieldWidth = width;
		GameFieldHeight = height;
		PlacementWidth = placeWidth;
		_heapMode = PlacementWidth == GameFieldWidth;
		// _camera is set in Start, so an earlier Init leaves cell creation to Start.
		if (_camera != null)
			CreateCells();
		else
			_needCreate = true;
	}

	private void CreateCells()
	{
		_heapMode = PlacementWidth == GameFieldWidth;
		_playerCells.Add(CellCorner);
		CellCorner.name = "0";
		for (var i = 0; i < GameFieldHeight; i++)
		{
			for (var j = 0; j < PlacementWidth; j++)
			{
				var cell = j + i*PlacementWidth;
				Image cellImage;
				if (j != 0 || i != 0)
				{
					cellImage = CreateCell(j, i);
					cellImage.name = cell.ToString();
					_playerCells.Add(cellImage);
				}
				if (!_heapMode)
				{
					// Strip mode adds a mirrored twin image that is not stored: on a 20x12 field
					// cell (0,0) goes to (19,11).
					cellImage = CreateCell(GameFieldWidth - j - 1, GameFieldHeight - i - 1);
					cellImage.name = cell.ToString();
				}
				else
				{
					// Heap mode hides the player images that fall inside the enemy block.
					_playerCells[cell].enabled = !IsCellEnemy(cell);
				}
			}
		}
	}

	public bool IsHeap
	{
		get { return _heapMode; }
	}

	private Image CreateCell(int x, int y)
	{
		var go = Helper.Clone(CellCorner.gameObject);
		var pos = go.transform.localPosition;
		pos.y -= y;
		pos.x -= x;
		go.transform.localPosition = pos;
		var img = go.GetComponent<Image>();
		return img;
	}

	/// <summary>
	/// Heap example on a 20x12 field: sideX 6 and sideY 2 make x 4–15, y 4–7 enemy, so cell 88 (x
	/// 8, y 4) is enemy.
	/// </summary>
	private bool IsCellEnemy(int cell)
	{
		if (!IsHeap)
		{
			return cell >= PlacementWidth*GameFieldHeight;
		}
		var cellX = cell%PlacementWidth;
		var cellY = cell/PlacementWidth;
		var sideX = (GameFieldWidth - 8)/2;
		var sideY = (GameFieldHeight - 8)/2;

		return cellX >= GameFieldWidth/2 - sideX && cellX < GameFieldWidth/2 + sideX &&
				cellY >= GameFieldHeight/2 - sideY && cellY < GameFieldHeight/2 + sideY;
	}

	private void Update()
	{
		if (!Input.touchSupported)
		{
			if (Input.GetMouseButtonDown(0) || (_dragUnit != null && Input.GetMouseButton(0)))
			{
				ProcessSingleTouch(Input.mousePosition, _lastTouchPos - new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			}
			_lastTouchPos = Input.mousePosition;
			if (Input.GetMouseButtonUp(0))
				StopDrag();
		}
		else
		{
			// Only a single finger is handled; with none down the drag ends, and two or more
			// fingers leave it as it is.
			if (Input.touches.Length > 0)
			{
				if (Input.touches.Length == 1)
					ProcessSingleTouch(Input.touches[0].position, Input.touches[0].deltaPosition);
			} else
				StopDrag();
		}

		var highlight = new int[] {-1, -1, -1, -1};

		if (_dragUnit!=null)
		{
			var cell = GetCellByPos(_dragUnit.transform.position);
			if (cell >= 0 && cell < PlacementWidth*GameFieldHeight && !(_heapMode && IsCellEnemy(cell)) &&
				!IsCellBusy(cell, _dragUnit.Size, _dragUnit))
			{
				highlight[0] = cell;
				// 2x2 footprint: with PlacementWidth 4, cell 5 covers cells 5, 6, 9 and 10.
				if (_dragUnit.Size > 1)
				{
					highlight[1] = cell + 1;
					highlight[2] = cell + PlacementWidth;
					highlight[3] = cell + 1 + PlacementWidth;
				}
			}
		}

		for (var i = 0; i < _playerCells.Count; i++)
		{
			
			if (_cells != null)
			{
				// Priority: highlight blue, drag origin cyan, free target green, then red if
				// occupied or translucent white if empty.
				if (i == _highlightCell)
				{
					_playerCells[i].color = Color.blue;
				}
				else if (i == _dragFrom)
				{
					_playerCells[i].color = Color.cyan;
				}
				else if (highlight.Contains(i) && _cells[i]==null)
				{
					_playerCells[i].color = Color.green;
				} else
				{
					var c = Color.white;
					c.a = 0.6f;
					_playerCells[i].color = _cells[i] == null ? c : Color.red;
				}
			}
		}
	}

	/// <summary>
	/// The unit's entries are removed before validation so it cannot block itself; any invalid
	/// drop, including a 2x2 unit overlapping the enemy block, goes back to _dragFrom, and
	/// PlaceUnit hides the unit if that is -1.
	/// </summary>
	private void StopDrag()
	{
		if (_dragUnit != null)
		{
			var size = _dragUnit.Size;
			RemoveUnit(_dragUnit);
			var cell = GetCellByPos(_dragUnit.transform.position);
			if (cell < 0 || cell >= GameFieldHeight*PlacementWidth || IsCellBusy(cell, size) || IsCellEnemy(cell) ||
				(size == 4 && (IsCellEnemy(cell + 1) || IsCellEnemy(cell + PlacementWidth) || IsCellEnemy(cell + PlacementWidth + 1))))
			{
				cell = _dragFrom;
			}
			else
			{
				NeedStorePosition = true;
			}
			PlaceUnit(cell, size, _dragUnit);
			_dragUnit.EnableDragging(false);
			_dragUnit.NowDraging = false;
		}
		_dragUnit = null;
		_dragFrom = -1;
		_camera.DragEnabled = true;
	}

	public void StartDrag(UnitView unit)
	{
		_camera.DragEnabled = false;
		_dragUnit = unit;
		_dragUnit.NowDraging = true;
		_dragFrom = GetUnitCell(_dragUnit);
		_dragUnit.EnableDragging(true);
	}

	private void ProcessSingleTouch(Vector2 pos, Vector2 delta)
	{
		if (_dragUnit == null)
		{
			// Not dragging yet: take the unit from the hit collider, or else from the cell under
			// the hit point.
			var ray = Camera.main.ScreenPointToRay(pos);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				var unit = hit.collider.gameObject.GetComponent<UnitView>();
				if (unit == null)
				{
					var cell = GetCellByPos(hit.point);
					if (cell >= 0 && cell < GameFieldHeight*PlacementWidth)
					{
						unit = _cells[cell];
					}
				}

				if (unit != null && unit.CanDrag)
				{
					StartDrag(unit);
				}
			}
		}
		else
		{
			// Dragging: follow the pointer on the camera's Ground, and only when the pointer
			// moved.
			if (delta.sqrMagnitude > 0)
			{
				var ray = Camera.main.ScreenPointToRay(pos);
				RaycastHit hit;
				if(_camera.Ground.Raycast(ray, out hit,1000.0f))
				{
					_dragUnit.transform.localPosition = hit.point;
				}
			}
		}
	}

	public Vector3 GetPos(int cell, Team side)
	{
		int cellX = cell%PlacementWidth;
		int cellY = cell/PlacementWidth;
		// Example, PlacementWidth 4 on 20x12: enemy cell 5 (x 1, y 1) mirrors to x 18, y 10.
		if (side != Team.Owner && !IsHeap)
		{
			cellX = GameFieldWidth - cellX - 1;
			cellY = GameFieldHeight - cellY - 1;
		}
		var pos = CellCorner.transform.position;

		pos.z -= cellY;
		pos.x -= cellX;

		return pos;
	}

	private void CheckCellsInited()
	{
		if (_cells == null)
		{
			// Strip mode doubles the size for the enemy half: 12 rows of 4 give 96 entries.
			_cells = new UnitView[GameFieldHeight*PlacementWidth*(_heapMode ? 1 : 2)];
		}
	}

	public void PlaceUnit(int cell, int size, UnitView view)
	{
		CheckCellsInited();
		// -1 hides the view and other out-of-range cells are clamped; earlier entries of the view
		// stay, so StopDrag calls RemoveUnit first.
		if (cell == -1)
		{
			view.gameObject.SetActive(false);
			return;
		}
		if (cell < 0 ) cell = 0;
		if (cell >= _cells.Length) cell = _cells.Length - 1;

		_cells[cell] = view;
		// cell%area turns enemy cell 53 into 5 when area is 48, and GetPos then mirrors it by
		// side.
		int area = GameFieldHeight*PlacementWidth;
		var side = IsCellEnemy(cell) ? Team.Enemy : Team.Owner;
		if (size == 4)
		{
			int secondCell = cell + PlacementWidth + 1;
			_cells[cell + 1] = view;
			_cells[cell + PlacementWidth] = view;
			_cells[secondCell] = view;
			// A 2x2 unit stands midway between its top-left and bottom-right cells.
			view.transform.position = (GetPos(cell%area, side) + GetPos(secondCell%area, side))*0.5f;
		} else
		{
			view.transform.position = GetPos(cell%area, side);
		}
		
		if (side == Team.Owner)
		{
			var enemyCenter = GetPos(GetEnemyCenterPlace(), Team.Enemy);
			view.transform.rotation = Quaternion.LookRotation(enemyCenter - view.transform.position, Vector3.up);
		}
	}

	/// <summary>
	/// Returns the number of cleared entries, e.g. 4 for a placed 2x2 unit.
	/// </summary>
	public int RemoveUnit(UnitView view)
	{
		int count = 0;
		for (var i = 0; i < _cells.Length; i++)
		{
			if (_cells[i] == view)
			{
				count++;
				_cells[i] = null;
			}
		}
		return count;
	}

	public bool IsCellBusy(int cell, int size, UnitView ignore = null)
	{
		CheckCellsInited();
		if (size == 4)
		{
			int area = GameFieldHeight*PlacementWidth;
			// With area 48 and PlacementWidth 4, cell 45 fails here as bottom row and cell 7 fails
			// next as right column.
			if (cell%(GameFieldHeight*PlacementWidth) > GameFieldHeight*PlacementWidth - 1 - PlacementWidth)
				return true;
			if (cell%PlacementWidth == PlacementWidth - 1)
				return true;
			if (cell < GameFieldHeight*PlacementWidth && cell + PlacementWidth >= GameFieldHeight*PlacementWidth)
				return true;
			if (cell - area < GameFieldHeight*PlacementWidth && cell - area + PlacementWidth >= GameFieldHeight*PlacementWidth)
				return true;

			// Cells held by ignore count as free, so a unit may be placed over its own current
			// cells.
			if (ignore == null)
			{
				return _cells[cell] != null || _cells[cell + 1] != null || _cells[cell + PlacementWidth] != null ||
						_cells[cell + PlacementWidth + 1] != null;
			}

			return (_cells[cell] != null && _cells[cell] != ignore) ||
					(_cells[cell + 1] != null && _cells[cell + 1] != ignore) ||
					(_cells[cell + PlacementWidth] != null && _cells[cell + PlacementWidth] != ignore) ||
					(_cells[cell + PlacementWidth + 1] != null && _cells[cell + PlacementWidth + 1] != ignore);
		}
		return _cells[cell] != null;
	}

	public int GetUnitCell(UnitView unit)
	{
		// The lowest index wins, so a 2x2 unit reports its top-left cell.
		for (var i = 0; i < _cells.Length; i++)
		{
			if (_cells[i] == unit)
				return i;
		}
		return -1;
	}

	public void Clear()
	{
		for (var i = 0; i < _cells.Length; i++)
		{
			if (_cells[i] != null)
			{
				_cells[i] = null;
			}
		}
		NeedStorePosition = true;
	}

	#endregion

	/// <summary>
	/// Rounds to the nearest cell: offsets of -2.3 in x and -1.6 in z give 2 + 4*2 = 10 with
	/// PlacementWidth 4; only player-side indices come back.
	/// </summary>
	public int GetCellByPos(Vector3 pos)
	{
		pos -= CellCorner.transform.position;
		int cellY = (int)(-pos.z + 0.5f);
		if (cellY < 0 || cellY >= GameFieldHeight)
			return -1;
		int cellX = (int)(-pos.x + 0.5f);
		if (cellX < 0 || cellX >= PlacementWidth)
			return -1;
		return cellX + PlacementWidth * cellY;
	}

	public Transform GetShipPos(Team team)
	{
		if (team == Team.Owner)
			return PlayerShipPlace;
		return EnemyShipPlace;
	}

	public Image GetCell(int cell)
	{
		return _playerCells[cell];
	}

	public void SetHighlightCell(int cell)
	{
		_highlightCell = cell;
	}

	public int GetEnemyRandomPlace()
	{
		// Heap mode draws from the block starting at (4,4); on 20x12 that is x 4–15, y 4–7,
		// matching IsCellEnemy.
		if (!_heapMode)
			return Random.Range(0, GameFieldHeight*PlacementWidth);
		var w = GameFieldWidth - 8;
		var h = GameFieldHeight - 8;
		var cell = 4*GameFieldWidth + 4 + Random.Range(0, w) + GameFieldWidth*Random.Range(0, h);
		return cell;
	}

	public int GetPlayerRandomPlace()
	{
		if (!_heapMode)
			return Random.Range(0, GameFieldHeight*PlacementWidth);
		// Redraws by recursion until the cell lies outside the enemy block.
		var w = Random.Range(0, GameFieldWidth);
		var h = Random.Range(0, GameFieldHeight)*GameFieldWidth + w;
		while (IsCellEnemy(h))
			return GetPlayerRandomPlace();
		return h;
	}

	public int GetEnemyCenterPlace()
	{
		// Outside heap mode: the middle cell of the strip, which GetPos mirrors onto the enemy side.
		if (!_heapMode)
			return PlacementWidth/2 + PlacementWidth*(GameFieldHeight/2);
		// On 20x12: 4 + 80 + 6 + 40 = 130, i.e. x 10, y 6, the middle of the enemy block.
		var w = GameFieldWidth - 8;
		var h = GameFieldHeight - 8;
		var cell = 4 + 4*GameFieldWidth + w/2 + GameFieldWidth*h/2;
		return cell;
	}

	public int GetPlayerCenterPlace()
	{
		if (!_heapMode)
			return PlacementWidth/2 + PlacementWidth*(GameFieldHeight/2);
		// In heap mode the player's grid is the whole field around the enemy block, so its centre
		// is the field's.
		var w = GameFieldWidth/2;
		var h = GameFieldHeight/2*GameFieldWidth + w;
		return h;
	}

}
