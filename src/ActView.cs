/*
 * Runs one act's island map. Awake caches the camera path, the AdventureView children and the
 * CharactersStorage, and routes every island click to OnAdventureClick. Enable fills the first 20
 * islands with act-1 adventure data and hides the rest. The spline helpers turn an island index
 * into a camera spline time.
 */
using System;
using System.Linq;
using UnityEngine;

public class ActView : MonoBehaviour
{
    private CameraPath _cameraPath;
    private CharactersStorage _storage;

    private AdventureView[] _missions;

    public Action<AdventureView> OnAdventureClick;

    private void Awake()
    {
        // Awake can run more than once, so a cached camera path ends it early and island clicks
        // are not subscribed twice.
        if (_cameraPath != null) return;

        _cameraPath = GetComponentInChildren<CameraPath>();
        _missions = GetComponentsInChildren<AdventureView>();
        _storage = GetComponent<CharactersStorage>();

 
        foreach (var mission in _missions)
        {
            mission.OnClick += OnMissionClick;
        }
    }

    private void OnMissionClick(AdventureView adventureView)
    {
        if(OnAdventureClick != null)
        {
            OnAdventureClick(adventureView);
        }
    }

    public SplineController CameraSpline { get { return _cameraPath.Spline; } }

    public void Enable()
    {
        _cameraPath.Enable();
        for (int i = 0; i < _missions.Length; i++)
        {
            if(i < 20)
            {
                // Island numbers are 1-based, so child i gets the adventure whose Island is i + 1.
                var data = DataStorage.Adventures.Values.FirstOrDefault(x => x.Act == 1 && x.Island == i + 1);
                _missions[i].Setup(data, _storage);
            }
            else
            {
                _missions[i].gameObject.SetActive(false);
            }
            
        }
    }

    public float GetSplinePosForLastIsland()
    {
        var index = 1;

        // The scan starts at child 1 and stops at the first island that cannot be clicked. For
        // example, if islands 0 to 3 can be clicked and 4 cannot, index stops at 4 and island 3 is
        // used. If every island can be clicked, the last one is used.
        for (; index < _missions.Length; index++)
        {
            if (!_missions[index].CanClick)
                break;
        }

        return GetSplinePosForIsland(index - 1);
    }

    public float GetSplinePosForIsland(int island)
    {
        var mission = _missions[island];
        // The search starts at spline time 0 for islands 0 to 3. Past that it starts at (island -
        // 2) / 30, so island 8 starts at 6/30 = 0.2.
        var pos = island > 3 ? (island - 2)/30f : 0;
        var missionPos = mission.BossPlace.position;

        var camPos = _cameraPath.Spline.GetPosForTime(pos);
        var diff = camPos - missionPos;

        // The time moves forward in steps of 0.001 until the squared vertical offset times 1.3 is
        // at least the squared z offset, or until the end of the spline.
        while (diff.z * diff.z > diff.y * diff.y * 1.3f && pos < 1)
        {
            pos += 0.001f;
            diff = _cameraPath.Spline.GetPosForTime(pos) - missionPos;
        }

        return pos;
    }

}
