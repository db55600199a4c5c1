// Stand-in for XELibrary4's GameStateManager (the XELibrary4 game-framework library cannot be had
// here): a stack of game states; the states on the stack are the ones in Game.Components.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XELibrary4
{
    /// <summary>
    /// Keeps the stack of game states. A pushed state joins Game.Components (so MonoGame runs its
    /// Initialize, and its LoadContent the first time) and draws above the states beneath it; a
    /// removed state leaves Game.Components. Every change raises OnStateChange.
    /// </summary>
    public class GameStateManager : GameComponent
    {
        private readonly List<GameState> states = new List<GameState>();

        /// <summary>
        /// Raised after every change of the stack; each GameState's StateChanged listens to it.
        /// </summary>
        public event EventHandler OnStateChange;

        /// <summary>
        /// Registers itself as the game's GameStateManager service, where the states find it.
        /// </summary>
        public GameStateManager(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(GameStateManager), this);
        }

        /// <summary>
        /// The state on top of the stack, or null when the stack is empty.
        /// </summary>
        public GameState State
        {
            get { return states.Count == 0 ? null : states[states.Count - 1]; }
        }

        /// <summary>
        /// Empties the stack and pushes the new state.
        /// </summary>
        public void ChangeState(GameState newState, PlayerIndex? playerIndex = null)
        {
            while (states.Count > 0)
            {
                RemoveTop();
            }
            AddState(newState, playerIndex);
            RaiseStateChange();
        }

        /// <summary>
        /// Pushes a state on top of the ones already on the stack.
        /// </summary>
        public void PushState(GameState newState, PlayerIndex? playerIndex)
        {
            AddState(newState, playerIndex);
            RaiseStateChange();
        }

        /// <summary>
        /// Removes the state on top of the stack.
        /// </summary>
        public void PopState()
        {
            RemoveTop();
            RaiseStateChange();
        }

        public bool ContainsState(GameState state)
        {
            return states.Contains(state);
        }

        private void AddState(GameState state, PlayerIndex? playerIndex)
        {
            state.PlayerIndexInControl = playerIndex;
            // The stack depth as draw order puts each state above the ones beneath it.
            states.Add(state);
            state.DrawOrder = states.Count;
            Game.Components.Add(state);
        }

        private void RemoveTop()
        {
            GameState state = states[states.Count - 1];
            states.RemoveAt(states.Count - 1);
            Game.Components.Remove(state);
        }

        private void RaiseStateChange()
        {
            if (OnStateChange != null)
            {
                OnStateChange(this, EventArgs.Empty);
            }
        }
    }
}
