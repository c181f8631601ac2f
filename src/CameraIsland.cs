/*
 * Moves an island camera by dragging, either across x/z bounds with a height that rises with
 * depth, or, when a SplineController is attached, along a spline whose position also drives the
 * time of day. UpdateRotate keeps _center and _distance set to the ground point under the screen
 * center and is rerun after every move. Left-button or one-finger drags start after a small
 * threshold. A two-finger pinch with no spline moves the camera in depth through DoDrag.
 * DragEnabled switches input off together with the sibling CameraZoom and switches the blur effect
 * on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class CameraIsland : MonoBehaviour
{
 public Collider Ground;
 public float Left = -30;
 public float Right = 45f;
 public float Back = -50;
 public float Forward = -16;
 private bool _drag;
 private int _rotate;
 private Vector3 _lastPos;
 private float _distance;
 private float _angle;
 private Camera _camera;
 private Transform _self;
 private Vector3 _center;
 private BlurOptimized _blur;
 private SplineController _spline;
 private bool _dragEnabled = true;
 private float _initialY;
 private float _splineLimit = 1f;

 private void Start()
 {
  // This runs before _blur is fetched, so here it only enables drag and the zoom component.
  DragEnabled = true;
  _self = transform;
  _camera = GetComponent<Camera>();
  UpdateRotate();
  _spline = GetComponent<SplineController>();
  if (_spline != null)
  {
   _spline.Setup();
  }
  _blur = GetComponent<BlurOptimized>();
  if (_blur != null)
  {
   _blur.enabled = false;
  }
  _initialY = _camera.transform.position.y;
  // A zero drag clamps the starting position into bounds and sets its height from depth, which
  // needs _initialY to be stored first.
  DoDrag(Vector3.zero);
 }

 private void UpdateRotate()
 {
  RaycastHit hit;
  var ray = _camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
  // If the ray misses the ground, the previous center and distance are kept.
  if (Ground.Raycast(ray, out hit, 3000f))
  {
   _center = hit.point;
   _distance = (hit.point - _camera.transform.position).magnitude;
  }
 }

 private void Update()
 {
  if (Input.GetMouseButtonDown(0))
  {
   _lastPos = Input.mousePosition;
  }
  if (Input.GetMouseButton(0) && !_drag)
  {
   // This compares the squared pixel distance with 0.05 times the screen width. For a 1000 px wide
   // screen the pointer must move more than about 7.1 px.
   _drag = DragEnabled && (Input.mousePosition - _lastPos).sqrMagnitude > 0.05f * Screen.width;
   if (_drag)
   {
    _lastPos = Input.mousePosition;
   }
  }
  if (Input.GetMouseButtonUp(0))
  {
   _drag = false;
  }
  if (!Input.touchSupported)
  {
   if (Input.GetMouseButtonDown(1))
   {
    _lastPos = Input.mousePosition;
    _rotate = 1;
   }
   if (Input.GetMouseButtonUp(1))
   {
    _rotate = 0;
   }
  }
  else
  {
   if (Input.touchCount > 1)
   {
    if (_spline == null)
    {
     if (Input.touches.Length == 2)
     {
      if (Input.GetTouch(0).phase == TouchPhase.Moved)
      {
       if (Input.GetTouch(1).phase == TouchPhase.Moved)
       {
        Vector2 touchDir = Input.touches[0].rawPosition - Input.touches[1].rawPosition;
        var touchMag = touchDir.magnitude;
        Vector2 normalDir = touchDir.normalized;

        // Each finger's movement is projected onto the line between the fingers. mult is 25 times
        // the sum of those lengths, and DoDrag scales it by 0.05: 2 px per finger gives 100, or 5
        // units in z, negative when the fingers close.
        Vector2 deltaOnVector0 = normalDir * Vector2.Dot(Input.touches[0].deltaPosition, touchDir) / (touchMag);
        Vector2 deltaOnVector1 = normalDir * Vector2.Dot(Input.touches[1].deltaPosition, touchDir) / (touchMag);

        var curMag = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
        var prevMag = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition)).magnitude;
        var zoomIn = curMag < prevMag;
        float mult = 25 * (deltaOnVector0.magnitude + deltaOnVector1.magnitude);
        Vector3 dir = Vector3.zero;
        dir.z = zoomIn ? -mult : mult;
        DoDrag(dir);
       }
      }
     }
    }
    // Any multi-touch gesture cancels a one-finger drag.
    _drag = false;
   }
  }
  if (_drag)
  {
   Vector3 diff = Input.mousePosition - _lastPos;
   if (_spline == null)
   {
    // Screen x maps to world -x and screen y maps to world -z, so a 20 px move to the right shifts
    // the camera 1 unit along -x after DoDrag scales it.
    diff.x = -diff.x;
    diff.z = -diff.y;
    diff.y = 0f;
    DoDrag(diff);
   }
   else
   {
    // Dragging up 100 px lowers SplinePos by 0.02. The result is kept within the spline limit and
    // below 1.
    _spline.SplinePos -= diff.y * 0.0002f;
    _spline.SplinePos = Mathf.Clamp(_spline.SplinePos, 0f, _splineLimit);
    _spline.SplinePos = Mathf.Clamp(_spline.SplinePos, 0f, 0.9999f);
   }
   _lastPos = Input.mousePosition;
  }

  if (_rotate != 0 && _spline == null)
  {
   UpdateRotate();
   if (Input.touchSupported == false)
   {
    _angle += (Input.mousePosition.x - _lastPos.x) * 0.5f;
    _lastPos = Input.mousePosition;
   }
   else
   {
    // The larger squared touch delta of the two fingers drives the angle, which is then held
    // within ±45 degrees.
    var mg0 = Input.touches[0].deltaPosition.sqrMagnitude;
    var mg1 = Input.touches[1].deltaPosition.sqrMagnitude;
    if (mg1 > mg0)
    {
     mg0 = mg1;
    }
    _angle += mg0 * 0.5f * _rotate;
   }
   _angle = Mathf.Clamp(_angle, -45f, 45f);
  }
  if (_spline != null)
  {
   // Whenever a spline is attached, the spline time and the day time are applied every frame from
   // SplinePos, whether or not a drag is active.
   _spline.SetCurrentTime(_spline.SplinePos, true);
   _spline.ApplyDayTime(_spline.SplinePos);
  }
 }

 public bool IsDragging
 {
  get { return _drag; }
 }

 private void DoRotate()
 {
  var target = Quaternion.Euler(27f + 0f, 0f + _angle, 0f);
  _self.rotation = target;
  var pos = (target) * new Vector3(0f, 0f, -_distance) + _center;
  _self.position = pos;
 }

 public void DoDrag(Vector3 dir)
 {
  Vector3 pos = _self.position;
  pos += dir * 0.05f;
  pos.x = Mathf.Clamp(pos.x, Left, Right);
  pos.z = Mathf.Clamp(pos.z, Back, Forward);
  // depthRatio runs from 0 at Back to 1 at Forward, and Forward must differ from Back. At z = -33
  // with the defaults, depthRatio is 0.5 and the height is _initialY + 3.
  var depthRatio = (pos.z - Back) / (Forward - Back);
  pos.y = _initialY + 6f * depthRatio;
  _self.position = pos;
  // Recomputes the ground center and distance for the new pose.
  UpdateRotate();
 }

 public bool DragEnabled
 {
  get { return _dragEnabled; }
  set
  {
   _dragEnabled = value;
   if (!value)
   {
    _drag = false;
   }
   if (_blur != null)
   {
    _blur.enabled = !_dragEnabled;
   }
   // Enabling or disabling drag also enables or disables zoom input on the sibling CameraZoom, if
   // one is present.
   var zoom = GetComponent<CameraZoom>();
   if (zoom != null)
   {
    zoom.Enabled = value;
   }
  }
 }

 public bool HaveSpline
 {
  get { return _spline != null; }
 }

 public void SetSpline(SplineController spline)
 {
  _spline = spline;
  if (_spline == null)
  {
   // Removing the spline snaps the camera back into the x/z bounds and the depth-based height.
   DoDrag(Vector3.zero);
  }
 }

 public void SetSplineLimit(float limit)
 {
  _splineLimit = limit;
 }

 public float SplineLimit
 {
  get { return _splineLimit; }
 }
}
