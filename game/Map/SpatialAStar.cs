/*
 * Finds a cheapest route over a grid of path nodes. Search reads every node's cost once, then runs
 * A* with a queue ordered by cost so far plus Heuristic. It records for each cell the cell it was
 * reached from, then walks those links back from the goal. Each call allocates fresh cost, score,
 * parent and closed arrays sized to the grid, so nothing carries over between searches and one
 * instance can serve repeated calls.
 */
using System;
using System.Collections.Generic;
using Pathfinding;

namespace Map
{
    // A* search on the map's cell grid (indexed [x, y]). A node's IsWalkable is its cost to enter
    // (0 blocks it: roads are cheap, ground objects dear). Moves go to the 8 neighbours; a diagonal
    // move needs both cells it cuts past to be walkable or passable diagonally. The path runs from
    // the start node to the end node inclusive; it is empty when there is none (or a point lies
    // off the grid).
    public class SpatialAStar<TPathNode, TUserContext> where TPathNode : IPathNode<TUserContext>
    {
        /// <summary>
        /// The first four entries are straight steps, the last four diagonal; Search tells them
        /// apart by d &gt;= 4.
        /// </summary>
        private static readonly int[] s_dx = { 1, -1, 0, 0, 1, 1, -1, -1 };
        private static readonly int[] s_dy = { 0, 0, 1, -1, 1, -1, 1, -1 };
        /// <summary>
        /// Square root of 2, the length of a diagonal step.
        /// </summary>
        private const float Diagonal = 1.41421356f;

        private readonly TPathNode[,] m_grid;

        public int Width { get; private set; }
        public int Height { get; private set; }

        public SpatialAStar(TPathNode[,] grid)
        {
            m_grid = grid ?? throw new ArgumentNullException("grid");
            Width = grid.GetLength(0);
            Height = grid.GetLength(1);
        }

        public LinkedList<TPathNode> Search(int startX, int startY, int endX, int endY, TUserContext context)
        {
            LinkedList<TPathNode> path = new LinkedList<TPathNode>();
            if (!Inside(startX, startY) || !Inside(endX, endY))
                return path;

            // The smallest positive cost feeds the heuristic. With every node blocked it stays
            // float.MaxValue, but the start check below returns first.
            float[,] cost = new float[Width, Height];
            float minCost = float.MaxValue;
            for (int x = 0; x < Width; x++)
                for (int y = 0; y < Height; y++)
                {
                    TPathNode node = m_grid[x, y];
                    float c = node == null ? 0f : node.IsWalkable(context);
                    cost[x, y] = c;
                    if (c > 0f && c < minCost)
                        minCost = c;
                }
            if (cost[startX, startY] <= 0f || cost[endX, endY] <= 0f)
                return path;

            float[,] g = new float[Width, Height];
            // Cells are packed as x * Height + y, e.g. (3, 4) in a grid 10 high is 34. -1 marks
            // the start and unreached cells and stops the walk back.
            int[,] from = new int[Width, Height];
            bool[,] closed = new bool[Width, Height];
            for (int x = 0; x < Width; x++)
                for (int y = 0; y < Height; y++)
                {
                    g[x, y] = float.MaxValue;
                    from[x, y] = -1;
                }

            PriorityQueue<int, float> open = new PriorityQueue<int, float>();
            g[startX, startY] = 0f;
            open.Enqueue(startX * Height + startY, Heuristic(startX, startY, endX, endY, minCost));
            while (open.Count > 0)
            {
                int current = open.Dequeue();
                int cx = current / Height, cy = current % Height;
                // A cell can be queued several times as its score improves; only its first removal
                // counts, and later copies are skipped.
                if (closed[cx, cy])
                    continue;
                closed[cx, cy] = true;
                // Stopping when the goal is closed, not when it is first queued, is what makes its
                // score final.
                if (cx == endX && cy == endY)
                    break;

                for (int d = 0; d < 8; d++)
                {
                    int nx = cx + s_dx[d], ny = cy + s_dy[d];
                    if (!Inside(nx, ny) || closed[nx, ny] || cost[nx, ny] <= 0f)
                        continue;
                    bool diagonal = d >= 4;
                    // For d = 4, the step (+1, +1), the cells checked are (cx+1, cy) and (cx,
                    // cy+1), so a blocked corner stops the diagonal.
                    if (diagonal && (!Passable(cx + s_dx[d], cy, cost, context) || !Passable(cx, cy + s_dy[d], cost, context)))
                        continue;
                    // The cost of the cell entered, times 1 or √2: entering a cost-2 cell
                    // diagonally adds about 2.83.
                    float step = (diagonal ? Diagonal : 1f) * cost[nx, ny];
                    float tentative = g[cx, cy] + step;
                    if (tentative < g[nx, ny])
                    {
                        g[nx, ny] = tentative;
                        from[nx, ny] = current;
                        open.Enqueue(nx * Height + ny, tentative + Heuristic(nx, ny, endX, endY, minCost));
                    }
                }
            }

            if (!closed[endX, endY])
                return path;
            // Follows the links from the goal back to the start, adding each node at the front so
            // the list runs start to end.
            for (int at = endX * Height + endY; at >= 0; at = from[at / Height, at % Height])
                path.AddFirst(m_grid[at / Height, at % Height]);
            return path;
        }

        private bool Inside(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Width && y < Height;
        }

        private bool Passable(int x, int y, float[,] cost, TUserContext context)
        {
            if (!Inside(x, y))
                return false;
            TPathNode node = m_grid[x, y];
            // A blocked cell can still let a diagonal pass when its node allows it; a null node
            // never does.
            return cost[x, y] > 0f || (node != null && node.CanPassDiagonally(context));
        }

        // Octile distance at the cheapest cost, so it never overestimates.
        private static float Heuristic(int x, int y, int endX, int endY, float minCost)
        {
            int dx = Math.Abs(endX - x), dy = Math.Abs(endY - y);
            // For dx = 3, dy = 1 and minCost 1 this gives 3 + 0.414 = 3.414.
            return (Math.Max(dx, dy) + (Diagonal - 1f) * Math.Min(dx, dy)) * minCost;
        }
    }
}
