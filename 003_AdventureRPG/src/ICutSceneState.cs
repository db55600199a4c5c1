/*
 * Declares a game state that can be told a door number.
 */
using XELibrary4;

namespace AdventureRPG
{
    public interface ICutSceneState : IGameState
    {
        int DoorNumber
        {
            set;
        }
    }
}
