/*
 * Finds a route across an AStarGrid with A* and returns only the world position of the next cell
 * to step toward. Path calls FindPath, which searches the grid's nodes and, on reaching the goal
 * node, calls GetFinalPath. GetFinalPath walks parent links back, stores the whole route on the
 * grid as FinalPath and sets m_ImmediateTarget. Search costs and parents are written directly onto
 * the Node objects the grid hands out. Awake keeps one shared instance in the static field.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFinding : MonoBehaviour
{

    public static PathFinding instance;

    public AStarGrid m_Grid;
    
    [SerializeField] Transform StartPosition;
    [SerializeField] Transform EndPosition;

    private Vector3 m_ImmediateTarget;

    /// <summary>
    /// The first instance becomes the shared one, and any later copy destroys its own GameObject.
    /// </summary>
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

        m_Grid = GetComponent<AStarGrid>();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Returns what FindPath left in m_ImmediateTarget. If the goal is never reached, this is the
    /// value set by the previous call.
    /// </summary>
    public Vector3 Path(Vector3 startPos, Vector3 endPos)
    {
        FindPath(startPos, endPos);
        return m_ImmediateTarget;
    }

    private void FindPath(Vector3 startPos, Vector3 endPos)
    {
        Node startNode = m_Grid.NodeFromWorldPosistion(startPos);
        Node endNode = m_Grid.NodeFromWorldPosistion(endPos);

        List<Node> OpenList = new List<Node>();
        HashSet<Node> ClosedList = new HashSet<Node>();

        OpenList.Add(startNode);

        while (OpenList.Count > 0)
        {
            Node CurrentNode = OpenList[0];
            //Loop through Open list starting from the second object
            for (int i = 1; i < OpenList.Count; i++)
            {
                //If the f cost of that object is less than or equal to the f cost of the current node then we should check if that cost has a lower H cost then the current node. 
                //If so set our current node to that node.
                if (OpenList[i].FCost < CurrentNode.FCost || OpenList[i].FCost == CurrentNode.FCost && OpenList[i].HCost < CurrentNode.HCost)
                {
                    CurrentNode = OpenList[i];
                }
            }

            OpenList.Remove(CurrentNode);
            ClosedList.Add(CurrentNode);

            if (CurrentNode == endNode)
            {
                GetFinalPath(startNode, endNode);
            }

            foreach (Node neighborNode in m_Grid.GetNeighboringNodes(CurrentNode))
            {
                if (neighborNode.IsWall || ClosedList.Contains(neighborNode))
                {
                    continue;
                }

                // Step cost uses the same Manhattan measure as the heuristic, so an orthogonal
                // step adds 1 and a diagonal step, if the grid returns one, adds 2.
                int moveCost = CurrentNode.GCost + GetManhattenDistance(CurrentNode, neighborNode);

                // A neighbour not yet in the open list always gets fresh costs and a parent,
                // whatever GCost it holds. An open neighbour is updated only when this route is
                // cheaper.
                if (moveCost < neighborNode.GCost || !OpenList.Contains(neighborNode))
                {
                    neighborNode.GCost = moveCost;
                    neighborNode.HCost = GetManhattenDistance(neighborNode, endNode);
                    neighborNode.Parent = CurrentNode;

                    if (!OpenList.Contains(neighborNode))
                    {
                        OpenList.Add(neighborNode);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks Parent links from the goal back to the start without including it, then reverses the
    /// list so FinalPath[0] is the first step. When the start and goal are the same node, the list
    /// is empty and the goal's own position is used.
    /// </summary>
    private void GetFinalPath(Node startNode, Node endNode)
    {
        List<Node> FinalPath = new List<Node>();
        Node CurrentNode = endNode;

        while (CurrentNode != startNode)
        {
            FinalPath.Add(CurrentNode);
            CurrentNode = CurrentNode.Parent;
        }

        FinalPath.Reverse();

        m_Grid.FinalPath = FinalPath;
        m_ImmediateTarget = FinalPath.Count > 0 ? FinalPath[0].Position : endNode.Position;
    }

    /// <summary>
    /// Example: cells (2,3) and (5,1) give 3 + 2 = 5.
    /// </summary>
    private int GetManhattenDistance(Node nodeA, Node nodeB)
    {
        int ix = Mathf.Abs(nodeA.GridX - nodeB.GridX);
        int iy = Mathf.Abs(nodeA.GridY - nodeB.GridY);

        return ix + iy;
    }
}
