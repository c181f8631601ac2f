/*
 * Pans a camera across a ground collider by moving the orbit center stored in a sibling
 * CameraRotate, and keeps that center inside a box around its starting point whose size follows
 * the current zoom of a sibling CameraZoom. Start aims the orbit at the ground point under the
 * screen center and remembers it as the reference for clamping. Update tracks a mouse drag or a
 * single touch, and turns it into a pan only after the pointer passes a threshold. It then clamps
 * the center whenever a drag is active or the field of view has changed.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class BattleCamera : MonoBehaviour
{
    public Collider Ground;
    public Vector2 FarLuft;
    public Vector2 NearLuft;

    private Camera _camera;
    private CameraRotate _rotCamera;
    private CameraZoom _zoomCamera;

    private bool _drag;
    private bool _moved;
    private Vector3 _lastPos;
    private float _lastZoom;

    private bool _dragEnabled = true;
    private Vector3 _startPos = Vector3.zero;
    private bool _enableClamp = true;

    private void Start()
    {
        _camera = GetComponent<Camera>();
        _rotCamera = GetComponent<CameraRotate>();
        _zoomCamera = GetComponent<CameraZoom>();
        RaycastHit hit;
        var pos = _camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
        if (Ground.Raycast(pos, out hit, 3000f))
        {
            _rotCamera.SetCenter(hit.point);
        }
        _startPos = Center;
        _lastZoom = _camera.fieldOfView;
    }

    private void Update()
    {
        if (!Input.touchSupported)
        {
            if (Input.GetMouseButtonDown(0))
            {
                _lastPos = Input.mousePosition;
                _drag = DragEnabled;
                _moved = false;
            }
            if (Input.GetMouseButtonUp(0))
            {
                _drag = false;
            }
        }
        else
        {
            // On touch devices, while no drag is active, _lastPos follows the pointer so that a
            // new drag starts from where the finger is now.
            if (!_drag)
            {
                _lastPos = Input.mousePosition;
                _moved = false;
            }
            _drag = DragEnabled && Input.touches.Length == 1;
        }
        if (_drag)
        {
            if (_moved)
            {
                RaycastHit hit;
                RaycastHit lhit;
                var pos = _camera.ScreenPointToRay(Input.mousePosition);
                var lastpos = _camera.ScreenPointToRay(_lastPos);
                if (Ground.Raycast(pos, out hit, 3000f) && Ground.Raycast(lastpos, out lhit, 3000f))
                {
                    // Shifting the center by lhit minus hit keeps the ground point under the
                    // pointer. If the current ray hits 2 units further along +x than the last one,
                    // the center moves 2 units along -x.
                    _rotCamera.SetCenter(_rotCamera.GetCenter() + (lhit.point - hit.point));
                }
                _lastPos = Input.mousePosition;
            }
            else if ((_lastPos - Input.mousePosition).magnitude > Screen.height * 0.05f)
            {
                // A press becomes a pan only after the pointer moves more than 5% of the screen
                // height, for example 54 px on a 1080 px screen. _lastPos stays at the press
                // point, so the first pan step includes that travel.
                _moved = true;
            }
        }
        // Clamping is also needed after a zoom with no drag, because the allowed box shrinks or
        // grows with the field of view.
        if (_drag || !Helper.IsEqual(_lastZoom, _camera.fieldOfView, 0.001f))
        {
            ClampPosition();
            _lastZoom = _camera.fieldOfView;
        }
    }

    private void ClampPosition()
    {
        if (_enableClamp)
        {
            var pos = Center;

            var length = _zoomCamera.MinZoom - _zoomCamera.MaxZoom;
            // lngth is 0 at MinZoom and 1 at MaxZoom. With the default zooms 320 and 680 the
            // length is 360, so a field of view of 500 gives 0.5 and a luft halfway between
            // FarLuft and NearLuft.
            var lngth = 1f - (_camera.fieldOfView - _zoomCamera.MaxZoom) / length;
            var luft = FarLuft + (NearLuft - FarLuft) * lngth;
            // luft.x bounds x and luft.y bounds z around _startPos, while y is left unchanged.
            pos.x = Mathf.Clamp(pos.x, _startPos.x - luft.x, _startPos.x + luft.x);
            pos.z = Mathf.Clamp(pos.z, _startPos.z - luft.y, _startPos.z + luft.y);
            Center = pos;
        }
    }

    public bool ClampEnambled
    {
        get { return _enableClamp; }
        set { _enableClamp = value; }
    }

    /// <summary>
    /// Returns _moved, which remains true after release until the next press resets it.
    /// </summary>
    public bool IsDragged()
    {
        return _moved;
    }

    public bool DragEnabled
    {
        set
        {
            _dragEnabled = value;
            if (!value)
            {
                _drag = false;
            }
        }
        get { return _dragEnabled; }
    }

    public Vector3 Center
    {
        set
        {
            _rotCamera.SetCenter(value);
        }
        get { return _rotCamera.GetCenter(); }
    }
}
