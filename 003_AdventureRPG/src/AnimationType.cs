/*
 * Enumerates three animation kinds, with Attack1 set apart from the movement entries.
 */
namespace AdventureRPG
{
    public enum AnimationType
    {
        Shamble,
        Walk1,

        Attack1,
    };
}
