/*
 * Zooms by changing the orthographic size or the field of view from the scroll wheel or a
 * two-finger pinch, and then clamps the value between MaxZoom and MinZoom. MaxZoom is the smaller
 * bound, so a larger value shows a wider view. Start begins fully zoomed out at MinZoom. The
 * Enabled flag gates only the input in Update, so Zoom still works while input is off.
 */
using UnityEngine;

class CameraZoom : MonoBehaviour
{
  private Camera _camera;
  public int MaxZoom = 320;
  public int NormZoom = 500;
  public int MinZoom = 680;

  public void Start()
  {
    _camera = GetComponent<Camera>();
    if (_camera.orthographic)
    {
      _camera.orthographicSize = MinZoom;
    }
    else
    {
      _camera.fieldOfView = MinZoom;  
    }
    Enabled = true;
  }

  public bool Enabled { get; set; }

  public void Update()
  {
    if (!Enabled)
    {
      return;
    }
    if (!Input.touchSupported)
    {
        if (_camera.orthographic)
        {
            // Each scroll step changes the value by (NormZoom - MaxZoom) / 6, which is 30 with the
            // defaults. Scrolling up lowers the value and zooms in.
            _camera.orthographicSize -= Input.mouseScrollDelta.y*(NormZoom - MaxZoom)/6f;
        }
        else
        {
            _camera.fieldOfView -= Input.mouseScrollDelta.y*(NormZoom - MaxZoom)/6f;      
        }
    }
    else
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

            Vector2 deltaOnVector0 = normalDir * Vector2.Dot(Input.touches[0].deltaPosition, touchDir) / (touchMag);
            Vector2 deltaOnVector1 = normalDir * Vector2.Dot(Input.touches[1].deltaPosition, touchDir) / (touchMag);

            var curMag = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
            var prevMag = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition)).magnitude;
            var zoomIn = curMag < prevMag;
            // With the defaults, mult is 1.8 per pixel of projected finger movement, so 5 px per
            // finger changes the value by 18. Fingers moving closer raise the value, which zooms
            // out.
            float mult = 0.01f*(NormZoom - MaxZoom) * (deltaOnVector0.magnitude + deltaOnVector1.magnitude);
            if (_camera.orthographic)
            {
              if (zoomIn)
              {
                _camera.orthographicSize += mult;
              }
              else
              {
                _camera.orthographicSize -= mult;
              }
            }
            else
            {
              if (zoomIn)
              {
                _camera.fieldOfView += mult;
              }
              else
              {
                _camera.fieldOfView -= mult;
              }
            }
          }
        }        
      }
    }
    // This clamp runs on every enabled frame, so values changed from elsewhere between frames are
    // also pulled back into range.
    if (_camera.orthographic)
    {
      _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize, MaxZoom, MinZoom);
    }
    else
    {
      _camera.fieldOfView = Mathf.Clamp(_camera.fieldOfView, MaxZoom, MinZoom);
    }
  }

  /// <summary>
  /// A positive delta zooms in, and the result is clamped at once. It relies on Start having
  /// fetched the camera.
  /// </summary>
  public void Zoom(float delta)
  {
    if (_camera.orthographic)
    {
      _camera.orthographicSize -= delta;
      _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize, MaxZoom, MinZoom);
    }
    else
    {
      _camera.fieldOfView -= delta;
      _camera.fieldOfView = Mathf.Clamp(_camera.fieldOfView, MaxZoom, MinZoom);
    }
  }
}
