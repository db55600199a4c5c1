/*
 * Gives explicit numbers to object kinds and to the six sides of a box.
 */
namespace AdventureRPG
{
    public enum ObjectType
    {
        Bucket =0,
        Barrels = 1,
        Barrel = 2,
        Crate = 3,
        Crates = 4
        
    };

    /// <summary>
    /// Sides run from 0 to 5, so they fit six-element arrays.
    /// </summary>
    public enum BoxSides
    {
        Front=0,
        Rear =1,
        Top=2,
        Bottom=3,
        Right=4,
        Left=5,
    };
}
