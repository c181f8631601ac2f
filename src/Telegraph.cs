/*
 * Shows a ground marker for aiming a battle action and tints it by whether the target is allowed.
 * Setup binds the acting unit and action and SetupBattleField the cell layout; ForceDrag starts a
 * drag. Each Update then validates the target, scales the marker by type and feeds mouse or
 * single-touch input to a ground raycast. The raycast either moves a circle or turns a sector or
 * line around the source. Releasing ends the drag and calls Apply when the last target was valid,
 * otherwise Cancel; the camera's own dragging is re-enabled either way.
 */
using System;
using StaticData;
using UnityEngine;

internal class Telegraph : MonoBehaviour
{
    public StaticData.TelegraphType Type;
    public Action<Telegraph>        Apply;
    public Action<Telegraph>        Cancel;
    public Color                    ValidColor = Color.green;
    public Color                    InvalidColor = Color.red;

    private Renderer   _plane;
    private BattleCamera _camera;
    private Transform  _self;
    private bool       _drag;
    private Vector2    _lastTouchPos;
    private IPlace     _sourcePlace;
    private float      _distMin;
    private float      _distMax;
    private bool       _forceDrag;
    private bool       _isValid;
    private IBattleCells _cells;

    private void Start()
    {
        _camera     = Camera.main.GetComponent<BattleCamera>();
        _self       = transform;
        _plane      = GetComponent<Renderer>();
        // 90 degrees on X lays the marker flat on the ground.
        _self.localEulerAngles = new Vector3(90, 180, 0);
        // Runs a ForceDrag that was requested before Start had cached the transform.
        if (_forceDrag) ApplyForceDrag();
    }

    public IBattleAction Action { get; private set; }

    public void Setup(IPlace hero, IBattleAction action)
    {
        Action = action;
        _sourcePlace = hero;
        if (Action.TelegraphType == TelegraphType.Sector)
        {
            _distMin = Action.RangeMin;
            // Sectors measure their reach by the area range rather than the maximum range.
            _distMax = Action.AoeRange;
        }
        else
        {
            _distMin = Action.RangeMin;
            _distMax = Action.RangeMax;
        }
    }

