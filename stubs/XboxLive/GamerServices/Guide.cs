// Stands in for XNA's Guide, the Xbox LIVE overlay (message boxes, marketplace, trial licence).
// There is no overlay here: nothing is ever shown, a message box completes at once with its focus
// button, and the game always runs as the unpaid trial.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Xna.Framework;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The icon a message box would show.
    /// </summary>
    public enum MessageBoxIcon
    {
        Alert
    }

    /// <summary>
    /// The Guide overlay, which this machine does not have.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True: the game is unpaid. SimulateTrialMode does not change it; only a test may.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>
        /// Kept for the caller's sake; it unlocks nothing.
        /// </summary>
        public static bool SimulateTrialMode { get; set; }

        /// <summary>
        /// Always false: the overlay never covers the game.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Shows nothing: completes at once with focusButton as the answer and runs the callback.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            MessageBoxResult result = new MessageBoxResult(focusButton, state);
            if (callback != null)
                callback(result);
            return result;
        }

        /// <summary>
        /// The button the message box was answered with.
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBoxResult)result).Button;
        }

        /// <summary>
        /// There is no marketplace to open.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// A message box that was answered as soon as it was asked.
        /// </summary>
        private class MessageBoxResult : IAsyncResult
        {
            public MessageBoxResult(int? button, object state)
            {
                Button = button;
                AsyncState = state;
            }

            public int? Button { get; }

            public object AsyncState { get; }

            public WaitHandle AsyncWaitHandle
            {
                get { return new ManualResetEvent(true); }
            }

            public bool CompletedSynchronously
            {
                get { return true; }
            }

            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }
}
