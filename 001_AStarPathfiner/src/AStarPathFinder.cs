/*
 * Finds a path between a start and an end cell on a 2D integer grid, moving only left, right, up
 * and down. AStar(bool) keeps its own node list, re-sorted by F each round, and records in dir_map
 * which delta move first reached each cell; it then walks those moves backward from the end and
 * can smooth the result. AStar() instead uses the openList and closedList fields and PathNode
 * parent links, and rebuilds the path from the closed list. Both read the grid as maze[x, y] and
 * return null when no candidate nodes remain. The reverseMap overloads transpose a grid, and two
 * of them also swap the start and end coordinates so they stay aligned with the transposed grid.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;

namespace AStarPathfiner
{
    public class AStarPathFinder
    {

        /// <summary>
        /// Candidate nodes for AStar(); cleared at the start of each call.
        /// </summary>
        private List<PathNode> openList;
        /// <summary>
        /// Nodes AStar() has expanded; the goal node is added last, which getShortestPath relies
        /// on.
        /// </summary>
        private List<PathNode> closedList;
        private List<PathNode> parentList;
        private Vector2 startPoint, endPoint;
        /// <summary>
        /// Indexed [x, y]: GetLength(0) bounds X and GetLength(1) bounds Y in every bounds check.
        /// </summary>
        private int[,] maze;
        /// <summary>
        /// Cell value AStar() treats as walkable; AStar(bool) does not read it.
        /// </summary>
        private int emptyCode;

        /// <summary>
        /// The four orthogonal moves. AStar(bool) stores a move's index in dir_map and later
        /// subtracts the same vector to step back toward the start.
        /// </summary>
        private Vector2[] delta = {new Vector2(-1, 0),   // go left
			     new Vector2(0, -1),  // go up
			     new Vector2(1, 0),   // go right
			     new Vector2(0, 1)};  // go down

        
        /// <summary>
        /// Start and end stay at (0, 0) until set through StartPoint and EndPoint.
        /// </summary>
        public AStarPathFinder(int[,] nMaze, int eCode)
        {
            maze = nMaze;
            openList = new List<PathNode>();
            closedList = new List<PathNode>();
            parentList = new List<PathNode>();
            emptyCode = eCode;
            this.startPoint = Vector2.Zero;
            this.endPoint = Vector2.Zero;
        }

        public AStarPathFinder(int[,] nMaze, Vector2 sPoint, Vector2 ePoint, int eCode)
        {
            maze = nMaze;
            startPoint = sPoint;
            endPoint = ePoint;
            openList = new List<PathNode>();
            closedList = new List<PathNode>();
            parentList = new List<PathNode>();
            emptyCode = eCode;
        }

        /// <summary>
        /// Takes a start points and find the shortest path to the end points
        /// </summary>
        /// <param name="smooth">This is used to determine if the returned path should be smoothed or not</param>
        /// <returns>Returns a list of points know as the path</returns>
        public List<Vector2> AStar(bool smooth)
        {
            // The start node gets g = 0 and h = 0, so its F is 0.
            int x = (int)startPoint.X;
            int y = (int)startPoint.Y;
            int g = 0;
            int h = 0 ;
            int f = g + h;

            List<PathNode> openPath = new List<PathNode>();
            openPath.Add(new PathNode(f, g, h,x,y));

            // A cell is set to 1 when it is queued, not when it is expanded, so each cell enters
            // openPath at most once.
            int[,] closed_nodes_map = new int[maze.GetLength(0), maze.GetLength(1)]; // map of closed (tried-out) nodes
            // Holds, for each reached cell, the delta index of the move that reached it.
            int[,] dir_map = new int[maze.GetLength(0), maze.GetLength(1)]; // map of directions


            bool found = false, no_solution = false;

            while (!found && !no_solution)
            {
                if (openPath.Count == 0) // if the node list is empty then there is no path
                {
                    no_solution = true;
                }
                else
                {
                    //sort the list by f value
                    openPath.Sort((n1, n2) => n1.F.CompareTo(n2.F));
                    //reverse it so the smallest f value is the last in the list
                    openPath.Reverse();
                    // Sorting ascending and then reversing leaves the smallest F at the end. For F
                    // values {5, 3, 7}: sorted {3, 5, 7}, reversed {7, 5, 3}, so the node with F 3
                    // is taken.
                    PathNode n0 = openPath[openPath.Count - 1];
                    //remove it
                    openPath.Remove(openPath[openPath.Count - 1]);
                    //get the x,y,g for quick use later
                    x = (int) n0.Location.X;
                    y = (int) n0.Location.Y;
                    g = n0.G;
                    //if start = finish, stop
                    if (x == endPoint.X && y == endPoint.Y)
                    {
                        found = true;
                    }
                    else // if not found
                    {
                        for (int i = 0; i < delta.Length; i++)
                        {
                            int x2 = x + (int)delta[i].X;
                            int y2 = y + (int)delta[i].Y;

                            // Skips neighbours outside the grid, for example x2 = -1 from the left
                            // move at column 0.
                            if (x2 >= 0 && x2 < maze.GetLength(0) && y2 >= 0 && y2 < maze.GetLength(1))
                            {
                                // A neighbour is used only if it has not been queued and its cell
                                // holds 0.
                                if (closed_nodes_map[x2, y2] == 0 && maze[x2, y2] == 0)
                                {
                                    int g2 = g + 1;
                                    Vector2 point2 = new Vector2(x2, y2);
                                    // Straight-line distance truncated to int. From (2, 3) to (5,
                                    // 7) the distance is 5, so a node with g2 = 4 gets f2 = 9.
                                    int heu = (int)Vector2.Distance(point2, endPoint);
                                    int f2 = g2 + heu;
                                    openPath.Add(new PathNode(f2, g2, heu, x2, y2));
                                    //store the direction in the point. 
                                    dir_map[x2, y2] =  i;
                                    //set the marker for closed
                                    closed_nodes_map[x2, y2] = 1;
                                }
                            }
                        }
                    }
                }
            }
            // Returns null before reconstruction, so dir_map is only read after the end was
            // reached.
            if (no_solution)
                return null;
            //reset the marker
            x = (int)endPoint.X;
            y = (int)endPoint.Y;

            // reconstruct the path from the dir_map
            List<Vector2> path = new List<Vector2>();
            path.Clear();
            path.Add(endPoint);

            // Each step subtracts the stored move. If dir_map[4, 2] is 2 (right, (1, 0)), the step
            // goes back to (3, 2). The chain ends at the start cell.
            while (!(x == ((int)startPoint.X) && y == ((int)startPoint.Y)))
            {

                int x2 = x - (int)delta[dir_map[x, y]].X;
                int y2 = y - (int)delta[dir_map[x, y]].Y;
                
                    // Points stay whole-number grid cells until smoothing.
                    path.Add(new Vector2(x2,y2));
                    // figure out the path back
                    x = x2;
                    y = y2;
                
                
            }
            // since we went from finish to start... reverse it!
            path.Reverse();
            // smooth chooses between the raw grid path and the smoothed float path.
            if (smooth)
                return smoothPath(path);
            else
                return path;

        }

        /// <summary>
        /// Runs an A* search algorithm with no smoothing
        /// </summary>
        /// <returns> A path</returns>
        public List<Vector2> AStar()
        {
            // openList and closedList are fields; clearing them drops the nodes of an earlier call.
            openList.Clear();
            closedList.Clear();
            // The start node has no parent, which is how getShortestPath knows where to stop.
            openList.Add(new PathNode(startPoint));

            while( openList.Count > 0)
            {
                // Sorts with PathNode.CompareTo, which orders by Score ascending, so index 0 holds
                // the lowest Score.
                if (openList.Count > 1)
                    openList.Sort();
                PathNode node = openList[0];
                openList.Remove(node);

                // Matches on location only.
                if (node.equals(endPoint))
                {
                    closedList.Add(node);
                    return getShortestPath(closedList);
                }

                closedList.Add(node);
                openList.Remove(node);

                // row and col each run from -1 to 1. The check that their absolute values differ
                // keeps (0, ±1) and (±1, 0) and drops (0, 0) and the diagonals.
                for (int row = -1; row <= 1; row++)
                {
                    for (int col = -1; col <= 1; col++)
                    {
                        if (Math.Abs(row) != Math.Abs(col))
                        {
                            // col shifts X and row shifts Y.
                            PathNode child = new PathNode(
                                (int)(node.Location.X + col),
                                (int)(node.Location.Y + row));
                                // Both checks scan a list, so their cost grows with the number of
                                // nodes.
                                bool inOpen = nodeInList(child,openList);
                                bool inClose = nodeInList(child,closedList);
                                bool inMaze = child.Location.X >= 0 && child.Location.X < maze.GetLength(0) &&
                                              child.Location.Y >= 0 && child.Location.Y < maze.GetLength(1);
                                if (!inOpen && !inClose && inMaze)
                                {
                                    // A cell counts as open if it equals emptyCode or either of
                                    // two fixed codes.
                                    if (maze[(int)child.Location.X, (int)child.Location.Y] == emptyCode || 
                                        maze[(int)child.Location.X, (int)child.Location.Y] == 83||
                                        maze[(int)child.Location.X, (int)child.Location.Y] == 46)
                                    {
                                        openList.Add(child);
                                        // Parent must be set before setCostFromStart, which reads
                                        // the parent's CostFromStart.
                                        child.Parent = node;
                                        child.SetHeuristic(endPoint);
                                        child.setCostFromStart();
                                   }


                                }
                       
                        }
                    }
                }
            }

            return null;


        }

        /// <summary>
        /// Returns a smoothed copy of the path. The first and last points never move. Each pass
        /// pulls every interior point toward its original position (weight w_data) and toward its
        /// neighbours (weight w_smooth). Passes repeat until the total movement in one pass drops
        /// below tolerance. A point updated in a pass is used right away by the next point. For
        /// (0,0), (1,0), (1,1), the first pass moves the middle point to (0.9, 0.1), a change of
        /// 0.2. Paths with fewer than three points come back unchanged.
        /// </summary>
        private List<Vector2> smoothPath(List<Vector2> path)
        {
            float w_data = 0.5f, w_smooth = 0.1f, tolerance = 0.001f;
            // Starting at tolerance makes the loop run at least once.
            float change = tolerance;
            List<Vector2> newPath = new List<Vector2>();
            foreach (Vector2 p in path)
            {
                newPath.Add(p);
            }
            while (change >= tolerance)
            {
                change = 0;
                for (int i = 1; i < path.Count - 1; i++)
                {
                    Vector2 deltaPath = new Vector2(newPath[i].X, newPath[i].Y);


                    float xPath = newPath[i].X + w_data * (path[i].X - newPath[i].X);
                    xPath += w_smooth * ((newPath[i + 1].X + newPath[i - 1].X) - (2 * xPath));
                    change += (Math.Abs(deltaPath.X - xPath));

                    float yPath = newPath[i].Y + w_data * (path[i].Y - newPath[i].Y);
                    yPath += w_smooth * (newPath[i + 1].Y + newPath[i - 1].Y - (2 * yPath));
                    change += (Math.Abs(deltaPath.Y - yPath));

                    newPath[i] = new Vector2(xPath, yPath);
                }
            }
            return newPath;
        }


        /// <summary>
        /// Returns a copy with X and Y swapped in each point, matching a transposed grid.
        /// </summary>
        private List<Vector2> rotatePath(List<Vector2> path)
        {
            List<Vector2> newPath = new List<Vector2>();

            foreach (Vector2 node in path)
            {
                newPath.Add(new Vector2(node.Y, node.X));
            }

            return newPath;
        }

        /// <summary>
        /// Compares by location through PathNode.equals.
        /// </summary>
        private bool nodeInList(PathNode node, List<PathNode> list)
        {
            foreach (PathNode n in list)
            {
                if (n.equals(node))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Returns the node with the lowest Score found. Because the test is &gt;=, a later node
        /// wins a tie.
        /// </summary>
        private PathNode smallestCost(List<PathNode> list)
        {
            int minIndex = 0;
            
            for (int i = 0; i < list.Count - 1; i++)
            {
                if (list[minIndex].Score >= list[i].Score)
                    minIndex = i;
            }
            return list[minIndex];
        }

        /// <summary>
        /// Starts from the last node in the list, which is the goal, and inserts each parent's
        /// location at the front. It then continues from the first node in the list at that
        /// location, until it reaches a node with no parent. For start (0,0), then (1,0), then goal
        /// (2,0), the result is (0,0), (1,0), then endPoint (2,0).
        /// </summary>
        private List<Vector2> getShortestPath(List<PathNode> list)
        {
            List<Vector2> path = new List<Vector2>();
            PathNode current = list[list.Count - 1];
     
            while (current.Parent != null)
            {
                path.Insert(0, current.Parent.Location);

                foreach (PathNode node in list)
                {
                    if (node.Location.Equals(path[0]))
                    {
                        current = node;
                        break;
                    }
                }

            }

            path.Add(endPoint);
            return path;

        }

        /// <summary>
        /// Transposes map: newMap[i, j] = map[j, i]. w must not exceed map.GetLength(1) and h must
        /// not exceed map.GetLength(0). A 2 x 3 map is passed as w = 3, h = 2.
        /// </summary>
        public static int[,] reverseMap(int w, int h, int[,] map)
        {
            int[,] newMap = new int[w, h];
            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {

                    newMap[i, j] = map[j, i];

                }
            }

            return newMap;
        }

        /// <summary>
        /// Returns the transposed map without replacing maze, but swaps X and Y of the start and
        /// end points on this instance.
        /// </summary>
        public int[,] reverseMap(int w, int h, int[,] map,bool v)
        {
            int[,] newMap = new int[w, h];
            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {

                    newMap[i, j] = map[j, i];

                }
            }
            float temp = startPoint.X;
            startPoint.X = startPoint.Y;
            startPoint.Y = temp;

            temp = endPoint.X;
            endPoint.X = endPoint.Y;
            endPoint.Y = temp;
            return newMap;
        }

        /// <summary>
        /// Replaces maze with its transpose and swaps the start and end coordinates. A second call
        /// with w and h exchanged restores the original orientation.
        /// </summary>
        public void reverseMap(int w, int h)
        {
            int[,] newMap = new int[w, h];
            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {

                    newMap[i, j] = maze[j, i];

                }
            }
            float temp = startPoint.X;
            startPoint.X = startPoint.Y;
            startPoint.Y = temp;

            temp = endPoint.X;
            endPoint.X = endPoint.Y;
            endPoint.Y = temp;
            this.maze = newMap;
        }

        public Vector2 StartPoint
        {
            get { return startPoint; }
            set { startPoint = value; }
        }

        public Vector2 EndPoint
        {
            get { return endPoint; }
            set { endPoint = value; }
        }

        /// <summary>
        /// Prints a header of X indices mod 10. Each row then starts with its Y index mod 10, and
        /// each cell value is cast to a char, so cells are shown by their character code.
        /// </summary>
        public string printMap()
        {
            StringBuilder print = new StringBuilder();
            print.Append(" ");
            for (int i = 0; i < maze.GetLength(0); i++)
                print.Append(i % 10);
            print.Append("\n");
            for (int j = 0; j < maze.GetLength(1); j++)
            {
                print.Append(j % 10);
                for (int i = 0; i < maze.GetLength(0); i++)
                {
                    print.Append((Char)maze[i, j]);
                }
                print.Append("\n");
            }
            return print.ToString();
        }

    }
}
