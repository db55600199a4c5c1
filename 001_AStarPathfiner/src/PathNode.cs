/*
 * Holds one grid location and two unrelated sets of costs. F, G and Heuristic are filled by the
 * five-argument constructor that AStar(bool) uses. score, costFromStart and Parent are used by
 * AStar(). CompareTo orders nodes by score, and the two equals methods compare location only.
 */
using AStarPathfiner;
using System;
using Microsoft.Xna.Framework;

namespace AStarPathfiner
{
    public class PathNode : IComparable
    {
        Vector2 location;
        int score;
        int costFromStart;
        int heuristic;
        int cost;
        int f;
        int g;

        /// <summary>
        /// Followed back toward the start when a path is rebuilt; null marks the start node.
        /// </summary>
        PathNode parent;

        public PathNode() { }

        public PathNode(int r, int c)
        {
            location = new Vector2(r, c);
        }
        public PathNode(Vector2 vec)
        {
            location = vec;
        }

        public PathNode(int nf, int ng, int nh, int nx, int ny)
        {
            f = nf;
            g = ng;
            heuristic = nh;
            location = new Vector2(nx, ny);

        }

        /// <summary>
        /// Sets score directly, and stores cost as nCost + heu.
        /// </summary>
        public PathNode(int r, int c, int nScore, int nCost, int heu, bool a)
        {
            location = new Vector2(r, c);
            score = nScore;
            costFromStart = nCost;
            heuristic = heu;
            cost = nCost + heu;
        }

        public bool equals(PathNode node)
        {
            if (location.X == node.Location.X && location.Y == node.Location.Y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Throws InvalidCastException if o is not a PathNode. A lower score sorts first, so
        /// List.Sort puts the cheapest node at index 0.
        /// </summary>
        public int CompareTo(Object o)
        {
            PathNode a = (PathNode)o;
            if (this.score < a.Score)
            {
                return -1;
            }
            else if (this.score > a.Score)
            {
                return 1;
            }
            return 0;

        }
        public bool equals(Vector2 point)
        {
            if (location.X == point.X && location.Y == point.Y)
            {
                return true;
            }
            return false;
        }


        public Vector2 Location
        {
            get { return location; }
            set { location = value; }
        }

        public int Score
        {
            get { return score; }
            // Ignores the assigned value and stores costFromStart + heuristic, so it should be
            // assigned only after both are set.
            set { score = costFromStart + heuristic; }
        }

        public int CostFromStart
        {
            get { return costFromStart; }
        }
        public void setCostFromStart()
        {
            // Requires Parent to be set, otherwise a NullReferenceException is thrown. A parent
            // with cost 3 gives 4.
            costFromStart = parent.CostFromStart + 1;
        }

        public void SetHeuristic(Vector2 endPoint)
        {
            // Always stores 1, whatever endPoint is.
            heuristic = 1;
        }

        public PathNode Parent
        {
            get { return parent; }
            set
            {
                parent = value;
            }
        }

        public int G
        {
            get { return g; }
            set { g = value; }
        }

        public int F
        {
            get { return f; }
            set { f = value; }
        }

        public int Heuristic
        {
            get { return heuristic; }
            set { heuristic = value; }
        }
    }
}
