/*
 * Builds a rectangular grid of Node cells over the world and marks a cell as a wall when a small
 * circle at its centre overlaps a collider on the wall layer. It answers lookups on that grid:
 * world position to cell, random free cells and four-way neighbours. It also turns each free
 * cell's FlowDistance, written by FlowField.GenerateField, into a unit FlowVector that points
 * toward lower distances. The first instance is kept as a static singleton. CreateGrid must run
 * before any lookup, because every query reads m_Grid and the bounds that CreateGrid sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class AStarGrid : MonoBehaviour {
	
	/// <summary>
	/// Points at the first AStarGrid to run Awake; any later one destroys its own GameObject.
	/// </summary>
	public static AStarGrid instance;

    [SerializeField]
    private LayerMask m_WallMask;
    private Vector2Int m_GridSize; // In units, always round, please
    [SerializeField]
    private float m_NodeRadius; // Should be half of minimum collider width
    [SerializeField]
    private GameObject indicator;
    /// <summary>
    /// Indexed [x, y], with x growing to the right and y growing upward from the bottom-left
    /// corner; each dimension is the size divided by m_NodeDiameter.
    /// </summary>
    private Node[,] m_Grid;
    public List<Node> FinalPath;
    
    private float m_NodeDiameter;
    private int m_GridSizeX, m_GridSizeY;
    /// <summary>
    /// World position of the grid's bottom-left corner, used by every world-to-cell conversion.
    /// </summary>
    private Vector2 m_GridSnappedPosition;

    [SerializeField]
    private float m_TickRate;
    private float m_Timer;

    private void Awake() {
	    if (instance == null) {
		    instance = this;
	    }
	    if (instance != this) {
		    Destroy(this.gameObject);
	    }
    }

    // There should be one of these per zone. If it's all the same size for now, we'll just have one in the scene and only generate once
    void Start() {
	    m_GridSize = new Vector2Int(65, 35);
        m_NodeDiameter = m_NodeRadius * 2;
        m_GridSizeX = Mathf.RoundToInt(m_GridSize.x / m_NodeDiameter);
        m_GridSizeY = Mathf.RoundToInt(m_GridSize.y / m_NodeDiameter);
        // With m_NodeRadius 0.5 the diameter is 1 and the grid is 65 by 35 nodes; with 0.25 it is
        // 130 by 70.
        CreateGrid(m_GridSize, Vector3.zero);
    }

    void Update() {

    }

    /// <summary>
    /// Builds new Node objects from the current colliders, so every FlowDistance and FlowVector
    /// starts from its default again.
    /// </summary>
    public void RemakeGrid() {
	    CreateGrid(m_GridSize, Vector3.zero);
    }

    public void CreateGrid(Vector2Int size, Vector3 position) {
        m_GridSize = size;
        m_GridSizeX = Mathf.RoundToInt(size.x / m_NodeDiameter);
        m_GridSizeY = Mathf.RoundToInt(size.y / m_NodeDiameter);

        // Bottom left
        m_GridSnappedPosition = new Vector3(Mathf.Round(position.x), Mathf.Round(position.y)) - new Vector3(size.x / 2f, size.y / 2f);
        // The array is sized in node counts, so a diameter other than 1 still covers the whole size.
        m_Grid = new Node[m_GridSizeX, m_GridSizeY];

        // How many whole blocks can we make the array
        for (int y = 0; y < m_GridSizeY; y++) {
            for (int x = 0; x < m_GridSizeX; x++) {
                // Each node sits at the centre of its cell, so with diameter 1 cell (0,0) lands at
                // the bottom-left plus (0.5, 0.5).
                Vector3 nodePosition = (Vector3)m_GridSnappedPosition + new Vector3(x * (m_NodeDiameter) + m_NodeRadius, y * (m_NodeDiameter) + m_NodeRadius);
                bool isWall = false;
                // The test circle's radius is half the node radius, a quarter of the cell width,
                // so a wall collider must reach close to the cell centre to mark the cell.
                if (Physics2D.OverlapCircle(nodePosition, m_NodeRadius / 2f, m_WallMask)) {
                    isWall = true;
                }
                m_Grid[x, y] = new Node(isWall, nodePosition, x, y);
            }
        }
    }

    /// <summary>
    /// Samples random cells until it finds a non-wall one, retrying by recursion; the upper bound
    /// of Random.Range is exclusive, so the indices stay inside the array.
    /// </summary>
    public Vector3 GetRandomFreeNodePos() {
	    int randomX = Random.Range(0, m_GridSizeX);
	    int randomY = Random.Range(0, m_GridSizeY);
	    if (!m_Grid[randomX, randomY].IsWall) {
		    return m_Grid[randomX, randomY].Position;
	    } else {
		    return GetRandomFreeNodePos();
	    }
    }

    void OnDrawGizmos() {
	    // The outline's bottom-left corner is at this object's transform, not at
	    // m_GridSnappedPosition.
	    Gizmos.DrawWireCube(transform.position + new Vector3(m_GridSize.x / 2f, m_GridSize.y / 2f), new Vector3(m_GridSize.x, m_GridSize.y, 1));
    }
    
    /// <summary>
    /// Reports whether pos lies inside the grid rectangle, edges included; it does not check walls.
    /// </summary>
    public bool NodeExistsAtPos(Vector3 pos) {
        float percentX = (pos.x - m_GridSnappedPosition.x) / m_GridSize.x;
        float percentY = (pos.y - m_GridSnappedPosition.y) / m_GridSize.y;
        if (percentX < 0 || percentX > 1) {
            return false;
        }
        if (percentY < 0 || percentY > 1) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Maps pos to its fraction across the grid, clamps it to 0..1 and scales it by the node count
    /// minus one. Example, 65x35 at the origin: (0,0) gives 0.5 on both axes, so cell (32, 17). If
    /// that cell is a wall, returns its first free neighbour in +x, -x, +y, -y order, or the wall
    /// cell itself when none is free. It also moves the indicator object to the chosen cell.
    /// </summary>
    public Node NodeFromWorldPosistion(Vector3 pos) {
        float percentX = (pos.x - m_GridSnappedPosition.x) / m_GridSize.x;
        float percentY = (pos.y - m_GridSnappedPosition.y) / m_GridSize.y;
        // This is why it makes the character's circles collide with a wall at about 50% over.
        percentX = Mathf.Clamp01(percentX);
        percentY = Mathf.Clamp01(percentY);

        int x = Mathf.RoundToInt((m_GridSizeX - 1) * percentX);
        int y = Mathf.RoundToInt((m_GridSizeY - 1) * percentY);
        if (!m_Grid[x, y].IsWall) {
            indicator.transform.position = m_Grid[x, y].Position;
            return m_Grid[x, y];
        } else {
            // Pick a neighbor then?
            var neighborNodes = GetNeighboringNodes(m_Grid[x, y]);
            foreach (var neighbor in neighborNodes) {
                if (!neighbor.IsWall) {
                    indicator.transform.position = neighbor.Position;
                    return neighbor;
                }
            }
            indicator.transform.position = m_Grid[x, y].Position;
            return m_Grid[x, y];
        }
    }

    /// <summary>
    /// Four-way only, in +x, -x, +y, -y order; border cells get fewer entries. Walls are included,
    /// so callers filter them out.
    /// </summary>
    public List<Node> GetNeighboringNodes(Node node) {
        var neighbors = new List<Node>();

        AddNodeToListIfInArrayRange(node.GridX + 1, node.GridY, ref neighbors);
        AddNodeToListIfInArrayRange(node.GridX - 1, node.GridY, ref neighbors);
        AddNodeToListIfInArrayRange(node.GridX, node.GridY + 1, ref neighbors);
        AddNodeToListIfInArrayRange(node.GridX, node.GridY - 1, ref neighbors);

        return neighbors;
    }

    public void AddNodeToListIfInArrayRange(int x, int y, ref List<Node> list) {
        // If new pos would be in bounds of grid array
        if (x >= 0 && x < m_GridSizeX && y >= 0 && y < m_GridSizeY) {
            list.Add(m_Grid[x, y]);
        }
    }

    /// <summary>
    /// Reads the neighbours' FlowDistance, so it must run after the distances for this tick are
    /// filled in.
    /// </summary>
    public void CalculateFlowVectors() {
        foreach (var node in m_Grid) {
            if (!node.IsWall) {
                CalculateFlowVector(node);
            }
        }
    }

    public bool FreeNodeExists(int x, int y) {
        if (x < 0 || x >= m_GridSizeX || y < 0 || y >= m_GridSizeY || m_Grid[x, y].IsWall) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each side scores the neighbour's distance minus this node's distance, or 1 when that side is
    /// off the grid or a wall; each axis is the negative side minus the positive side. Example:
    /// distance 5 with 4 on the left and 6 on the right gives negX -1 and posX 1, so x = -2,
    /// pointing left toward the target. A wall on the left with 4 on the right gives 1 - (-1) = 2,
    /// pointing right.
    /// </summary>
    public void CalculateFlowVector(Node node) {
        float posX = 0;
        float negX = 0;
        float posY = 0;
        float negY = 0;

        float calcXAxis = 0;
        float calcYAxis = 0;

        // Checks
        if (FreeNodeExists(node.GridX - 1, node.GridY)) {
	        negX += (m_Grid[node.GridX - 1, node.GridY].FlowDistance - node.FlowDistance);
        } else {
	        negX += 1;
        }
        
        if (FreeNodeExists(node.GridX + 1, node.GridY)) {
	        posX += (m_Grid[node.GridX + 1, node.GridY].FlowDistance - node.FlowDistance);
        } else {
	        posX += 1;
        }
        
        if (FreeNodeExists(node.GridX, node.GridY + 1)) {
	        posY += (m_Grid[node.GridX, node.GridY + 1].FlowDistance - node.FlowDistance);
        } else {
	        posY += 1;
        }
        
        if (FreeNodeExists(node.GridX, node.GridY - 1)) {
	        negY += (m_Grid[node.GridX, node.GridY - 1].FlowDistance - node.FlowDistance);
        } else {
	        negY += 1;
        }
        calcXAxis += negX - posX;
        calcYAxis += negY - posY;

        // A zero sum stays zero after normalizing, so a balanced cell gets no direction.
        node.FlowVector = new Vector2(calcXAxis, calcYAxis).normalized;

        // Draw Debug Arrows
        if (BuildConfig.Debug) {
	        Debug.DrawRay(node.Position, node.FlowVector.normalized * 0.25f, Color.green, m_TickRate/4f);
        }
    }
}
