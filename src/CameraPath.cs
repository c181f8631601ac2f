using UnityEngine;

[RequireComponent(typeof(SplineController))]

class CameraPath : MonoBehaviour {

    private SplineController _spline;
	
    private SplineInterpolator _interpretator;
    public SplineController Spline
    {
        get { return _spline; }
    }


    public void Enable()
    {
        // Components are looked up and the spline set up only on the first call; later calls reuse
        // them.
        if (_interpretator == null)
        {            
            _spline = GetComponent<SplineController>();
            _interpretator = GetComponent<SplineInterpolator>();
            _spline.Setup();
        }

		_interpretator.Target = Camera.main.transform;
		// Every call restarts the fly-through from time zero.
		_spline.SetCurrentTime(0, true);		
    }
    
}
