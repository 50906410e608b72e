using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Scatters random prop prefabs over the empty cells of a generated map, clearing the props of
/// the previous map first.
/// </summary>
public class FillMapWithProps : MonoBehaviour
{
    [SerializeField] private GameObject[] m_Props;
    [Range(0f, 1f)]
    [SerializeField] private float m_Density = 0.05f;
    // Cell of the map's corner, matching the generator's own corner offset.
    [SerializeField] private Vector2Int m_Corner;

    private readonly List<GameObject> m_Placed = new List<GameObject>();

    public void Populate(Vector2Int size, Tilemap map)
    {
        foreach (GameObject prop in m_Placed)
        {
            Destroy(prop);
        }
        m_Placed.Clear();

        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                Vector3Int cell = new Vector3Int(x + m_Corner.x, y + m_Corner.y, 0);
                if (!map.HasTile(cell) && Random.value < m_Density)
                {
                    GameObject prefab = m_Props[Random.Range(0, m_Props.Length)];
                    m_Placed.Add(Instantiate(prefab, map.GetCellCenterWorld(cell), Quaternion.identity, transform));
                }
            }
        }
    }
}
