/*
 * Places the camera every frame on an orbit around a stored center point, at a fixed distance,
 * with pitch DefaultX and yaw DefaultY plus an accumulated angle. Other components steer it only
 * by setting the center, the distance or the angle.
 */
using UnityEngine;

class CameraRotate : MonoBehaviour
{

    public float DefaultX = 35;
    public float DefaultY = 225;

    private float _angle;
    private Camera _camera;
    private Vector3 _center;
    private float _distance = 21.0f;

    public void Start()
    {
        _camera = GetComponent<Camera>();
    }

    public void Update()
    {
        if (!Input.touchSupported)
        {
            if (Input.GetMouseButtonDown(1))
            {
                // A right click logs the current center when no touch input is available.
                Helper.Log(_center.ToString());

            }
        }
        var target = Quaternion.Euler(DefaultX, DefaultY + _angle, 0f);
        _camera.transform.rotation = target;
        // The camera sits _distance behind the center along the rotated forward axis. With no
        // rotation and the default 21, it sits 21 units behind on z.
        var pos = (target)*new Vector3(0f, 0f, -_distance) + _center;
       _camera.transform.position = pos;
    }

  public Vector3 GetCenter()
  {
    return _center;
  }

  public void SetCenter(Vector3 pos)
  {
    _center = pos;
  }

  public void Rotate(float delta)
  {
    _angle += delta;
  }

  public float Angle
  {
    get { return _angle; }
  }

  public void SetDistance(float val)
  {
    _distance = val;
  }
}
