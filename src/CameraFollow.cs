/*
 * A single camera rig eases toward a target each frame, adds Perlin-noise shake scaled by a saved
 * preference, and snaps the camera to a 1/16 unit grid. TransitionScene switches rooms: it sets
 * world bounds from room indices, rebuilds _grid sized to the room, freezes time, and then either
 * lets LateUpdate slide the rig on unscaled time or finishes at once through
 * FinishSceneTransition, which restores time. GetClampedValue keeps a position inside the current
 * bounds minus padding. Shake records a start time that LateUpdate decays from.
 */
using System;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{

	public static CameraFollow instance;

	/// <summary>
	/// Seconds for a room slide, measured in unscaled time.
	/// </summary>
	private const float TransitionDuration = 0.75f;
	private const float MinimumPlayerPosition = 3.5f;

	[SerializeField] private Material _material;
	
	private ZoneDataManager _zoneDataManager;
	private GameManager _gameManager;
	private Gravity _gravity;
	private RegularJump _jump;

	public GameObject target;
	public float _speed;
	public float _distanceRatio;
	public Transform targetPivot;
	public float horizontalBound;
	public float verticleBound;
	[SerializeField] private Transform _player;
	[SerializeField] private AStarGrid _grid;
	private Transform _this;
	private bool _sceneTransition;
	private bool _playerTransition;
	private bool _zoneTransition;
	private Vector2 _transitionStart;
	private Vector2 _transitionEnd;
	private Vector2 _playerTransitionStart;
	private Vector2 _playerTransitionEnd;
	private float _transitionStartTime;
	private Vector2Int _currentMins;
	private Vector2Int _currentMaxs;
	private SceneTrigger _currentScene;
	private SceneTrigger _previousScene;
	private bool _aboveGround;
	private bool _darknessTransition;
	private ZoneData _currentZone;
	private ZoneData _previousZone;

	[SerializeField]
	private Vector2 _origin;

	/// <summary>
	/// World size of one room cell; TransitionScene multiplies room indices by these to get bounds.
	/// </summary>
	public const float SCREEN_WIDTH = 30;
	public const float SCREEN_HEIGHT = 17;

	private Vector2 lookOffset;
	[SerializeField]
	private float minX;
	[SerializeField]
	private float maxX;
	[SerializeField]
	private float minY;
	[SerializeField]
	private float maxY;

	[SerializeField]
	private float m_XPadding;
	[SerializeField]
	private float m_YPadding;

	[SerializeField]
	private float overwriteMinX;
	[SerializeField]
	private float overwriteMaxX;
	[SerializeField]
	private float overwriteMinY;
	[SerializeField]
	private float overwriteMaxY;

	[SerializeField]
	private bool overwriteConstrainX;
	[SerializeField]
	private bool overwriteConstrainY;

	[SerializeField]
	private float _previewSpeed;
	private bool _previewingRoom;

	[Range(0, 1)]
	public float cameraSpeed;

	//Shaking
	public float shakeSpeed;
	public float shakeIntensity;
	public float shakeDampening;
	public GameObject cam;
	public Camera cameraComponent;
	[SerializeField]
	private float shakeStart;
	[SerializeField]
	private float shakeDuration;
	[SerializeField]
	private float shakeScale;
	[SerializeField]
	private float preferenceScale;

	/// <summary>
	/// Copy of the inspector shake speed, restored when Shake gets no usable speed.
	/// </summary>
	float shakeSpeedRegular;

	public float PreferenceScale
	{
		get
		{
			return preferenceScale;
		}
	}

	private void Awake()
	{
		// The first instance to wake claims the static; any other destroys its whole GameObject.
		if (instance == null)
		{
			instance = this;
		}

		if (instance != this)
		{
			Destroy(gameObject);
		}
	}

	void Start()
	{
		shakeSpeedRegular = shakeSpeed;
		cameraComponent = Camera.main;
		_this = transform;
		_gravity = Gravity.instance;
		_jump = _gravity.gameObject.GetComponent<RegularJump>();
		_gameManager = GameManager.instance;
		_zoneDataManager = _gameManager.ZoneDataManager;
		_currentZone = _zoneDataManager.GetZoneData(Zone.Starting);
		
		shakeSpeedRegular = shakeSpeed;

		// shake_amount 3 maps to 3, 2 to 1, 1 to 0.6 and 0 to 0.2. Any other value turns shake
		// off. A missing key reads as ShakeMenuItem's default 2 ("Full"), so it gives 1.
		if (PlayerPrefs.GetInt("shake_amount", 2) == 3)
		{
			preferenceScale = 3;
		}
		else if (PlayerPrefs.GetInt("shake_amount", 2) == 2)
		{
			preferenceScale = 1;
		}
		else if (PlayerPrefs.GetInt("shake_amount", 2) == 1)
		{
			preferenceScale = 0.6f;
		}
		else if (PlayerPrefs.GetInt("shake_amount", 2) == 0)
		{
			preferenceScale = 0.2f;
		}
		else
		{
			preferenceScale = 0;
		}

		// camera_priority 0 to 10 maps to 0 to 1, clamped. For example, 5 gives 0.5, which moves
		// _distanceRatio halfway to 1, and a missing key reads as 0 and leaves it unchanged.
		float cameraDistance = Mathf.InverseLerp(0, 10, PlayerPrefs.GetInt("camera_priority"));

		_distanceRatio = Mathf.Lerp(_distanceRatio, 1.0f, cameraDistance);
	}

	void Update()
	{
		
	}

	private void LateUpdate()
	{
		// A scene transition runs on unscaled time, since game time is frozen until it finishes.
		if (_sceneTransition)
		{
			float progress = (Time.unscaledTime - _transitionStartTime) / TransitionDuration;
			_this.position = Vector2.Lerp(_transitionStart, _transitionEnd, progress);
			if (progress >= 1)
			{
				FinishSceneTransition();
			}
		}

		// Eases toward the target position times _distanceRatio, so a ratio below 1 pulls the rig
		// toward the world origin; with _speed 5 at 60 fps it closes about 8% of the gap each
		// frame.
		transform.position = Vector3.Lerp(transform.position, target.transform.position * _distanceRatio, _speed * Time.deltaTime);

		// Perlin noise in 0..1 is remapped to -1..1 on separate axes, scaled by intensity and
		// preference; z stays at -10.
		cam.transform.position = new Vector3(transform.position.x + (Mathf.PerlinNoise(Time.time * shakeSpeed, 0) * 2 - 1) * shakeIntensity * preferenceScale,
			transform.position.y + (Mathf.PerlinNoise(0, Time.time * shakeSpeed) * 2 - 1) * shakeIntensity * preferenceScale, -10);

		// Falls linearly from shakeScale/shakeDampening at shakeStart to 0 at start plus duration,
		// and is used on the next frame. For example, duration 0.25, scale 1 and dampening 2 give
		// 0.5 at the start and 0.25 after 0.125 s.
		shakeIntensity = Mathf.InverseLerp(shakeStart + shakeDuration, shakeStart, Time.time) * (shakeScale/(shakeDampening));

		// Rounds to the nearest 1/16 unit: 2.03 becomes 32.48, rounds to 32, and ends as 2.0.
		float x = Mathf.Round(cam.transform.position.x * 16) / 16;
		float y = Mathf.Round(cam.transform.position.y * 16) / 16;

		cam.transform.position = new Vector3(x, y, cam.transform.position.z);
	}

	public void FinishSceneTransition()
	{
		// Restores the time frozen by TransitionScene and clears the flags so LateUpdate stops
		// sliding.
		Time.timeScale = 1;
		_sceneTransition = false;
		_playerTransition = false;
		_zoneTransition = false;

		if (_previousScene != null)
		{
			// The room being left is notified only once the move is complete.
			_previousScene.OnDeactivate();
		}
		// Places the rig at the clamped end point, which is an instant cut when TransitionScene
		// calls this directly.
		_this.position = _transitionEnd;

		if (_playerTransition)
		{
			_player.position = _playerTransitionEnd;
		}
	}

	private Vector3 m_TempVector;

	public Vector2 GetClampedValue(Vector2 input)
	{
		Vector2 returnValue = input;

		// Equal bounds pin the axis to that value with no padding. Otherwise the axis is clamped
		// between bounds shrunk by padding, e.g. minX 0, maxX 60 and padding 15 limit x to 15..45.
		if (minX == maxX)
		{
			returnValue = new Vector3(minX, returnValue.y, -10);
		}
		else
		{
			returnValue = new Vector3(Mathf.Clamp(returnValue.x, minX + m_XPadding, maxX - m_XPadding), returnValue.y, -10);
		}

		if (minY == maxY)
		{
			returnValue = new Vector3(returnValue.x, minY, -10);
		}
		else
		{
			returnValue = new Vector3(returnValue.x, Mathf.Clamp(returnValue.y, minY + m_YPadding, maxY - m_YPadding), -10);
		}

		return returnValue;
	}

	public bool TransitionScene(Vector2Int mins, Vector2Int maxs, SceneTrigger sceneTrigger, bool aboveGround, Zone zone, Vector3 cameraOffset)
	{
		// Bounds equal to the current room change nothing, and false tells the caller no
		// transition started.
		if (mins == _currentMins && maxs == _currentMaxs)
		{
			return false;
		}

		_previousScene = _currentScene;
		_currentScene = sceneTrigger;
		
		// Compared before _aboveGround is overwritten, so it flags a change between above and
		// below ground.
		_darknessTransition = (aboveGround != _aboveGround);

		_aboveGround = aboveGround;

		_currentMins = mins;
		_currentMaxs = maxs;
		
		// Example: origin (0,0), mins (1,0) and maxs (2,1) give x 30..60 and y 0..17.
		minX = _origin.x + mins.x * SCREEN_WIDTH;
		maxX = _origin.x + maxs.x * SCREEN_WIDTH;
		minY = _origin.y + mins.y * SCREEN_HEIGHT;
		maxY = _origin.y + maxs.y * SCREEN_HEIGHT;

		Vector3 roomCentre = new Vector3((minX + maxX) / 2, (minY + maxY) / 2);
		// Counts cells inclusively, so that same room gives (2*30, 2*17) = (60, 34) around centre
		// (45, 8.5).
		Vector2Int gridSize = new Vector2Int((int)((maxs.x - mins.x + 1) * SCREEN_WIDTH), (int)((maxs.y - mins.y + 1) * SCREEN_HEIGHT));
		_grid.CreateGrid(gridSize, roomCentre);

		_transitionStart = _this.position;
		_transitionEnd = GetClampedValue(target.transform.position);
		// Time is frozen before the branch below; only FinishSceneTransition sets it back to 1.
		Time.timeScale = 0;
		_transitionStartTime = Time.unscaledTime;

		// Needs _currentZone already set, which Start does with the starting zone.
		if (zone != _currentZone.Zone)
		{
			_zoneTransition = true;
			_previousZone = _currentZone;
			_currentZone = _zoneDataManager.GetZoneData(zone);
		}
		
		// When this returns true, LateUpdate runs the transition with time frozen. Otherwise it
		// completes at once.
		if (_gameManager.HasZoneTransistionBeenHandled(true))
		{
			_sceneTransition = true;
		}
		else
		{
			FinishSceneTransition();
		}

		return true;
	}

	public void Shake(float duration = 0.25f, float scale = 1, float speed = 0)
	{
		// A speed under 0.01, including the default 0, falls back to the speed saved in Start.
		if (speed < 0.01f)
		{
			shakeSpeed = shakeSpeedRegular;
		}
		else
		{
			shakeSpeed = speed;
		}
		// LateUpdate derives intensity from these values, so a new call restarts the decay.
		shakeStart = Time.time;
		shakeScale = scale;
		shakeDuration = duration;
	}

	public void ChangeCameraSize(float size)
	{
		cameraComponent.orthographicSize = size;
	}

	public void ChangeTarget(GameObject newTarget)
	{
		target = newTarget;
	}

	public void ConstrainCam(float xMin, float xMax, float yMin, float yMax)
	{
		// Setting plain bounds also clears any override flags.
		overwriteConstrainX = false;
		overwriteConstrainY = false;

		minX = xMin;
		maxX = xMax;
		minY = yMin;
		maxY = yMax;
	}

	public void OverwriteConstrainCam(float xMin, float xMax, float yMin, float yMax, bool x, bool y)
	{
		overwriteConstrainX = x;
		overwriteConstrainY = y;

		overwriteMinX = xMin;
		overwriteMaxX = xMax;
		overwriteMinY = yMin;
		overwriteMaxY = yMax;
	}

	public void PreviewRoom(bool active)
	{
		_previewingRoom = active;
	}

}
