using System;
using Microsoft.Xna.Framework;

namespace DunGenExample
{
    /// <summary>
    /// Generates a dungeon whose rooms all connect, adds a door and prints the map.
    /// </summary>
    class Program
    {
        static void Main()
        {
            DunGen.DunGen dungeon = new DunGen.DunGen(40, 20, 3, 3, 8, 6, 10);
            // Like the game, regenerate until every room reaches room 0.
            do
            {
                dungeon.clearDungen();
                dungeon.GenerateDungeon(true);
            } while (!dungeon.isValidDungeon());
            dungeon.AddDoor();

            // Points are (row, column).
            Vector2 start = dungeon.getStartPoint();
            dungeon.setBlock((int)start.X, (int)start.Y, 'S');
            Console.WriteLine("'#' wall, '.' floor, '0' empty, 'D' door, 'S' start point");
            Console.WriteLine(dungeon.printMap());
            Console.WriteLine("Start point (row, column): " + start.X + ", " + start.Y);
            Vector2 loc = dungeon.getRandomLocInRoom();
            Console.WriteLine("A random cell in a room: " + loc.X + ", " + loc.Y);
        }
    }
}
