using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using AStarPathfiner;

namespace AStarExample
{
    /// <summary>
    /// Finds routes through a small hand-made maze and prints what the path finder computed.
    /// </summary>
    class Program
    {
        static readonly string[] Rows =
        {
            "S...#.....",
            ".##.#.###.",
            ".#..#...#.",
            ".#.###.##.",
            "...#......",
            "##...##.#.",
        };

        static void Main()
        {
            // The finder indexes its grid [x, y]: column first, then row.
            int w = Rows[0].Length, h = Rows.Length;
            int[,] chars = new int[w, h];
            int[,] bits = new int[w, h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    chars[x, y] = Rows[y][x];
                    bits[x, y] = Rows[y][x] == '#' ? 1 : 0;
                }
            }
            Vector2 start = new Vector2(0, 0), end = new Vector2(w - 1, h - 1);

            // Char-code grid: 'S' and '.' are passable, '#' is a wall.
            AStarPathFinder finder = new AStarPathFinder(chars, start, end, ' ');
            List<Vector2> path = finder.AStar();
            Console.WriteLine("AStar() route: " + Show(path, "0"));
            foreach (Vector2 p in path.Skip(1))
                chars[(int)p.X, (int)p.Y] = '*';
            Console.WriteLine(finder.printMap());

            // 0/1 grid: 0 is passable, anything else blocks.
            AStarPathFinder bitFinder = new AStarPathFinder(bits, start, end, 0);
            Console.WriteLine("AStar(false) route: " + Show(bitFinder.AStar(false), "0"));
            Console.WriteLine("AStar(true) smoothed: " + Show(bitFinder.AStar(true), "0.00"));
        }

        static string Show(List<Vector2> path, string format)
        {
            return string.Join(" ", path.Select(p => "(" + p.X.ToString(format) + "," + p.Y.ToString(format) + ")"));
        }
    }
}
