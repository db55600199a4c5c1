/*
 * Lists five zombie kinds and two fog settings, City and Dungeon.
 */
namespace AdventureRPG
{
    public enum ZombieType
    {
        Shambler,
        Walker,
        Chaser,
        KeyGiver,
        PrizeGiver
    };

    public enum fogType
    {
        City,
        Dungeon
    };
}
