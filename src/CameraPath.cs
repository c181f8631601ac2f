/*
 * Puts the main camera on this object's spline: Enable binds the camera transform as the
 * interpolator's target and restarts the path from time zero.
 */
using UnityEngine;

[RequireComponent(typeof(SplineController))]

class CameraPath : MonoBehaviour {

    private SplineController _spline;
	
    private SplineInterpolator _interpolator;
    public SplineController Spline
    {
        get { return _spline; }
    }


    public void Enable()
    {
        // Only the first call finds the components and runs Setup, so repeated Enable calls only
        // retarget and rewind.
        if (_interpolator == null)
        {            
            _spline = GetComponent<SplineController>();
            _interpolator = GetComponent<SplineInterpolator>();
            _spline.Setup();
        }

		_interpolator.Target = Camera.main.transform;
		_spline.SetCurrentTime(0, true);		
    }
    
}
