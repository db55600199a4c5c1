/*
 * Declares the gameplay state, with a way to start a game plus readable and writable score and
 * ammo.
 */
using XELibrary4;

namespace AdventureRPG
{
    public interface IPlayingState : IGameState
    {
        /// <summary>
        /// Start the game
        /// </summary>
        void StartGame();

        int Score
        {
            get;
            set;
        }

        int[] Ammo
        {
            get;
            set;
        }

    }
}
