/*
 * Tags for network packet kinds; declared order fixes each numeric value.
 */
namespace AdventureRPG
{
    public enum PacketType
    {
        PlayerData,
        PlayerInput,
        ProjectileData,
        ZombieHit,
        ZombieData,
        LevelData,
        PlayerMove,
        EnemyState
    };
}
