/*
 * Represents one grid cell: the wall flag and world position are fixed at construction, while the
 * pathfinding costs, FlowDistance and FlowVector are written by the grid and the flow field.
 */
using UnityEngine;

public class Node {
    public int GridX;
    public int GridY;

    private bool m_IsWall;
    private Vector3 m_Position;

    public Node Parent;
    public int GCost;
    public int HCost;

    /// <summary>
    /// Steps from the flow target, set by FlowField.GenerateField, with 0 at the target.
    /// </summary>
    public int FlowDistance;
    public Vector2 FlowVector;

    public bool IsWall {
        get {
            return m_IsWall;
        }
    }
    public Vector3 Position {
        get {
            return m_Position;
        }
    }
    /// <summary>
    /// Total estimated cost, G plus H.
    /// </summary>
    public int FCost { get { return GCost + HCost; } }

    public Node(bool isWall, Vector3 pos, int gridX, int gridY) {
        m_IsWall = isWall;
        m_Position = pos;
        GridX = gridX;
        GridY = gridY;
    }
}
