/*
 * Looks up data per zone: Start builds a dictionary from the inspector array keyed by each entry's
 * Zone, and GetZoneData returns the match, or _defaultData when the zone has none. Dictionary.Add
 * throws on a repeated Zone, so each zone may appear only once in the array, and lookups before
 * Start runs return the default.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoneDataManager : MonoBehaviour {

    #region definitions

    [SerializeField]
    private ZoneData[] _zoneDatas;

    private Dictionary<Zone,ZoneData> _zoneDataDictionary = new Dictionary<Zone, ZoneData>();

    [SerializeField]
    private ZoneData _defaultData;

    #endregion
	
    #region base overrides

    void Start ()
    {
		foreach(ZoneData data in _zoneDatas)
        {
            _zoneDataDictionary.Add(data.Zone, data);
        }
	}

    #endregion

    #region public methods

    public ZoneData GetZoneData(Zone zone)
    {
        if(_zoneDataDictionary.ContainsKey(zone))
        {
            return _zoneDataDictionary[zone];
        }
        else
        {
            return _defaultData;
        }
    }
    #endregion
}
