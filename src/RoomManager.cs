/*
 * Builds a random grid of rooms and moves play between them. PlaceRooms grows a layout outward
 * from (0,0): each PlaceRoom call draws a cell from the _potentialPositions frontier and stores a
 * Room keyed by that cell in _placedRooms, and basic and empty rooms add their free neighbours to
 * the frontier. Markers are then spawned for all rooms and for the frontier cells that remain. A
 * room's prefab is only created when the room is first entered, in SetRoomActive, and RoomObject
 * reports exits through TriggerRoomChange.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One grid cell. Object and RoomObjectScript stay null until the room is first activated, and
/// because this is a struct, any change made to a copy must be stored back into _placedRooms.
/// </summary>
public struct Room
{
    public Vector2Int Position;
    public RoomType RoomType;
    public GameObject Object;
    public RoomObject RoomObjectScript;
    public int ID;

    public Room(Vector2Int position, RoomType roomType, GameObject obj, RoomObject roomObject, int id)
    {
        Position = position;
        RoomType = roomType;
        Object = obj;
        RoomObjectScript = roomObject;
        ID = id;
    }

    /// <summary>
    /// UP adds (0,1); NONE adds nothing and returns Position itself.
    /// </summary>
    public Vector2Int RelativePosition(Direction direction)
    {
        return Position + RoomManager.DirectionToRelativePosition(direction);
    }
}

public class RoomManager : MonoBehaviour
{
    public static RoomManager instance;

    public EnemyPicker enemyPicker;


    // Room counts
    [SerializeField] private int _roomsToPlacePublic;
    [SerializeField] private int _deadEndBattlesToPlacePublic;
    [SerializeField] private int _deadEndStoresToPlacePublic;
    /// <summary>
    /// Working counters, reloaded from the serialized counts on each PlaceRooms call and
    /// decremented only when a room of that exact type is placed.
    /// </summary>
    private int _roomsToPlace;
    private int _deadEndBattlesToPlace;
    private int _deadEndStoresToPlace;

    [SerializeField] private GameObject _mapMarker;
    [SerializeField] private GameObject _dummyMapMarker;
    [SerializeField] private GameObject _potentialMarker;
    [SerializeField] private GameObject _emptyMarker;
    [SerializeField] private GameObject _battleMarker;
    [SerializeField] private GameObject _storeMarker;
    List<GameObject> _placedMarkers = new List<GameObject>();
    /// <summary>
    /// Free cells next to basic or empty rooms; each cell appears at most once and is removed when
    /// it is drawn.
    /// </summary>
    List<Vector2Int> _potentialPositions = new List<Vector2Int>();

    // Prevent these absolute positions from being populated
    [SerializeField] private List<Vector2Int> _initialBlockedPositions = new List<Vector2Int>();

    // Controlling randomness.
    [Range(0, 1)] [SerializeField] private float _chanceToPlaceEmptyRoom = 0.1f;
    [Range(0, 1)] [SerializeField] private float _chanceToPlaceDummyRoom = 0.1f;

    [Header("Dummy Rooms will not be spawned if there are fewer than the minimum potential rooms.")][SerializeField] private float _minimumPotentialPositions = 5;
    /// <summary>
    /// Sum of _minimumPotentialPositions and the dead-end counts. With 5, 3 battles and 2 stores it
    /// is 10, so dummies are rolled only while more than 10 frontier cells remain.
    /// </summary>
    private float _minimumPotentialPositionsPrivate;

    List<Direction> _directions = new List<Direction> { Direction.UP, Direction.DOWN, Direction.LEFT, Direction.RIGHT};


    bool _justPlacedDummyRoom = false;

    /// <summary>
    /// Next room ID. It is never reset, so IDs keep increasing across regenerated layouts, and
    /// blocked cells take IDs too.
    /// </summary>
    int _index = 0;


    // One room at a time will be activated
    [SerializeField] private Dictionary<Vector2Int, Room> _placedRooms = new Dictionary<Vector2Int, Room>();
    public GameObject CurrentRoomObject { get { return _placedRooms[CurrentPosition].Object; } }
    public Vector2Int CurrentPosition;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        enemyPicker = GetComponent<EnemyPicker>();
    }


    // Generate a new map layout and activate the starting room
    void PlaceRooms()
    {
        // Delete old markers
        foreach (GameObject marker in _placedMarkers)
        {
            Destroy(marker);
        }
        // Room objects already spawned from the previous layout go with their markers.
        foreach (Room room in _placedRooms.Values)
        {
            Destroy(room.Object);
        }
        _justPlacedDummyRoom = true;
        _placedMarkers.Clear();
        _placedRooms.Clear();

        _potentialPositions.Clear();

        _roomsToPlace = _roomsToPlacePublic;
        _deadEndBattlesToPlace = _deadEndBattlesToPlacePublic;
        _deadEndStoresToPlace = _deadEndStoresToPlacePublic;

        // The minimum stops us from getting stuck on the while loops.
        _minimumPotentialPositionsPrivate = _minimumPotentialPositions + _deadEndStoresToPlace + _deadEndBattlesToPlace;

        // With an empty frontier PlaceRoom picks (0,0), and requesting Empty lets the start room
        // add all four neighbours to the frontier.
        PlaceRoom(RoomType.Empty);

        
        // Added after the start room, so a blocked (0,0) would throw on a duplicate key; a blocked
        // cell the start room already put on the frontier is taken off it.
        foreach(Vector2Int item in _initialBlockedPositions)
        {
            _placedRooms.Add(item, new Room(item, RoomType.Dummy, null, null, _index));
            _potentialPositions.Remove(item);
            _index++;
        }

        // Loop so we keep placing
        int moreThanIWillNeverNeed = 1000;
        // Each attempt uses up one frontier cell, and a dummy or empty result counts as a failure.
        // The guard resets to 1000 after every success, so the loop gives up only after 1000
        // failed attempts in a row.
        while (_roomsToPlace > 0 && moreThanIWillNeverNeed > 0)
        {
            moreThanIWillNeverNeed--;
            if (PlaceRoom(RoomType.Basic))
            {
                _roomsToPlace -= 1;
                moreThanIWillNeverNeed = 1000;
            }
        }

        moreThanIWillNeverNeed = 1000;
        // Dead-end rooms add no neighbours to the frontier, so they run after the basic rooms and
        // only take cells the basic layout left open.
        while (_deadEndBattlesToPlace > 0 && moreThanIWillNeverNeed > 0)
        {
            moreThanIWillNeverNeed--;
            if (PlaceRoom(RoomType.DeadEndBattle))
            {
                _deadEndBattlesToPlace -= 1;
                moreThanIWillNeverNeed = 1000;
            }
        }

        moreThanIWillNeverNeed = 1000;
        while (_deadEndStoresToPlace > 0 && moreThanIWillNeverNeed > 0)
        {
            moreThanIWillNeverNeed--;
            if (PlaceRoom(RoomType.DeadEndStore))
            {
                _deadEndStoresToPlace -= 1;
                moreThanIWillNeverNeed = 1000;
            }
        }


        // Mark out the map
        foreach (KeyValuePair<Vector2Int, Room> room in _placedRooms)
        {
            // Dummy entries, including the initially blocked cells, get the dummy marker, and
            // Empty falls through to the empty marker. Grid coordinates are used directly as world
            // positions.
            GameObject marker = Instantiate(room.Value.RoomType == RoomType.Dummy ? _dummyMapMarker :
                                        room.Value.RoomType == RoomType.DeadEndBattle ? _battleMarker :
                                        room.Value.RoomType == RoomType.DeadEndStore ? _storeMarker :
                                        room.Value.RoomType == RoomType.Basic ? _mapMarker : _emptyMarker, (Vector2)room.Key, Quaternion.identity);
            _placedMarkers.Add(marker);
        }


        foreach (Vector2Int position in _potentialPositions)
        {
            GameObject marker = Instantiate(_potentialMarker, (Vector2)position, Quaternion.identity);

            _placedMarkers.Add(marker);
        }

        // Activate the starting room
        CurrentPosition = Vector2Int.zero;
        SetRoomActive(_placedRooms[Vector2Int.zero], Direction.NONE);
    }

    /// <summary>
    /// Returns true only when the requested type was placed; a dummy or empty result still occupies
    /// the drawn cell but returns false.
    /// </summary>
    private bool PlaceRoom(RoomType type)
    {
        // Pick a random position to place the rooms
        Vector2Int newRoomPosition;
        if(_potentialPositions.Count == 0)
        {
            // For starting room
            newRoomPosition = Vector2Int.zero;
        }
        else
        {
            newRoomPosition = _potentialPositions[Random.Range(0, _potentialPositions.Count)];
        }
        _potentialPositions.Remove(newRoomPosition);



        // Make sure we don't always get stuck in infinite loop on these final requirements.
        // We want to make sure rooms actually get placed, but dummy rooms are 'optional'
        bool dummy = (_potentialPositions.Count > _minimumPotentialPositionsPrivate && Random.value < _chanceToPlaceDummyRoom);
        // An Empty request forces an empty room; otherwise a non-dummy room turns empty with this
        // chance, so 0.1 makes about one in ten such draws empty.
        bool empty = type == RoomType.Empty || (!dummy && Random.value < _chanceToPlaceEmptyRoom);
        


        // Empty rooms always hide further empty rooms.
        // Dummy rooms may hide empty rooms, or they could be a normal room
        Room newRoom;
        newRoom = new Room(newRoomPosition, dummy ? RoomType.Dummy : empty ? RoomType.Empty : type, null, null, _index);
        _index++;
        _placedRooms.Add(newRoomPosition, newRoom);

        // Add new potential positions
        if (!dummy)
        {
            // Only empty and basic rooms grow the frontier. Dead-end battles and stores add
            // nothing, which keeps them at the ends of the map, and dummies just block their cell.
            if (empty || type == RoomType.Basic)
            {
                foreach (Direction direction in _directions)
                {
                    Vector2Int relativePosition = newRoomPosition + DirectionToRelativePosition(direction);
                    // Make sure there is no room, and the position isnt already a potential position
                    if (!_placedRooms.ContainsKey(relativePosition) && !_potentialPositions.Contains(relativePosition))
                    {
                        _potentialPositions.Add(relativePosition);
                    }
                }
            }
        }

        return !dummy && !empty;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.G))
        {
            PlaceRooms();
        }
    }


    public void TriggerRoomChange(Direction direction)
    {
        // Moving toward an unplaced cell or a dummy, including an initially blocked cell, leaves
        // the player in the current room.
        if (!_placedRooms.ContainsKey(_placedRooms[CurrentPosition].RelativePosition(direction)))
        {
            return;
        }
        Vector2Int newPos = _placedRooms[CurrentPosition].RelativePosition(direction);
        Room newRoom = _placedRooms[newPos];
        if(newRoom.RoomType == RoomType.Dummy)
        {
            return;
        }
        // The old room object is hidden, not destroyed, so it keeps its state for a later visit.
        _placedRooms[CurrentPosition].Object.SetActive(false);
        CurrentPosition = newPos;
        SetRoomActive(newRoom, direction);
    }

    private void SetRoomActive(Room room, Direction direction)
    {
        // On the first visit the prefab is created, and a side is opened when the neighbour on
        // that side exists and is not a dummy. For example, Basic above, Dummy below, nothing to
        // the left and Empty to the right open only up and right.
        if (room.Object == null)
        {
            room.Object = RoomPicker.instance.GetRandomRoom(room.RoomType);
            room.RoomObjectScript = room.Object.GetComponent<RoomObject>();
            room.Object.name += room.ID.ToString();
            room.RoomObjectScript.SetUpRoom(_placedRooms.ContainsKey(room.RelativePosition(Direction.UP)) && _placedRooms[room.RelativePosition(Direction.UP)].RoomType != RoomType.Dummy,
                                _placedRooms.ContainsKey(room.RelativePosition(Direction.DOWN)) && _placedRooms[room.RelativePosition(Direction.DOWN)].RoomType != RoomType.Dummy,
                                _placedRooms.ContainsKey(room.RelativePosition(Direction.LEFT)) && _placedRooms[room.RelativePosition(Direction.LEFT)].RoomType != RoomType.Dummy,
                                _placedRooms.ContainsKey(room.RelativePosition(Direction.RIGHT)) && _placedRooms[room.RelativePosition(Direction.RIGHT)].RoomType != RoomType.Dummy,
                                room.RoomType);
        }

        room.Object.SetActive(true);
        room.RoomObjectScript.BecomeActive(direction);
        // Room is passed by value, so the new Object and script must be written back. Otherwise
        // the next visit would instantiate another prefab, and TriggerRoomChange would find a null
        // Object to hide.
        _placedRooms[room.Position] = room;
    }

    public static Vector2Int DirectionToRelativePosition(Direction direction)
    {
        switch (direction)
        {
            case Direction.UP:
                return Vector2Int.up;
            case Direction.DOWN:
                return Vector2Int.down;
            case Direction.LEFT:
                return Vector2Int.left;
            case Direction.RIGHT:
                return Vector2Int.right;
            default:
                return Vector2Int.zero;
        }
    }

    public static Direction OppositeDirection(Direction direction)
    {
        switch (direction)
        {
            case Direction.UP:
                return Direction.DOWN;
            case Direction.DOWN:
                return Direction.UP;
            case Direction.LEFT:
                return Direction.RIGHT;
            case Direction.RIGHT:
                return Direction.LEFT;
            default:
                return Direction.UP;
        }
    }
    
}
