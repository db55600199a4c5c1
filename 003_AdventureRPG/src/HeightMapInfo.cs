namespace AdventureRPG
{
    /// <summary>
    /// The ground's height samples, indexed [x, z], and the distance between them, as
    /// HeightMapInfoReader reads them from content.
    /// </summary>
    public class HeightMapInfo
    {
        private float[,] heights;
        private float terrainScale;

        public HeightMapInfo(float[,] heights, float terrainScale)
        {
            this.heights = heights;
            this.terrainScale = terrainScale;
        }
    }
}
