/*
 * Player trigger that moves the camera and game state into a map zone. On entry it records the
 * zone as visited, asks CameraFollow to transition to the _mins/_maxs area, and tells GameManager
 * about the new scene. When that transition succeeds, it also respawns a fresh copy of an inactive
 * template object, which ResetScene and OnDeactivate manage.
 */
using UnityEngine;

public class SceneTrigger : PlayerTrigger
{
    [SerializeField]
    private string _scenePrefix;

    [SerializeField]
    private int _mapPoxX;
    [SerializeField]
    private int _mapPosY;
    [SerializeField]
    private bool _aboveGround;

    [SerializeField]
    private GameObject _toSpawnOnTrigger;
    private GameObject _spawned;

    [SerializeField]
    private Zone _zone;

    private AudioClip _music;


    public Vector2Int _mins;
    public Vector2Int _maxs;

    [SerializeField]
    private Vector3 _cameraOffset;

    [SerializeField]
    private bool _resets;
    [SerializeField]
    private bool _resetHealth;

    private GameManager _gameManager;

    private void Awake()
    {
        // The template stays hidden; only the copies made by ResetScene are switched on.
        if (_toSpawnOnTrigger)
        {
            _toSpawnOnTrigger.SetActive(false);
        }
    }

    private void Start()
    {
        _gameManager = GameManager.instance;
        _music = _gameManager.ZoneDataManager.GetZoneData(_zone).Music;
    }

    private void Update()
    {
    }

    protected override void OnPlayerEnter()
    {
        base.OnPlayerEnter();

        if (_gameManager == null)
        {
            _gameManager = GameManager.instance;
        }

        _gameManager.VisitedZones.AddElementWithCheck(_zone.ToString(), false);

        if (CameraFollow.instance.TransitionScene(_mins, _maxs, this, _aboveGround, _zone, _cameraOffset))
        {
            ResetScene(true);

            // The scene key is the two map coordinates joined by a space, so 3 and -1 give "3 -1".
            // This trigger itself is passed only when the camera transition succeeded.
            GameManager.instance.NewScene(_mapPoxX.ToString() + " " + _mapPosY.ToString(), true, _gameManager.ZoneDataManager.GetZoneData(_zone).Music, _mapPosY, this);
        }
        else
        {
            GameManager.instance.NewScene(_mapPoxX.ToString() + " " + _mapPosY.ToString(), false, _gameManager.ZoneDataManager.GetZoneData(_zone).Music, _mapPosY);
        }
        
    }

    public void ResetScene(bool force = false)
    {
        if (force || _resets)
        {
            if (_toSpawnOnTrigger)
            {
                if (_spawned != null)
                {
                    Destroy(_spawned);
                }
                // The copy is parented here while keeping its world position, and it starts
                // inactive like the template, hence the SetActive call.
                _spawned = Instantiate(_toSpawnOnTrigger, transform, true);
                _spawned.SetActive(true);
            }
        }
    }

    public void OnDeactivate()
    {
        if (_spawned != null)
        {
            Destroy(_spawned);
        }
    }
}
