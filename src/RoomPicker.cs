/*
 * Singleton that maps each RoomType to a list of room prefabs, built in Start from the serialized
 * _rooms, and instantiates a random prefab on request.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomPicker : MonoBehaviour
{
    public static RoomPicker instance;

    Dictionary<RoomType, List<GameObject>> _roomsDict = new Dictionary<RoomType, List<GameObject>>();

    [SerializeField] private List<RoomList> _rooms = new List<RoomList>();

    private void Awake()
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
        foreach(RoomList roomList in _rooms)
        {
            _roomsDict.Add(roomList.Type, roomList.List);
        }
    }

    public GameObject GetRandomRoom(RoomType roomType)
    {
        // Random.Range with int arguments excludes the upper bound, so every prefab in the list is
        // equally likely.
        GameObject newRoom = Instantiate(_roomsDict[roomType][Random.Range(0, _roomsDict[roomType].Count)]);

        return newRoom;
    }
}
