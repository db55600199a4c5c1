/*
 * Exercises AStarPathFinder on small grids built from strings or int arrays. Two helpers build
 * each case: Grid turns text rows into an [x, y] map, and Points turns a flat list of coordinates
 * into the expected path. The tests cover both search overloads, repeat searches on one finder,
 * smoothing, printing and transposing. Nothing is shared between the tests.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AStarPathfiner;
using Xunit;

namespace Libraries.Tests
{
    public class AStarPathFinderTests
    {
        /// <summary>Builds a grid indexed [x, y] from rows of characters.</summary>
        static int[,] Grid(params string[] rows)
        {
            // Width comes from the first row and height from the row count, so Grid("ad", "be",
            // "cf") is 2 wide and 3 tall with grid[1, 0] == 'd'; a row longer than the first would
            // index past the array.
            int[,] grid = new int[rows[0].Length, rows.Length];
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    grid[x, y] = rows[y][x];
            return grid;
        }

        static List<Vector2> Points(params int[] xy)
        {
            List<Vector2> points = new List<Vector2>();
            // Values are read in x, y pairs, so an odd count throws on xy[i + 1].
            for (int i = 0; i < xy.Length; i += 2)
                points.Add(new Vector2(xy[i], xy[i + 1]));
            return points;
        }

        [Fact]
        public void AStarWalksOnlyEmptyCodeSAndDotCellsAroundWalls()
        {
            int[,] maze = Grid("S.##",
                               "#  #",
                               "##.S");
            // The fourth argument is the character code of a space. The expected path steps S,
            // '.', ' ', ' ', '.', S and never enters a '#'.
            AStarPathFinder finder = new AStarPathFinder(maze, new Vector2(0, 0), new Vector2(3, 2), ' ');
            Assert.Equal(Points(0, 0, 1, 0, 1, 1, 2, 1, 2, 2, 3, 2), finder.AStar());
        }

        [Fact]
        public void AStarReturnsNullWhenTheEndIsWalledOff()
        {
            int[,] maze = Grid("...#.",
                               "...#.");
            // Column 3 is '#' in both rows, so no path crosses to x = 4.
            Assert.Null(new AStarPathFinder(maze, new Vector2(0, 0), new Vector2(4, 1), 0).AStar());

            int[,] zeros = new int[5, 2];
            zeros[3, 0] = zeros[3, 1] = 1;
            // This is the int form of the same maze: 0 is open and the 1s fill column 3.
            Assert.Null(new AStarPathFinder(zeros, new Vector2(0, 0), new Vector2(4, 1), 0).AStar(false));
        }

        [Fact]
        public void AStarAgainOnTheSameFinderSearchesAfresh()
        {
            AStarPathFinder finder = new AStarPathFinder(Grid("....."), new Vector2(0, 0), new Vector2(2, 0), 0);
            Assert.Equal(Points(0, 0, 1, 0, 2, 0), finder.AStar());
            // Back the other way, through the cells the first search closed.
            finder.StartPoint = new Vector2(4, 0);
            finder.EndPoint = new Vector2(0, 0);
            // A full five-cell path proves that the closed cells from the first search were not
            // carried over.
            Assert.Equal(Points(4, 0, 3, 0, 2, 0, 1, 0, 0, 0), finder.AStar());
        }

        [Fact]
        public void BothSearchesStayInsideTheMapEdge()
        {
            // A one-row grid: every step up or down would leave the map.
            List<Vector2> along = Points(0, 0, 1, 0, 2, 0, 3, 0);
            Assert.Equal(along, new AStarPathFinder(Grid("...."), new Vector2(0, 0), new Vector2(3, 0), 0).AStar());
            // The zero-filled 4 x 1 array must give the same path from the bool overload as the
            // '.' grid gives from AStar().
            Assert.Equal(along, new AStarPathFinder(new int[4, 1], new Vector2(0, 0), new Vector2(3, 0), 0).AStar(false));
        }

        [Fact]
        public void AStarBoolFollowsZeroCellsAndSmoothsOnlyTheInside()
        {
            int[,] grid = { { 0, 1, 1 }, { 0, 1, 1 }, { 0, 0, 0 } }; // [x, y]: an L along the top and right
            AStarPathFinder finder = new AStarPathFinder(grid, new Vector2(0, 0), new Vector2(2, 2), 0);
            List<Vector2> raw = finder.AStar(false);
            Assert.Equal(Points(0, 0, 1, 0, 2, 0, 2, 1, 2, 2), raw);

            // Smoothing keeps the point count and both ends, and only moves the interior points.
            List<Vector2> smooth = finder.AStar(true);
            Assert.Equal(raw.Count, smooth.Count);
            Assert.Equal(raw[0], smooth[0]);
            Assert.Equal(raw[4], smooth[4]);
            // The corner (2,0) is pulled inward.
            Assert.True(smooth[2].X < 2 && smooth[2].Y > 0);
        }

        [Fact]
        public void PrintMapLabelsColumnsByXAndRowsByY()
        {
            // Not square: 2 columns, 3 rows.
            AStarPathFinder finder = new AStarPathFinder(Grid("ad", "be", "cf"), 0);
            // The header lists the x indices, then each row y is printed with its index, so the 2
            // x 3 grid prints as three rows of two.
            Assert.Equal(" 01\n0ad\n1be\n2cf\n", finder.printMap());
        }

        [Fact]
        public void ReverseMapTransposesInAllThreeForms()
        {
            int[,] map = Grid("ad", "be", "cf");
            int[,] expected = Grid("abc", "def");
            // expected[x, y] equals map[y, x], so 'd' at map[1, 0] lands at expected[0, 1].
            Assert.Equal(expected, AStarPathFinder.reverseMap(3, 2, map));

            AStarPathFinder finder = new AStarPathFinder(map, new Vector2(0, 1), new Vector2(1, 2), 0);
            // With true, the start and end points also swap their coordinates: (0,1) becomes (1,0)
            // and (1,2) becomes (2,1).
            Assert.Equal(expected, finder.reverseMap(3, 2, map, true));
            Assert.Equal(new Vector2(1, 0), finder.StartPoint);
            Assert.Equal(new Vector2(2, 1), finder.EndPoint);

            // The two-argument form transposes the finder's own map, as printMap shows, and swaps
            // the start point's coordinates again, taking (1,0) back to (0,1).
            finder.reverseMap(3, 2);
            Assert.Equal(" 012\n0abc\n1def\n", finder.printMap());
            Assert.Equal(new Vector2(0, 1), finder.StartPoint);
        }
    }
}
