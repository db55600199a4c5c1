/*
 * Runs one shared game for the xUnit tests on a single worker thread. The constructor starts that
 * thread, builds the game and runs its first frame there. Each later call to Run queues an action
 * on the thread, blocks until it finishes and rethrows any failure on the caller's thread. Frames,
 * Until, Hold and Press step the game by whole frames, while KeyDown and KeyUp edit the key list
 * the input handler reads, so a key change only counts once a frame has run. GameTest puts each
 * test back at the main menu in trial mode and reads or writes private game fields by name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using AdventureRPG;
using XELibrary4;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One running game for all the tests (it registers its states as services, and its GL
    /// context belongs to the thread that made it, so every test runs on that thread). Keys are
    /// pressed through MonoGame's own keyboard list, which the game's InputHandler reads.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        /// <summary>
        /// The worker thread runs these actions one at a time, in the order they were added.
        /// </summary>
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        /// <summary>
        /// Only touched from actions on the worker thread, between frames, so the game never reads
        /// it while it is being changed.
        /// </summary>
        List<Keys> keys;

        public AdventureRPG.AdventureRPG Game;
        /// <summary>
        /// Kept so a test can check which state the game opened on, even after earlier tests have
        /// moved the game elsewhere.
        /// </summary>
        public GameState FirstState;

        public GameFixture()
        {
            // GetConsumingEnumerable blocks while the queue is empty and ends the loop once
            // Dispose calls CompleteAdding and the queue drains.
            thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            thread.Start();
            Run(() =>
            {
                Game = new AdventureRPG.AdventureRPG();
                // The first frame also initialises the game, so the state manager has a current
                // state by the next line.
                Game.RunOneFrame();
                FirstState = Game.gameManager.State;
                keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            });
        }

        /// <summary>
        /// Calling Run from inside a Run action would wait forever, because the only worker is busy
        /// running the outer action.
        /// </summary>
        public void Run(Action test)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    // The failure is captured on the worker thread and rethrown on the test's
                    // thread with its stack trace kept, so xUnit reports it as that test's
                    // failure.
                    try { test(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                error.Throw();
        }

        public void Frames(int count)
        {
            // Zero or a negative count runs no frame.
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>Runs frames until done() holds; false if it never does within max frames.</summary>
        public bool Until(Func<bool> done, int max = 400)
        {
            // done is checked before each frame, so a condition that already holds runs no frame.
            // At most max frames run, and the final call to done decides the result.
            for (int i = 0; i < max && !done(); i++)
                Game.RunOneFrame();
            return done();
        }

        public void KeyDown(Keys key)
        {
            // Takes effect on the next frame. A key already held is added a second time.
            keys.Add(key);
        }

        public void KeyUp(Keys key)
        {
            // Removes one occurrence only, so a key added twice stays held until it is released
            // twice.
            keys.Remove(key);
        }

        /// <summary>Holds the key for some frames, then lets it go for one.</summary>
        public void Hold(Keys key, int frames)
        {
            KeyDown(key);
            Frames(frames);
            KeyUp(key);
            // The frame with the key up lets the handler see a release, so the next press of the
            // same key counts as going down again.
            Frames(1);
        }

        public void Press(Keys key)
        {
            Hold(key, 1);
        }

        public void Dispose()
        {
            // The game is disposed on the thread that made it, before the worker loop is allowed
            // to end.
            Run(() => Game.Dispose());
            work.CompleteAdding();
        }
    }

    /// <summary>
    /// xUnit creates one GameFixture for every class in the "Game" collection and disposes it after
    /// the last test.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>
    /// Each test starts at the main menu, in trial mode (nobody paid), with no key held.
    /// </summary>
    [Collection("Game")]
    public abstract class GameTest
    {
        protected readonly GameFixture Fixture;

        protected GameTest(GameFixture fixture)
        {
            Fixture = fixture;
        }

        protected AdventureRPG.AdventureRPG Game { get { return Fixture.Game; } }
        protected GameStateManager Manager { get { return Fixture.Game.gameManager; } }
        protected GameState State { get { return Fixture.Game.gameManager.State; } }

        /// <summary>
        /// Two frames after the reset let the input handler's current and previous keyboard
        /// snapshots both come from the keys now held, so no stale press reaches the test.
        /// </summary>
        protected void Run(Action test)
        {
            Fixture.Run(() =>
            {
                Guide.IsTrialMode = true;
                Manager.ChangeState(Game.StartMenuState.Value, PlayerIndex.One);
                Set(Game.StartMenuState, "selected", 0);
                Fixture.Frames(2);
                test();
            });
        }

        protected static T Get<T>(object owner, string field)
        {
            return (T)Field(owner, field).GetValue(owner);
        }

        protected static void Set(object owner, string field, object value)
        {
            Field(owner, field).SetValue(owner, value);
        }

        /// <summary>
        /// Walks up the base types because GetField with NonPublic does not return private fields
        /// declared on a base class. The match nearest the runtime type wins. If no class in the
        /// chain has the field, it throws MissingFieldException with the runtime type's name.
        /// </summary>
        static FieldInfo Field(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }
}