    public void Update()
    {
        if (Action == null) return;
        // Validation runs every frame, even while not dragging, so the tint always matches the
        // current target.
        Validate();
        if (Type == TelegraphType.Circle)
        {
            _self.localScale = new Vector3(Action.TelegraphSize*2,
                Action.TelegraphSize*2, 1);
        }
        else if (Type == TelegraphType.Sector)
        {
            // Sector marker: width is twice the size and depth is size times the sine of the
            // angle; e.g. size 3 and angle 30 gives 6 by 1.5.
            _self.localScale = new Vector3(Action.TelegraphSize*2,
                Mathf.Sin(Mathf.Deg2Rad*Action.TelegraphAngle)*Action.TelegraphSize, 1);
        }
        else
        {
            // Line marker: length is twice the distance to the target, capped at twice the size,
            // and its width is twice the angle value.
            float len = 2 * Mathf.Min(Action.TelegraphSize, (TargPosition - _self.position).magnitude);
            _self.localScale = new Vector3(len,
                Action.TelegraphAngle * 2, 1);
        }
        if (!Input.touchSupported)
        {
            if (Input.GetMouseButtonDown(0) || (_drag && Input.GetMouseButton(0)))
            {
                // Delta is previous minus current mouse position; only its being non-zero matters
                // in ProcessSingleTouch.
                ProcessSingleTouch (Input.mousePosition, _lastTouchPos - new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            }
            _lastTouchPos = Input.mousePosition;            
            if (Input.GetMouseButtonUp(0))
            {
                StopDrag();
            }
        }
        else
        {
            // Multi-touch frames are ignored, and a drag ends only when no finger is touching.
            if (Input.touches.Length > 0)
            {
                if (Input.touches.Length == 1)
                {
                    ProcessSingleTouch(Input.touches[0].position, Input.touches[0].deltaPosition);
                }
            }
            else
            {
                StopDrag();
            }
        }
    }

    private void StopDrag()
    {
        // Only _drag set by ApplyForceDrag leads here, so an ordinary click with no forced drag
        // triggers neither Apply nor Cancel.
        if (_drag)
        {
            _drag = false;
            _camera.DragEnabled = true;
            if (_isValid)
            {
                Apply(this);
            }
            else
            {
                if (Cancel != null) Cancel(this);
            }
        }
    }

    private void ProcessSingleTouch(Vector2 pos, Vector2 delta)
    {
        // Moves only during a drag and only when the pointer actually moved.
        if (_drag && delta.sqrMagnitude > 0)
        {
            Ray ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit hit;
            if (_camera.Ground.Raycast(ray, out hit, 1000))
            {
                TargPosition = hit.point;
                if (Type == TelegraphType.Circle)
                {
                    // Circles sit 0.01 above the hit point, just over the ground.
                    _self.localPosition = new Vector3(hit.point.x, hit.point.y + 0.01f, hit.point.z);
                }
                else
                {
                    RotateTo(hit.point);
                }
            }
        }
    }

    public Vector3 TargPosition { get; private set; }

    private void Validate()
    {
        _isValid = false;
        if (_sourcePlace == null) return;
        float dist = (TargPosition - _sourcePlace.Position).magnitude;
        if (Type == TelegraphType.Sector)
        {
            // Sectors allow 1.5 times their reach; e.g. reach 4 accepts a distance up to 6.
            _isValid = (dist >= _distMin) && (dist <= _distMax*1.5f);
        }
        else
        {
            _isValid = (dist >= _distMin) && (dist <= _distMax);
        }
        if (_isValid)
        {
            // The bounds check needs SetupBattleField to have supplied the cells before a target
            // is in range.
            Vector3 pos0 = _cells.GetPos(0, Team.PLayer);
            // With IsHeap the enemy corner is the last enemy cell, otherwise the first.
            Vector3 pos1 = _cells.IsHeap ? _cells.GetPos(_cells.NumCells - 1, Team.Enemy) : _cells.GetPos(0, Team.Enemy);
            // The target must lie in the X/Z rectangle spanning both corner cells plus 2 units;
            // e.g. corners at x 0 and 10 allow x from -2 to 12.
            float minX = Mathf.Min(pos0.x, pos1.x) - 2;
            float maxX = Mathf.Max(pos0.x, pos1.x) + 2;
            float minZ = Mathf.Min(pos0.z, pos1.z) - 2;
            float maxZ = Mathf.Max(pos0.z, pos1.z) + 2;
            if (TargPosition.x < minX || TargPosition.x > maxX ||
                TargPosition.z < minZ || TargPosition.z > maxZ)
            {
                _isValid = false;
            }
        }
        _plane.material.SetColor("_TintColor", _isValid ? ValidColor : InvalidColor);
    }

    public void ForceDrag()
    {
        // _self is still null before Start, so the drag is deferred until Start applies it.
        if (_self == null)
        {
            _forceDrag = true;
        }
        else
        {
            ApplyForceDrag();
        }
    }

    private void ApplyForceDrag()
    {
        _forceDrag = false;
        _drag = true;
        Vector2 pos;
        if (!Input.touchSupported)
        {
            pos = Input.mousePosition;
            _lastTouchPos = Input.mousePosition;
        }
        else
        {
            // With touch input this expects at least one active touch.
            pos = Input.touches[0].position;
        }
        Ray ray = Camera.main.ScreenPointToRay(pos);
        RaycastHit hit;
        if (_camera.Ground.Raycast(ray, out hit, 1000))
        {
            TargPosition = hit.point;
            if (Type == TelegraphType.Circle)
            {
                // The first circle placement uses height 5, not the hit height.
                _self.localPosition = new Vector3(hit.point.x, 5, hit.point.z);
            }
            else
            {
                RotateTo(hit.point);
            }
        }
    }

    private void RotateTo(Vector3 target)
    {
        Vector3 pos = _sourcePlace.Position;
        // The marker is pinned to the source unit at the target's height and only its heading
        // changes.
        pos.y = target.y;
        _self.position = pos;
        Vector3 vec = Quaternion.LookRotation(target - _self.position, Vector3.forward).eulerAngles;
        // Keeps the marker flat and turns it by the look heading minus 90 degrees.
        _self.localEulerAngles = new Vector3(90, vec.y - 90, 0);
    }

    public void SetupBattleField(IBattleCells cells)
    {
        _cells = cells;
    }
}
