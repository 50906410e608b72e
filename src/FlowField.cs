/*
 * Every m_TickRate seconds, refills the distances on the AStarGrid on the same GameObject with a
 * breadth-first search from the target's cell, then has the grid turn them into flow vectors. The
 * grid must already be built, and the distances must be written before the vectors are computed.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlowField : MonoBehaviour {
    private AStarGrid m_Grid;
    [SerializeField] private Transform m_Target;
    [SerializeField] private float m_TickRate;
    private float m_LastTick;

    // Start is called before the first frame update
    void Start() {
        m_Grid = GetComponent<AStarGrid>();
    }

    // Update is called once per frame
    void Update() {
        if (Time.time > m_LastTick + m_TickRate) {
            // Advances by a fixed step instead of jumping to Time.time, so after a long frame it
            // fires once per frame until it catches up.
            m_LastTick += m_TickRate;
            Tick();
        }
    }

    void Tick() {
        GenerateField(m_Target.position);
        m_Grid.CalculateFlowVectors();
    }

    /// <summary>
    /// Works layer by layer: the target gets 0, its free neighbours 1, their free neighbours 2, and
    /// so on. visitedNodes holds the finished layers and neighbors keeps duplicates out of the next
    /// layer. Cells the search never reaches keep their previous FlowDistance.
    /// </summary>
    public void GenerateField(Vector3 target) {
        Node targetNode = m_Grid.NodeFromWorldPosistion(target);
        var neighbors = new List<Node>();
        var currentNodes = new List<Node>();
        var visitedNodes = new HashSet<Node>();
        currentNodes.Add(targetNode);
        int distance = 0;
        targetNode.FlowDistance = 0;

        while (currentNodes.Count > 0) {
            foreach (var node in currentNodes) {
                foreach (var neighbor in m_Grid.GetNeighboringNodes(node)) {
                    if (!neighbor.IsWall && !visitedNodes.Contains(neighbor) && !neighbors.Contains(neighbor)) {
                        neighbor.FlowDistance = distance + 1;
                        neighbors.Add(neighbor);
                    }
                }
                visitedNodes.Add(node);
            }

            // Pass that list forward
            currentNodes = new List<Node>(neighbors);
            neighbors.Clear();
            distance++;
        }
    }
}
