/*
 * Fires one projectile at a time from a hidden template view: DoRun clones the template and
 * returns the flight time, and DoUpdate, called each frame, moves the clone through a start delay,
 * the flight and a short linger before destroying it. _delay and _dieDelay hold -1 once their
 * phase is over, and a null _bullet means the controller is free for the next shot.
 */
using UnityEngine;

internal class AmmoController
{
    private readonly AmmoView _sampleView;

    private Transform _bullet;

    private Vector3 _target;

    private float _curTime;

    private float _fullTime;

    private float _delay = -1;

    private Vector3 _startPos;

    private AudioClip _hitSound;

    private float _dieDelay = -1;

    private StaticData.TrajectoryType _trajectory;

    private bool _playHitFx;

    public AmmoController(AmmoView bullet)
    {
        _sampleView = bullet;
        // The template stays inactive and serves only as a source for clones.
        _sampleView.gameObject.SetActive(false);
        View = _sampleView;
    }

    public AmmoView View { get; private set; }

    public float DoRun(Vector3 target, float speed, float delay, 
        StaticData.TrajectoryType trajectory, AudioClip hit = null, bool playHitFx = true)
    {
        // A shot still waiting, in flight or fading out blocks a new one, and 0 is returned as its
        // flight time.
        if (_delay > 0 || _dieDelay > 0 || _bullet != null)
            return 0;
        
        _playHitFx = playHitFx;
        _trajectory = trajectory;
        _hitSound = hit;
        _target = target;
        _target.y += .01f;
        _delay = delay;
        _sampleView.gameObject.SetActive(true);
        _bullet = Helper.Clone<Transform>(_sampleView.gameObject, null);
        _sampleView.gameObject.SetActive(false);
        
        // Flight time is distance over speed, 1.5 times longer for indirect shots: 20 units at
        // speed 10 take 2 seconds, or 3 when indirect.
        _curTime = (_target - _bullet.position).magnitude/speed;
        if (_trajectory == StaticData.TrajectoryType.Indirect)
            _curTime *= 1.5f;
        _bullet.gameObject.SetActive(false);

        return _curTime;
    }

    public void DoUpdate()
    {
        if (_bullet == null)
            return;
        
        float dt = Time.deltaTime;

        if (_dieDelay > 0)
        {
            _dieDelay -= dt;
            if (_dieDelay <= 0)
            {
                GameObject.Destroy(_bullet.gameObject);
                _bullet = null;
                _dieDelay = -1;
            }
            return;
        }
        else
            if (_delay > -.5f)
        {
            // While waiting, the clone stays hidden; when the delay passes, the overshoot becomes
            // this frame's step, so 0.02 left and a 0.05 frame move the bullet 0.03 seconds into
            // its flight.
            _delay -= dt;
            if (_delay < 0)
            {
                _bullet.gameObject.SetActive(true);
                _bullet.SetParent(_sampleView.FlyParent, true);
                _fullTime = _curTime;
                _startPos = _bullet.position;
                dt = -_delay;
                _delay = -1f;
            }
        }
        
        if (_delay > -.5f)
                return;
        
        _curTime -= dt;

        // k1 runs from 1 to 0 over the flight and k2 from 0 to 1, placing the bullet along the
        // straight line from start to target.
        float k1 = _curTime/_fullTime;
        float k2 = 1 - k1;

        Vector3 dir = _target - _startPos;
        Vector3 pos = _startPos + dir*k2;
        if (_trajectory == StaticData.TrajectoryType.Indirect)
        {
            // The indirect arc peaks at the midpoint: 50 × 0.5 × 0.5 puts it 12.5 above the
            // target.
            pos.y = _target.y + 50f * k2 * k1;
        }
        else
        {
            // Direct shots hold a flat height, the higher of the start height and half a unit
            // above the target.
            pos.y = Mathf.Max(_startPos.y, _target.y + .5f);
        }

        // A position more than 1000 units out on x ends the flight at once, snapping to the target
        // and removing the bullet after half a second.
        if (Mathf.Abs(pos.x) > 1000)
        {
            _dieDelay = .5f;
            _bullet.position = _target;
        }
        else
        {

            _bullet.position = pos;
            if (_curTime <= 0)
            {
                // On arrival the hit sound plays and the view's DoHit sets how long the bullet
                // lingers; without an AmmoView it lingers half a second.
                var ammoView = _bullet.GetComponent<AmmoView>();
                if (ammoView != null)
                {
                    ammoView.PlaySound(_hitSound);
                    _dieDelay = ammoView.DoHit(_playHitFx);
                }
                else
                    _dieDelay = .5f;
                _bullet.position = _target;
            }
            else
                if (_curTime > 0.1f)
            {
                // Turns to face the target only while more than 0.1 seconds remain.
                _bullet.rotation = Quaternion.LookRotation(_target - _bullet.position, new Vector3(0f, 1f, 0f));
            }
        }
    }
}
