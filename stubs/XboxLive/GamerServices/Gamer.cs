// Stands in for the Xbox LIVE sign-in service (signed-in gamers, presence, privileges).
// Nobody is ever signed in here: the list of signed-in gamers is empty and SignedIn / SignedOut
// never fire.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// What a gamer's presence says they are doing; the game sets it by number.
    /// </summary>
    public enum GamerPresenceMode
    {
    }

    /// <summary>
    /// A player known to the service.
    /// </summary>
    public abstract class Gamer
    {
        /// <summary>
        /// The gamers signed in on this machine: always none.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        public string Gamertag { get; set; }

        /// <summary>
        /// Whatever the game wants to hang on the gamer.
        /// </summary>
        public object Tag { get; set; }
    }

    /// <summary>
    /// A gamer signed in on this machine.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        /// <summary>
        /// Never raised: nobody signs in.
        /// </summary>
        public static event EventHandler<SignedInEventArgs> SignedIn
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Never raised: nobody signs out.
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut
        {
            add { }
            remove { }
        }

        public PlayerIndex PlayerIndex { get; set; }

        public bool IsSignedInToLive { get; set; }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        public GamerPresence Presence { get; } = new GamerPresence();
    }

    /// <summary>
    /// The signed-in gamers, by index.
    /// </summary>
    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        public SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; set; }
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }
}
