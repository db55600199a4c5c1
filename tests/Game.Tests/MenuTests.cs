/*
 * Checks the screens before play from start to finish: it presses keys, steps frames, then asserts
 * which state the manager shows, what private fields hold and which sound cues are playing. Each
 * test body runs inside GameTest.Run, so it begins on the main menu with the first entry selected
 * and trial mode on. Tests that switch trial mode off set it back before they end, because every
 * class shares one game. Screens are reached the way a player reaches them, by moving the menu
 * selection and confirming.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AdventureRPG;
using XELibrary4;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The screens before play: splash, title, main menu, controls, purchase, and the overlays
    /// that play opens.
    /// </summary>
    public class MenuTests : GameTest
    {
        public MenuTests(GameFixture fixture) : base(fixture) { }

        [Fact]
        public void SplashGivesWayToTheTitleWhereSpaceOpensTheMenu()
        {
            // Checked before Run, because Run moves the game to the menu. FirstState was recorded
            // when the fixture ran its first frame.
            Assert.Same(Game.DevIntroState.Value, Fixture.FirstState);
            Run(() =>
            {
                // Restarts the splash so the test can see that one press of A skips it to the
                // title, and that the title's music is playing by then.
                Manager.ChangeState(Game.DevIntroState.Value);
                Fixture.Press(Keys.A);
                Assert.Same(Game.TitleIntroState.Value, State);
                Assert.True(Game.sound.IsPlaying("MenuMusic"));

                Fixture.Press(Keys.Space);
                Assert.Same(Game.StartMenuState.Value, State);
            });
        }

        [Fact]
        public void EscapeOnTheTitleAnswersTheGuidesExitBoxAndQuits()
        {
            Run(() =>
            {
                Manager.ChangeState(Game.TitleIntroState.Value);
                // Gives the title one update with no key down before Escape arrives.
                Fixture.Frames(1);
                bool exiting = false;
                // Guide.BeginShowMessageBox completes at once and runs its callback with the focus
                // button as the answer, so the exit happens within the two frames of Press. The
                // handler is removed again because later tests share the game object.
                System.EventHandler<Microsoft.Xna.Framework.ExitingEventArgs> exit = (sender, e) => exiting = true;
                Game.Exiting += exit;
                Fixture.Press(Keys.Escape);
                Game.Exiting -= exit;
                Assert.True(exiting);
            });
        }

        [Fact]
        public void TrialMenuListsFourEntriesAndTheArrowsWrapWithAClick()
        {
            Run(() =>
            {
                // Trial mode adds the purchase entry: four entries here against three in the
                // full-game test.
                Assert.Equal(4, ((StartMenuState)Game.StartMenuState).Entries.Length);
                // Up from the first entry wraps to the last entry, and the move is expected to
                // start the Click cue.
                Fixture.Press(Keys.Up);
                Assert.True(Game.sound.IsPlaying("Click"));
                // Down and Right in one update on the last entry also wrap to Play.
                Fixture.KeyDown(Keys.Down);
                Fixture.KeyDown(Keys.Right);
                Fixture.Frames(1);
                Fixture.KeyUp(Keys.Right);
                Fixture.KeyUp(Keys.Down);
                Fixture.Frames(1);
                // selected is the menu's private index, read by reflection. 0 is Play.
                Assert.Equal(0, Get<int>(Game.StartMenuState, "selected"));
                Fixture.Press(Keys.Up);
                // Space confirms the entry reached by Up, which replaces the menu with the title.
                Fixture.Press(Keys.Space);
                // Up from Play wraps to the last entry, Title.
                Assert.Same(Game.TitleIntroState.Value, State);
            });
        }

        [Fact]
        public void FullMenuHasNoPurchaseEntryAndDownWrapsToPlay()
        {
            Run(() =>
            {
                Guide.IsTrialMode = false;
                // One frame lets the menu rebuild its entries from the cleared trial flag before
                // they are counted.
                Fixture.Frames(1);
                Assert.Equal(3, ((StartMenuState)Game.StartMenuState).Entries.Length);
                // With three entries, two Downs from Play reach the third and last entry, Title.
                Fixture.Press(Keys.Down);
                Fixture.Press(Keys.Down);
                Fixture.Press(Keys.Space);
                Assert.Same(Game.TitleIntroState.Value, State);
                Guide.IsTrialMode = true;
            });
        }

        [Fact]
        public void ControlsTurnPagesWithAAndGoBackWithB()
        {
            Run(() =>
            {
                // One Down reaches the second entry, the controls screen.
                Fixture.Press(Keys.Down);
                Fixture.Press(Keys.Space);
                GameState controls = Game.ControlScreenState.Value;
                Assert.Same(controls, State);
                // Pushed over the menu, which stays drawn beneath but no longer updates.
                Assert.True(Manager.ContainsState(Game.StartMenuState.Value));
                Assert.True(Game.StartMenuState.Value.Visible);
                Assert.False(Game.StartMenuState.Value.Enabled);

                // A turns to the next page and starts a fade, so fadeCounter is above zero. A
                // second A brings currentScreen back to 0, so two presses wrap the pages round.
                Fixture.Press(Keys.A);
                Assert.Equal(1, Get<int>(controls, "currentScreen"));
                Assert.True(Get<int>(controls, "fadeCounter") > 0);
                Fixture.Press(Keys.A);
                Assert.Equal(0, Get<int>(controls, "currentScreen"));

                // B is expected to pop the controls screen entirely: it is gone from
                // Game.Components and the menu updates again.
                Fixture.Press(Keys.B);
                Assert.Same(Game.StartMenuState.Value, State);
                Assert.DoesNotContain(controls, Game.Components);
                Assert.True(Game.StartMenuState.Value.Enabled);
            });
        }

        [Fact]
        public void PurchaseWithNobodySignedInShowsTheSignInMessageAndBGoesBack()
        {
            Run(() =>
            {
                // In the four-entry trial menu, two Downs reach the third entry, the purchase
                // screen.
                Fixture.Press(Keys.Down);
                Fixture.Press(Keys.Down);
                Fixture.Press(Keys.Space);
                GameState buy = Game.BuyScreenState.Value;
                Assert.Same(buy, State);

                // Nobody is ever signed in (SignedInGamers is empty), so A on the buy screen
                // cannot buy. It sets displayNotSignedin instead and starts the error cue.
                Fixture.Press(Keys.A);
                Assert.True(Get<bool>(buy, "displayNotSignedin"));
                Assert.True(Game.sound.IsPlaying("ErrorSound"));

                // B is expected to remove the buy screen from the manager, not just hide it
                // beneath the menu.
                Fixture.Press(Keys.B);
                Assert.Same(Game.StartMenuState.Value, State);
                Assert.False(Manager.ContainsState(buy));
            });
        }

        [Fact]
        public void OverlaysThatPlayOpensLoadTheirContentAndDraw()
        {
            Run(() =>
            {
                // -1 is the door number of the opening cut scene, and the dialog gets a non-empty
                // message, so both overlays have something to show when pushed.
                Game.CutSceneState.DoorNumber = -1;
                Game.MessageDialogState.Message = "test";
                foreach (IGameState overlay in new IGameState[] { Game.PausedState, Game.CutSceneState,
                    Game.FadingState, Game.MessageDialogState, Game.LoserState, Game.WinnerState })
                {
                    // Each overlay is pushed over the previous one for player One. Two frames let
                    // it load its content, update and draw before the test checks that it is
                    // current.
                    Manager.PushState(overlay.Value, PlayerIndex.One);
                    Fixture.Frames(2);
                    Assert.Same(overlay.Value, State);
                }
            });
        }
    }
}
