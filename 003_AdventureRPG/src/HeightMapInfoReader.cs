/*
 * Rebuilds a HeightMapInfo at load time from binary content: a terrain scale, the grid width and
 * height, then every height sample in order.
 */
using Microsoft.Xna.Framework.Content;

namespace AdventureRPG
{
    /// <summary>
    /// Reads height map content written by the content pipeline (.heightmap)
    /// </summary>
    public class HeightMapInfoReader
        : ContentTypeReader<HeightMapInfo>
    {
        protected override HeightMapInfo
            Read(ContentReader input,
                    HeightMapInfo existingInstance)
        {
            // Values must be read in the same order and types the writer emitted them, or every
            // later value shifts.
            float terrainScale = input.ReadSingle();
            int width = input.ReadInt32();
            int height = input.ReadInt32();
            float[,] heightData = new float[width, height];
            // Samples arrive x-major: for width 2, height 3 the order is [0,0],[0,1],[0,2],[1,0].
            for (int x = 0; x < width; x++)
            {
                for (int z = 0; z < height; z++)
                {
                    heightData[x, z] = input.ReadSingle();
                }
            }
            return new HeightMapInfo(heightData, terrainScale);

        }
    }
}
