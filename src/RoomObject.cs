/*
 * Runtime behaviour of one instantiated room, which treats the room as centred on the world
 * origin. RoomManager calls SetUpRoom once after creating it, then BecomeActive on each entry.
 * Update watches the player against _bounds and hands any exit back to RoomManager. Lasers seal
 * the open sides until every registered enemy has reported its death, or at once for empty rooms.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomObject : MonoBehaviour
{
    [SerializeField] private Vector2 _bounds;

    [SerializeField] private GameObject _blockerUp;
    [SerializeField] private GameObject _blockerDown;
    [SerializeField] private GameObject _blockerLeft;
    [SerializeField] private GameObject _blockerRight;

    [SerializeField] private GameObject _laserUp;
    [SerializeField] private GameObject _laserDown;
    [SerializeField] private GameObject _laserLeft;
    [SerializeField] private GameObject _laserRight;

    Room _roomModel;

    Transform _player;

    RoomManager _roomManager;

    List<EnemyHealth> _containedEnemies = new List<EnemyHealth>();

    private float _activeTime;

    private bool _canChangeRoom = false;

    void Start()
    {
        _player = Gravity.instance.transform;
    }

    private void Update()
    {
        // No exit is checked during the first second after BecomeActive. Each check uses a one
        // unit margin past _bounds, and only the first matching edge, in the order up, down,
        // right, left, fires per frame.
        if (Time.time > _activeTime + 1.0f)
        {
            if (LazyGetPlayer().position.y > _bounds.y + 1.0f)
            {
                TriggerRoomChange(Direction.UP);
            }
            else if (LazyGetPlayer().position.y < -_bounds.y - 1.0f)
            {
                TriggerRoomChange(Direction.DOWN);
            }
            else if (LazyGetPlayer().position.x > _bounds.x + 1.0f)
            {
                TriggerRoomChange(Direction.RIGHT);
            }
            else if (LazyGetPlayer().position.x < -_bounds.x - 1.0f)
            {
                TriggerRoomChange(Direction.LEFT);
            }
        }
    }


    // If the player leaves the room, hide this one and activate the correct next one.
    public void TriggerRoomChange(Direction direction)
    {
        LazyGetRoomManager().TriggerRoomChange(direction);
    }

    // Place blockers
    public void SetUpRoom(bool up, bool down, bool left, bool right, RoomType type)
    {
        // An open side loses its blocker and keeps its laser, which UnlockRoom removes later; a
        // closed side keeps its solid blocker and loses the laser.
        Destroy(up ? _blockerUp : _laserUp);
        Destroy(down ? _blockerDown : _laserDown);
        Destroy(left ? _blockerLeft : _laserLeft);
        Destroy(right ? _blockerRight : _laserRight);

        // Enemies register with their room in Start, so they are handed it first.
        foreach (EnemyHealth enemy in GetComponentsInChildren<EnemyHealth>(true))
        {
            enemy.SetRoom(this);
        }

        if(type == RoomType.Empty)
        {
            UnlockRoom();
        }
    }

    // Move the player to an appropriate spot in the room
    public void BecomeActive(Direction direction)
    {
        Vector3 location;
        switch (direction)
        {
            case Direction.UP:
                // The player appears 1.5 units inside the edge opposite the way they moved. With
                // _bounds (8,5), moving UP places them at (0,-3.5), well inside the exit threshold
                // of 6.
                location = new Vector3(0, -_bounds.y + 1.5f);
                break;
            case Direction.DOWN:
                location = new Vector3(0, _bounds.y - 1.5f);
                break;
            case Direction.LEFT:
                location = new Vector3(_bounds.x - 1.5f, 0);
                break;
            case Direction.RIGHT:
                location = new Vector3(-_bounds.x + 1.5f, 0);
                break;
            default:
                location = Vector3.zero;
                break;
        }

        LazyGetPlayer().position = location;

        _canChangeRoom = true;
        _activeTime = Time.time;
    }

    public void RegisterEnemy(EnemyHealth enemy)
    {
        _containedEnemies.Add(enemy);
    }

    public void OnEnemyDied(EnemyHealth enemy)
    {
        _containedEnemies.Remove(enemy);
        // Removing an enemy that is not in the list leaves the count unchanged; reaching zero
        // opens the lasers.
        if(_containedEnemies.Count == 0)
        {
            UnlockRoom();
        }
    }

    private void UnlockRoom()
    {
        // These null checks skip lasers already destroyed by SetUpRoom or by an earlier unlock, so
        // calling this again does nothing further.
        if (_laserUp != null)
        {
            Destroy(_laserUp);
        }
        if (_laserDown != null)
        {
            Destroy(_laserDown);
        }
        if (_laserLeft != null)
        {
            Destroy(_laserLeft);
        }
        if (_laserRight != null)
        {
            Destroy(_laserRight);
        }
    }

    private Transform LazyGetPlayer()
    {
        // BecomeActive runs right after instantiation, before this object's Start, so the
        // transform is fetched here on demand.
        if (_player == null)
        {
            _player = Gravity.instance.transform;
        }
        return _player;
    }

    private RoomManager LazyGetRoomManager()
    {
        if (_roomManager == null)
        {
            _roomManager = RoomManager.instance;
        }
        return _roomManager;
    }
}
