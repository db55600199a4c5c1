/*
 * Drives the DunGen generator through its public API and checks the tile map it leaves behind.
 * Maps are read as [row, column], and three tiles are involved: EMPTY, WALL and FLOOR. The tests
 * check the border, margins, wall masses, corridors, overlap, doors, direct tile writes and
 * clearing. Each test calls GenerateDungeon before it reads rooms or paths, except
 * SetTileMapFillsRowByRow, which writes tiles directly. Cells are counted through Count, and wall
 * crowding through WallNeighbours.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using D = DunGen.DunGen;

namespace Libraries.Tests
{
    public class DunGenTests
    {
        static int Count(D d, int tile)
        {
            // Cast<int> walks every cell of the 2D map, so this counts matching tiles across the
            // whole grid.
            return d.GetTileMap().Cast<int>().Count(t => t == tile);
        }

        static int WallNeighbours(int[,] map, int row, int col)
        {
            int n = 0;
            for (int r = row - 1; r <= row + 1; r++)
                for (int c = col - 1; c <= col + 1; c++)
                    if ((r != row || c != col) && map[r, c] == D.WALL)
                        n++;
            return n;
        }

        /// <summary>Two 2x2 rooms, side by side on a 20x6 map or stacked on a 6x20 one.</summary>
        static D TwoRooms(int w, int h)
        {
            // The middle arguments are all 2, asking for two rooms of exactly 2 x 2 floor cells.
            D d = new D(w, h, 2, 2, 2, 2, 2);
            d.GenerateDungeon();
            return d;
        }

        [Fact]
        public void GenerateDungeonKeepsRoomsInsideClearsWallMassesAndSealsTheBorder()
        {
            // The checks run on ten generated maps, so a single lucky layout cannot pass on its
            // own.
            for (int run = 0; run < 10; run++)
            {
                D d = new D(40, 30, 2, 2, 7, 7, 20);
                d.GenerateDungeon();
                int[,] map = d.GetTileMap();
                for (int r = 0; r < 30; r++)
                {
                    for (int c = 0; c < 40; c++)
                    {
                        bool border = r == 0 || c == 0 || r == 29 || c == 39;
                        if (border)
                            Assert.Equal(D.EMPTY, map[r, c]);
                        if (map[r, c] == D.FLOOR)
                            Assert.True(r >= 2 && c >= 2 && r <= 27 && c <= 37, "floor at " + r + "," + c);
                        if (map[r, c] == D.WALL)
                            Assert.True(WallNeighbours(map, r, c) < 8, "wall mass at " + r + "," + c);
                    }
                }
                for (int i = 0; i < 10; i++)
                {
                    Vector2 start = d.getStartPoint(), loc = d.getRandomLocInRoom();
                    // Here Vector2.X indexes the row, unlike the [x, y] maps of the path finder
                    // tests.
                    Assert.Equal(D.FLOOR, map[(int)start.X, (int)start.Y]);
                    Assert.Equal(D.FLOOR, map[(int)loc.X, (int)loc.Y]);
                }
            }
        }

        [Fact]
        public void GenerateDungeonFalseLeavesWallMassesAndOnlyTheBorderEmpty()
        {
            D d = new D(40, 30, 2, 2, 7, 7, 20);
            d.GenerateDungeon(false);
            // Exactly the border ring is empty: two rows of 40 plus two columns of the 28 inner
            // rows, 136 cells.
            Assert.Equal(2 * 40 + 2 * 28, Count(d, D.EMPTY));
            Assert.Equal(40 * 30, Count(d, D.EMPTY) + Count(d, D.WALL) + Count(d, D.FLOOR));
        }

        [Theory]
        [InlineData(20, 6)]
        [InlineData(6, 20)]
        public void CorridorJoinsTwoRoomsInOneStraightLine(int w, int h)
        {
            D d = TwoRooms(w, h);
            int[,] map = d.GetTileMap();
            int[] rows = Enumerable.Range(0, h).Where(r => Enumerable.Range(0, w).Any(c => map[r, c] == D.FLOOR)).ToArray();
            int[] cols = Enumerable.Range(0, w).Where(c => Enumerable.Range(0, h).Any(r => map[r, c] == D.FLOOR)).ToArray();
            int length = System.Math.Max(rows.Length, cols.Length);
            // Aligned rooms and a straight corridor span exactly two lines across.
            Assert.Equal(2, System.Math.Min(rows.Length, cols.Length));
            // Two rooms of 2 cells across, joined along one of those lines.
            Assert.Equal(length + 4, Count(d, D.FLOOR));
            Assert.True(d.isValidDungeon());
        }

        [Fact]
        public void IsValidDungeonFailsOnceTheCorridorIsCut()
        {
            D d = TwoRooms(20, 6);
            // The test expects the rooms in rows 2 and 3, so the first floor column in row 2 is
            // the left room's left edge.
            int first = Enumerable.Range(0, 20).First(c => d.getBlock(2, c) == D.FLOOR);
            // The left room spans columns first and first + 1; the corridor starts right of it.
            d.setBlock(2, first + 2, D.WALL);
            // Walling both rows of that column cuts the corridor whichever of the two rows it runs
            // along.
            d.setBlock(3, first + 2, D.WALL);
            Assert.False(d.isValidDungeon());
        }

        [Fact]
        public void RoomsNeverOverlap()
        {
            // Only one 7 x 2 room fits on a 17 x 6 map without overlap; two are asked for.
            for (int run = 0; run < 30; run++)
            {
                D d = new D(17, 6, 7, 2, 7, 2, 2);
                d.GenerateDungeon(false);
                // 14 = 7 x 2, the floor of exactly one room, so the second room was never placed.
                Assert.Equal(14, Count(d, D.FLOOR));
                Assert.Equal(7, Enumerable.Range(0, 17).Count(c => d.getBlock(2, c) == D.FLOOR && d.getBlock(3, c) == D.FLOOR));
            }
        }

        [Fact]
        public void AddDoorPutsOneDoorBesideTheRoom()
        {
            D d = new D(17, 6, 7, 2, 7, 2, 1);
            d.GenerateDungeon();
            d.AddDoor();
            int[,] map = d.GetTileMap();
            int door = (int)D.Tiles.Door;
            Assert.Equal(1, Count(d, door));
            // The scan covers inner cells only, so all four neighbour reads stay inside the 17 x 6
            // map.
            for (int r = 1; r < 5; r++)
                for (int c = 1; c < 16; c++)
                    if (map[r, c] == door)
                        Assert.Contains(D.FLOOR, new[] { map[r - 1, c], map[r + 1, c], map[r, c - 1], map[r, c + 1] });
        }

        [Fact]
        public void SetTileMapFillsRowByRow()
        {
            D d = new D(3, 2, 1, 1, 1, 1, 0);
            // The flat array fills row by row, so index 3 ('d') lands at row 1, column 0.
            d.setTileMap(new int[] { 'a', 'b', 'c', 'd', 'e', 'f' });
            Assert.Equal('d', d.getBlock(1, 0));
            // This overwrites 'f', the last cell of row 1.
            d.setBlock(1, 2, 'x');
            Assert.Equal(" 012\n0abc\n1dex\n", d.printMap());
        }

        [Fact]
        public void ClearDungenResetsToWallsAndForgetsRooms()
        {
            D d = TwoRooms(20, 6);
            d.clearDungen();
            // All 120 cells are WALL again, including the border that generation had left EMPTY.
            Assert.Equal(20 * 6, Count(d, D.WALL));
            // With no rooms left there is nothing to connect; kept rooms would find no floor.
            Assert.True(d.isValidDungeon());
        }
    }
}
