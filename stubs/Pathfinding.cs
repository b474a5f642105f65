// Small working replacement for the A* Pathfinding package, written from the callers in src/: a
// grid of walkable nodes that the start sets up, the nearest walkable node, and a real A* search.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class GraphNode
    {
        public int x, y;
        public bool Walkable;
    }

    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 position;  // The node's centre
    }

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
    }

    public class AstarPath : MonoBehaviour
    {
        public static AstarPath active;
        public bool[,] walkable = new bool[0, 0];  // Node (x, y) has its centre at (x, y) * nodeSize
        public float nodeSize = 1f;

        void Awake()
        {
            active = this;
        }

        public Vector3 NodeCentre(int x, int y) => new Vector3(x * nodeSize, y * nodeSize, 0);

        public bool IsWalkable(int x, int y) => x >= 0 && y >= 0 && x < walkable.GetLength(0) && y < walkable.GetLength(1) && walkable[x, y];

        // The nearest walkable node, or no node when none is walkable
        public NNInfo GetNearest(Vector3 position)
        {
            var nearest = new NNInfo();
            float best = float.MaxValue;
            for (int x = 0; x < walkable.GetLength(0); x++)
            {
                for (int y = 0; y < walkable.GetLength(1); y++)
                {
                    float distance = Vector2.Distance(position, NodeCentre(x, y));
                    if (walkable[x, y] && distance < best)
                    {
                        best = distance;
                        nearest = new NNInfo { node = new GraphNode { x = x, y = y, Walkable = true }, position = NodeCentre(x, y) };
                    }
                }
            }
            return nearest;
        }
    }

    public class Seeker : MonoBehaviour
    {
        // A* over walkable neighbours, from the node nearest start to the node nearest end
        public void StartPath(Vector3 start, Vector3 end, Action<Path> callback)
        {
            AstarPath grid = AstarPath.active;
            GraphNode from = grid.GetNearest(start).node, to = grid.GetNearest(end).node;
            var path = new Path { error = true };
            var cameFrom = new Dictionary<(int x, int y), (int x, int y)>();
            var cost = new Dictionary<(int x, int y), int>();
            var open = new PriorityQueue<(int x, int y), int>();
            if (from != null)
            {
                cost[(from.x, from.y)] = 0;
                open.Enqueue((from.x, from.y), 0);
            }
            while (open.TryDequeue(out var node, out _))
            {
                if (node == (to.x, to.y))
                {
                    path.error = false;
                    for (var step = node; step != (from.x, from.y); step = cameFrom[step]) path.vectorPath.Insert(0, grid.NodeCentre(step.x, step.y));
                    path.vectorPath.Insert(0, grid.NodeCentre(from.x, from.y));
                    break;
                }
                foreach (var (dx, dy) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                {
                    var next = (x: node.x + dx, y: node.y + dy);
                    if (!grid.IsWalkable(next.x, next.y) || (cost.TryGetValue(next, out int known) && known <= cost[node] + 1)) continue;
                    cost[next] = cost[node] + 1;
                    cameFrom[next] = node;
                    open.Enqueue(next, cost[next] + Math.Abs(to.x - next.x) + Math.Abs(to.y - next.y));
                }
            }
            callback(path);
        }
    }
}
