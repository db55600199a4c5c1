/*
 * Shows a story message after a door is opened, typed out one character at a time over a dark
 * translucent panel. The caller sets DoorNumber, and the text shown is messages[DoorNumber + 1].
 * Draw advances the typing while Update reads input: A jumps the text to its end, and B pops this
 * state off the game state manager, resetting the text for next time. The prompt above the text
 * switches from skip to return once the text is nearly or fully shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using XELibrary4;
using Microsoft.Xna.Framework.Input;

namespace AdventureRPG
{
   /// <summary>
   /// The cut scene GameState types out a story message over a dark 
   /// panel after a door is opened, and returns to the game when dismissed.
   /// </summary>

   public sealed class CutSceneState : BaseGameState, ICutSceneState, IGameState
   {
      private int doorNumber;
      Texture2D backTexture;
      /// <summary>
      /// Number of characters of the current message shown so far.
      /// </summary>
      int stringIndex = 0;
      /// <summary>
      /// There are seven messages, chosen by doorNumber + 1, so DoorNumber 0 shows the second entry
      /// and DoorNumber 5 shows the last.
      /// </summary>
      string[] messages = new string[7]{
                                         //1st door
                                        ("Thank you for coming to save our city." 
                        + "\nThere are five buildings in the city that are infested with ZOMBIES."
                        + "\nHere is the key to the first building. Remember, you can buy"
                        + "\nweapons and ammo at the store."),
                        //2nd door
                        ("Great, you cleared the entire building. There are four more buildings"
                        + "\nthat you must clear.  Here is the key to the next one."),
                        //3rd door
                        ("You are making great progress!"
                        + "\nOnly 3 buildings are left to clear."),
                        //4th door
                        ("You are so close to ridding the city of all of the zombies."
                        + "\nTwo buildings are left.  Here is the key to the next one."),
                        //5th door
                        ("You have one more building to clear. Thank you for working so"
                        + "\nhard to save our town."),
                        ("Congratulations! You've saved our town from the ZOMBIE horde."
                        + "\nWe are forever in your debt."),
                        ("Again, thank you for killing all of the ZOMBIES."
                        + "\nWe do not know what we would have done if you hadn't"
                        + "\nof come along. Great ZOMBIE HUNTER, it is time for you"
                        + "\nto move to the next city and be their savior.")
                                      };
      /// <summary>
      /// timer counts Draw calls, and every timerInc-th call reveals one more character. At 8 calls
      /// per character and a 16 ms step, each character takes about 128 ms, so a 100-character
      /// message takes about 12.8 seconds when every frame is drawn.
      /// </summary>
      int timer = 0;
      int timerInc = 8;
      /// <summary>
      /// Top-left corner of the typed text, inside the panel drawn at (140, 400).
      /// </summary>
      int xPos = 180;
      int yPos = 475;
      
      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="game">The associated game object.</param>
      public CutSceneState(Game game): base(game)
      {
         // Registered as the ICutSceneState service so other code can find this state through
         // game.Services.
         game.Services.AddService(typeof(ICutSceneState), this);
      }

      /// <summary>
      /// Called when the GameState is first initialize and needs to load
      /// content.
      /// </summary>
      protected override void LoadContent()
      {

          GraphicsDevice device = GraphicsDevice;
          // The backdrop is built in code as a 1000 by 450 texture instead of being loaded from
          // content.
          backTexture = CreateHalfAlphaTexture(1000, 450);

         base.LoadContent();
      }//LoadContent()

      /// <summary>
      /// Called when the GameState is updated by the GameStateManager.
      /// </summary>
      /// <param name="gameTime">The time which has elapsed.</param>
      public override void Update(GameTime gameTime)
      {
         // Called the functions to check if the buttons are pressed
         PlayerIndex index;
         // B works at any point, even while the text is still typing. stringIndex is reset to 0 so
         // the next cut scene types from its start, while timer keeps counting.
         if (Input.WasPressed(OurGame.controllingPlayer, Buttons.B, Keys.B, out index))
         {
             stringIndex = 0;
             OurGame.gameManager.PopState();
             
         }

         // A sets the index one short of the end, which switches the prompt at once; Draw then
         // adds the final character on its next reveal tick, within eight Draw calls.
         if (Input.WasPressed(OurGame.controllingPlayer, Buttons.A, Keys.A, out index))
         {
             stringIndex = messages[doorNumber+1].Length - 1;
         }

         base.Update(gameTime);
      }//Update()

      /// <summary>
      /// Called when the GameState is draw by the GameStateManager.
      /// </summary>
      /// <param name="gameTime">The time which has elapsed.</param>
      public override void Draw(GameTime gameTime)
      {
         
         OurGame.SpriteBatch.Begin();
         
         OurGame.SpriteBatch.Draw(backTexture, new Vector2(140, 400), Color.White);

         // The skip prompt shows until all but the last character is visible; from Length - 1
         // onward the prompt offers a return to the game, matching where the A button leaves the
         // index.
         if(stringIndex < (messages[doorNumber+1].Length - 1))
         {
             OurGame.SpriteBatch.DrawString(OurGame.controllerFont, "'", 
                                            new Vector2(580, 395), Color.White,
                 0f, Vector2.Zero, .5f, SpriteEffects.None, 1f);
             OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Skip",
                            new Vector2(630, 420), Color.Green);

         }
         else
         {
             OurGame.SpriteBatch.DrawString(OurGame.controllerFont, ")",
                                           new Vector2(510, 395), Color.White,
                0f, Vector2.Zero, .5f, SpriteEffects.None, 1f);
             OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Return to game",
                            new Vector2(560, 420), Color.Green);
         }
         // timer++ runs on every Draw, so the text is revealed at draw rate, not update rate. The
         // index stops at s.Length, which keeps Substring in range.
         string s = messages[doorNumber+1];
         if (timer++ % timerInc == 0 && stringIndex < s.Length)
         {
             stringIndex++;
         }
         OurGame.SpriteBatch.DrawString(OurGame.shlopFont, s.Substring(0,stringIndex),
                                          new Vector2(xPos,yPos), Color.Yellow);


         OurGame.SpriteBatch.End();
         base.Draw(gameTime);
      }//Draw()

      /// <summary>
      /// Write-only; it must be set before this state is shown because Draw uses it to index
      /// messages.
      /// </summary>
      public int DoorNumber
        {
            set { doorNumber = value; }
        }

      /// <summary>
      /// Fills every pixel with black at alpha 0.9 (about 230 of 255), so the game behind shows
      /// only faintly through the panel.
      /// </summary>
      private Texture2D CreateHalfAlphaTexture(int width, int height)
        {
            Texture2D tex = new Texture2D(GraphicsDevice, width, height, false,
                            SurfaceFormat.Color);

            Color[] imageData = new Color[width * height];

            for (int i = 0; i < width * height; i++)
            {
                imageData[i] = new Color(0, 0, 0, 0.9f);
            }
            tex.SetData<Color>(imageData);
            return tex;

        }
   }//CutSceneState
}
