/*
 * Declares a game state that is given the weapons, a MaxWeapon value and a new-game flag, and
 * exposes a loadout.
 */
using XELibrary4;


namespace AdventureRPG
{
    public interface ILoadoutState : IGameState
    {
        Weapon[] Weapons
        {
            set;
        }

        int[] Loadout
        {
            get;
            set;
        }

        int MaxWeapon
        {
            set;
        }

        bool IsNewGame
        {
            set;
        }
    }
}
