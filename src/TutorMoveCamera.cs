/// <summary>
/// Eases the main camera toward a target ground position, and optionally toward a target zoom, a
/// little more each frame. It works on a battle camera's Center when one is attached and on the
/// island camera's transform otherwise. The target is cleared once it is reached. This action never
/// overrides IsFinished, so it reports finished at once and the easing runs only while DoUpdate
/// keeps being called.
/// </summary>
internal class TutorMoveCamera : TutorAction
{
	private int _cameraX;

	private int _cameraY;

	private readonly int _cameraSize;

	private float _cameraSpeed;

	public TutorMoveCamera(utils.JSONNode node)
	{
		_cameraX = node.GetInt("CameraX", 0);
		_cameraY = node.GetInt("CameraY", 0);
		_cameraSize = node.GetInt("CameraSize", 0);
		_cameraSpeed = node.GetFloat("CameraSpeed", 1f);
	}

	public override void DoUpdate()
	{
		base.DoUpdate();
		MoveCamera();
	}

	private void MoveCamera()
	{
		// A target of (0,0) means nothing to do, so this check also stops all movement once the
		// target has been reached and cleared.
		if (UnityEngine.Camera.main == null || (_cameraX == 0 && _cameraY == 0))
		{
			return;
		}
		// Each frame covers the fraction step of the remaining distance. For example, with speed
		// 1, deltaTime 0.02 and x going from 0 to 10, x moves by 0.2.
		float step = _cameraSpeed * UnityEngine.Time.deltaTime;
		BattleCamera battleCamera = UnityEngine.Camera.main.GetComponent<BattleCamera>();
		CameraIsland islandCamera = UnityEngine.Camera.main.GetComponent<CameraIsland>();
		bool reachedY;
		bool reachedX;
		bool reachedSize = false;
		if (battleCamera != null)
		{
			UnityEngine.Vector3 center = battleCamera.Center;
			center.x += (_cameraX - center.x) * step;
			center.z += (_cameraY - center.z) * step;
			battleCamera.Center = center;
			reachedY = Helper.IsEqual(center.z, _cameraY, 0.1f);
			reachedX = Helper.IsEqual(center.x, _cameraX, 0.1f);
			// A battle camera counts its size as reached up front, so only a positive CameraSize
			// makes the zoom test matter.
			reachedSize = true;
		}
		else
		{
			UnityEngine.Vector3 position = islandCamera.transform.position;
			position.x += (_cameraX - position.x) * step;
			position.z += (_cameraY - position.z) * step;
			islandCamera.transform.position = position;
			reachedY = Helper.IsEqual(position.z, _cameraY, 0.1f);
			reachedX = Helper.IsEqual(islandCamera.transform.position.x, _cameraX, 0.1f);
		}
		if (_cameraSize > 0)
		{
			if (UnityEngine.Camera.main.orthographic)
			{
				UnityEngine.Camera.main.orthographicSize += (_cameraSize - UnityEngine.Camera.main.orthographicSize) * step;
				reachedSize = Helper.IsEqual(UnityEngine.Camera.main.orthographicSize, _cameraSize, 0.1f);
			}
			else
			{
				UnityEngine.Camera.main.fieldOfView += (_cameraSize - UnityEngine.Camera.main.fieldOfView) * step;
				reachedSize = Helper.IsEqual(UnityEngine.Camera.main.fieldOfView, _cameraSize, 0.1f);
			}
		}
		// Speed grows by deltaTime every frame, so the approach speeds up the longer it runs.
		_cameraSpeed += UnityEngine.Time.deltaTime;
		if (reachedX && reachedY && (_cameraSize == 0 || reachedSize))
		{
			_cameraX = 0;
			_cameraY = 0;
		}
	}
}
