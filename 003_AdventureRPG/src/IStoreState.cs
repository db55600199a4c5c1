/*
 * Declares a store state that only accepts weapons and a MaxUnlockedWeapon value.
 */
using XELibrary4;
namespace AdventureRPG
{
    public interface IStoreState : IGameState
    {
        Weapon[] Weapons
        {
            set;
        }

        int MaxUnlockedWeapon
        {
            set;
        }

    }
}
