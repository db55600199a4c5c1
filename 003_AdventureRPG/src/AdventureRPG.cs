/*
 * Sets up the game shell: a 1280x720 back buffer, a fixed 16 ms update step, and shared components
 * (frame counter, input, game state manager, sound, gamer services) registered so that base.Update
 * and base.Draw drive them. It builds each game state object once, enters the developer intro
 * state first, and exposes fonts, options, network packet buffers and the state objects as public
 * fields for the states to use. Sign-in events keep gamerIndex mapping each controller slot to a
 * position in the signed-in gamer list. A sign-out by the controlling player sends the game back
 * to the title intro.
 */
namespace AdventureRPG
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Storage;
    using System;
    using XELibrary4;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Media;

    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class AdventureRPG : Microsoft.Xna.Framework.Game
    {
        #region vars
        /// <summary>
        /// These are applied as the preferred back buffer size in the constructor.
        /// </summary>
        const int screenWidth = 1280;
        const int screenHeight = 720;

        public int MaxGamers = 8;
        public int MaxLocalGamers = 1;
        public int CubeSize = 2;

        GraphicsDeviceManager graphics;
        public SpriteBatch SpriteBatch;

      public SpriteFont shlopFont;
      public SpriteFont bigShlopFont;
      public SpriteFont controllerFont;
      public SoundManager sound;

      public int totalZombiesKilled = 0;
      public int buildingsCleared = 0;
      public NetworkSession networkSession;

        // Chceck the packet reader and writer for sending and receiving messages
        //  between network games
        public PacketWriter packetWriter = new PacketWriter();
        public PacketReader packetReader = new PacketReader();

        #region Options
        /// <summary>
        /// Options edited through the menus; difficulty defaults to 1, the position of the timed
        /// entry in difficultyText.
        /// </summary>
        public int invertYAxis = 1;
        public LookSensitivity sensitivity = LookSensitivity.Medium;
        public bool autoReload = true;
        public int musicVolume = 9;
        public int sfxVolume = 7;
        public bool saveHighScores = true;
        public int difficulty = 1;
        public string[] difficultyText = { "Easy (untimed)", "Normal (timed)" };
        #endregion

      public FPS fps;
      public  InputHandler input;

      public GameStateManager gameManager;
        public IPlayingState PlayingState;
      public ITitleIntroState TitleIntroState;
      public IStartMenuState StartMenuState;
        public IDevIntroState DevIntroState;
      public IMessageDialogState MessageDialogState;
      public IFadingState FadingState;
        public ILoadoutState LoadoutState;
      public IStoreState StoreState;
      public IPausedState PausedState;
        public ICutSceneState CutSceneState;
        public IControlScreenState ControlScreenState;
        public IBuyScreenState BuyScreenState;
        public ILoserState LoserState;
        public IWinnerState WinnerState;

      public StorageDevice settingsStorageDevice;

        #region Message Dialog Properties
      public string menuMessage;
      public Color menuMessageColor = Color.Yellow;
      public int menuMessageDisplay;
        #endregion

      public string prevGamerTag = "";
      #endregion
      
      public bool invertYSet = false;
      /// <summary>
      /// Four slots, one per PlayerIndex. Each holds the position of that controller's gamer in
      /// Gamer.SignedInGamers, or -1 when no gamer is signed in on it.
      /// </summary>
      public int[] gamerIndex;
        #region PlayerIndices
      /// <summary>
      /// Compared against a signing-out gamer's PlayerIndex to decide whether to fall back to the
      /// title intro.
      /// </summary>
      public PlayerIndex controllingPlayer;
        #endregion
        /// <summary>
        /// Stops rumble on the four controller slots, PlayerIndex.One through Four (cast values 0
        /// to 3).
        /// </summary>
        public void killAllVibration()
        {
            for (PlayerIndex playerIndex = PlayerIndex.One; (int)playerIndex < 4; playerIndex++)
            {
                GamePad.SetVibration(playerIndex, 0, 0);
            }

        }

        /// <summary>
        /// Rebuilds gamerIndex from scratch, except while the playing state is active, when the
        /// mapping is left untouched. Example: with only controller Two signed in, the result is
        /// {-1, 0, -1, -1}.
        /// </summary>
        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            if (gameManager.State == PlayingState.Value)
            {
                return;
            }

            // Every slot is reset first so a slot whose gamer left keeps no stale position.
            for (int x = 0; x < 4; x++)
            {
                gamerIndex[x] = -1;
            }
            for (int x = 0; x < Gamer.SignedInGamers.Count; x++)
            {
                gamerIndex[(int)Gamer.SignedInGamers[x].PlayerIndex] = x;
            }

        }

        /// <summary>
        /// Unlike sign-in, this runs in every state. The leaving slot is set to -1, then the
        /// signed-in gamers are remapped, and losing the controlling player returns to the title
        /// intro.
        /// </summary>
        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            gamerIndex[(int)e.Gamer.PlayerIndex] = -1;
            for (int x = 0; x < Gamer.SignedInGamers.Count; x++)
            {
                gamerIndex[(int)Gamer.SignedInGamers[x].PlayerIndex] = x;
            }
            if (e.Gamer.PlayerIndex.Equals(controllingPlayer))
            {
                gameManager.ChangeState(TitleIntroState.Value);
            }
        }

        public AdventureRPG()
      {
         graphics = new GraphicsDeviceManager(this);
         graphics.PreferredBackBufferHeight = screenHeight;
         graphics.PreferredBackBufferWidth = screenWidth;

         Content.RootDirectory = "Content";

         // A fixed 16 ms step targets about 62.5 updates per second; the FPS component is given
         // the same interval.
         IsFixedTimeStep = true;

         TargetElapsedTime = TimeSpan.FromMilliseconds(16); 
         
         fps = new FPS(this, true, true, TargetElapsedTime);
         Components.Add(fps);

         input = new InputHandler(this);
         Components.Add(input);

         gameManager = new GameStateManager(this);
         Components.Add(gameManager);

         sound = new SoundManager(this, "ZombieAudio");
         Components.Add(sound);

         Components.Add(new GamerServicesComponent(this));

         // The states are built once here and reused, each handed this game; the cut scene state,
         // for one, registers itself as a game service in its constructor.
         DevIntroState = new DevIntroState(this);
         PlayingState = new PlayingState(this);
         TitleIntroState = new TitleIntroState(this);
         StartMenuState = new StartMenuState(this);
         MessageDialogState = new MessageDialogState(this);
         FadingState = new FadingState(this);
         LoadoutState = new LoadoutState(this);
         StoreState = new StoreState(this);
         PausedState = new PausedState(this);
         CutSceneState = new CutSceneState(this);
            ControlScreenState = new ControlScreenState(this);
            BuyScreenState = new BuyScreenState(this);
            LoserState = new LoserState(this);
            WinnerState = new WinnerState(this);
            // The game opens on the developer intro state.
            gameManager.ChangeState(DevIntroState.Value);

            // These are static events, so the handlers fire for a sign-in or sign-out on any
            // controller.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);

            // let's set up the presence with a PresenceMode (don't want to show online)
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = (GamerPresenceMode)37;
            }

      }

      protected override void Initialize()
      {

            // Guide.IsTrialMode then reflects the real license instead of a simulated trial.
            Guide.SimulateTrialMode = false;


            // Sized four to match the PlayerIndex slots that the sign-in handlers index into.
            gamerIndex = new int[4];

         base.Initialize();
        }

      protected override void LoadContent()
      {
         // Asset names are resolved relative to the Content root set in the constructor; the
         // states draw their text through these font fields.
         shlopFont = Content.Load<SpriteFont>(@"Fonts\ShlopFont");
            bigShlopFont = Content.Load<SpriteFont>(@"Fonts\ShlopFont_Large");
            controllerFont = Content.Load<SpriteFont>(@"Fonts\xboxControllerSpriteFont");

         // A single SpriteBatch is shared by the states, which call Begin and End around their own
         // drawing.
         SpriteBatch = new SpriteBatch(GraphicsDevice);

         
      }

      protected override void UnloadContent()
      {
      }

      protected override void Update(GameTime gameTime)
      {
            //StateManager manages the lifetime of gamestates
            //but you stillhave to tell it to update
            base.Update(gameTime);
        }

      protected override void Draw(GameTime gameTime)
      {
         // The frame is cleared before base.Draw so each state's drawing starts over black.
         GraphicsDevice.Clear( Color.Black );

         // Draw the GameStates
         base.Draw(gameTime);

      }

        /// <summary>
        /// Formats seconds as minutes:seconds and drops the minutes when there are none. The float
        /// is truncated first: 125.7 gives min 2 and sec 5, so "2:05", while 45.9 gives ":45".
        /// </summary>
        public String toMinSec(float time)
        {
            String stringTime;
            int min = (int)time / 60;
            int sec = (int)time % 60;
            if (min == 0)
                stringTime = ":" + sec.ToString("00");
             else
                stringTime = min.ToString() + ":" + sec.ToString("00");
            return stringTime;
        }
    }
}
