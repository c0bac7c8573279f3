/*
 * Runs the game's top-level loop as a state machine over screens. Update reads keyboard and
 * gamepad once per frame and advances only the branch for CurrentScreen. The Title branch steps
 * through its own phases in order: splash, loading, opening scroll, then the logo reveal with the
 * menu and the timed prologue. Menu lambdas built in LoadContent and the checks in the Game branch
 * are the only places that change CurrentScreen, apart from the credits ending inside Draw. Draw
 * renders the matching screen into one batch and then draws the system message and the grid
 * overlay on top. Save and load copy player fields to and from a GameData through GameDataStorage,
 * and the results come back through GameLoadComplete and GameSaveComplete.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameEngine.Enemies;
using GameEngine.Bosses;
using System.Timers;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using GameEngine;
#endregion

namespace RadRaygun
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class RadRaygun : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        GraphicsDevice gd;
        SpriteBatch spriteBatch;
        SpriteFont arial;
        SpriteFont visitor;
        Song themeSong;
        Song washingtonDC;
        Song creditsSong;
        Texture2D pixel;
        Texture2D awardPanel;
        Texture2D radRaygunLogo;
        Texture2D menuMarker;
        Texture2D loadingScreen;
        /// <summary>
        /// Update copies each current state into its previous state before reading new input. A
        /// check of "down now and up before" then fires once per press, even when a key or button
        /// is held.
        /// </summary>
        KeyboardState currentKeyState;
        KeyboardState previousKeyState;
        GamePadState currentGamepadState;
        GamePadState previousGamePadState;

        Texture2D TitleScreenForegroundDC;
        Texture2D TitleScreenBackgroundDC;
        Texture2D TitleScreenRad;
        Texture2D TitleScreenRadFlash;
        Texture2D TitleScreenForegroundDCFlash;
        Texture2D TitleLogo;
        Texture2D TitleLogoFlash1;
        Texture2D TitleLogoFlash2;
        Texture2D GridOverlay;
        Texture2D TitleMenuMarker;
        Texture2D AldeRioLogo;
        Texture2D WashingtonDC_Title;
        Texture2D TitleBar;
        SoundEffect alderioSound;
        Texture2D GameOverScreen;
        Texture2D BuyScreen;

        /// <summary>
        /// Back-buffer size, passed to InitGraphicsMode and GameManager. It is also the full-screen
        /// rectangle for the splash, loading, game-over, buy and overlay images.
        /// </summary>
        int SCREEN_WIDTH = 1280;                //Width of back buffer
        int SCREEN_HEIGHT = 720;                //Height of back buffer

        /// <summary>
        /// Tile size in pixels, handed unchanged to GameManager.PreInitialize and
        /// GameManager.Initialize.
        /// </summary>
        int TILE_WIDTH = 80;                    //Width of sprite tilesheet tiles
        int TILE_HEIGHT = 80;                   //Height of sprite tilesheet tiles

        Dictionary<string, Tile> TileSet = new Dictionary<string, Tile>();

        /// <summary>
        /// Chooses which branch Update and Draw run. Title also covers the splash, loading,
        /// opening-scroll, menu and prologue phases, which the flags below track.
        /// </summary>
        private Screen CurrentScreen = Screen.Title;

        Menu mainMenu = new Menu();

        /// <summary>
        /// The credits scroll CreditStep pixels every CreditTimeTotal milliseconds, so 2 px per 50
        /// ms is 40 px per second. CreditsY is the screen y of the first credit line and is set to
        /// 570 whenever the credits are entered.
        /// </summary>
        private int CreditTimeTotal = 50;
        private int CreditTime = 0;
        private List<string> credits = new List<string>();
        private int CreditsY = 720;
        private int CreditStep = 2;

        /// <summary>
        /// Four-tone palette from dark to light. Shade1 fills the bands that mask the scrolling
        /// credits, and Shade3 colours the credit text.
        /// </summary>
        private Color Shade1 = new Color(41, 58, 22);
        private Color Shade2 = new Color(113, 138, 80);
        private Color Shade3 = new Color(188, 208, 159);
        private Color Shade4 = new Color(234, 242, 219);

        /// <summary>
        /// Opening-scroll timing: each tick of TitleScreenTimeTotal ms moves the background 4 px
        /// and the foreground 10 px down. The foreground needs 1280 / 10 = 128 ticks, or 6.4 s at
        /// 50 ms, to go from -1280 to 0. The same timer then starts the logo reveal.
        /// </summary>
        private int TitleScreenTimeTotal = 50;
        private int TitleScreenTime = 0;
        private int TitleScreenForgroundStep = 10;
        private int TitleScreenBackgroundStep = 4;
        private bool PlayingOpeningSequence = true;
        private int TitleScreenForegroundY = -1280;
        private int TitleScreenBackgroundY = -100;
        /// <summary>
        /// The flash lasts TitleFlashTimeTotal ms after the logo reaches full height. After that
        /// TitleScreenAnimationDone stays true and the title menu is drawn.
        /// </summary>
        private int TitleFlashTime = 0;
        private int TitleFlashTimeTotal = 250;
        private int TitleLogoHeight = 0;
        private int TitleLogoHeightStep = 15;
        private bool TitleScreenShowingFlash = false;
        private bool TitleScreenAnimationDone = false;

        /// <summary>
        /// The splash image shows for alderioTimeTotal ms of summed frame time, and its sound is
        /// played only once, guarded by the flag below.
        /// </summary>
        private int alderioTime = 0;
        private int alderioTimeTotal = 5500;
        private bool ShowingAldeRioLogo = true;

        /// <summary>
        /// Media player volume set when the theme first starts after loading.
        /// </summary>
        private float MusicVolume = .3f;

        private bool playedAlderioSound = false;

        /// <summary>
        /// Menu shown on the game-over screen; it is configured in LoadContent next to the main
        /// menu.
        /// </summary>
        private Menu GameOverMenu = new Menu();

        /// <summary>
        /// cheatKeys and cheatButtons are parallel eleven-step sequences filled in LoadContent.
        /// cheatKeyIndex is the next expected step in both, so a key or its matching pad button
        /// advances the same counter.
        /// </summary>
        List<Keys> cheatKeys = new List<Keys>();
        int cheatKeyIndex = 0;

        List<Buttons> cheatButtons = new List<Buttons>();

        /// <summary>
        /// The prologue cutscene starts once prologueTime reaches 8000 ms on the title menu. After
        /// a skip, acceptingInput stays false for inputTimeTotal ms so the skipping press is not
        /// also taken by the menu.
        /// </summary>
        int prologueTime = 0;
        int prologueTimeTotal = 8000;
        bool showingPrologue = false;
        bool acceptingInput = true;
        int inputTime = 0;
        int inputTimeTotal = 1000;
        /// <summary>
        /// LoadedMaps makes PreInitialize run only once. atLoadingScreen, loadPauseTime and
        /// assetsLoaded stage the full GameManager.Initialize until the loading image has been up
        /// for at least loadPauseTimeTotal ms.
        /// </summary>
        bool LoadedMaps = false;
        bool atLoadingScreen = false;
        int loadingTime = 0;
        int loadingTimeTotal = 2000;
        bool assetsLoaded = false;
        int loadPauseTime = 0;
        int loadPauseTimeTotal = 80;

        /// <summary>
        /// Top-level screens. Title covers all of its phases, from the splash up to the prologue.
        /// </summary>
        private enum Screen
        {
            ALDERIOLogo,
            Title,
            Options,
            Game,
            GameOver,
            Credits,
            BuyNow
        }

        /// <summary>
        /// GamerServicesComponent is registered so Guide and Gamer.SignedInGamers can be used by
        /// the buy screen.
        /// </summary>
        public RadRaygun()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Applies a windowed 1280x720 back buffer before base.Initialize, which in XNA then
            // leads on to LoadContent.
            InitGraphicsMode(SCREEN_WIDTH, SCREEN_HEIGHT, false);

            base.Initialize();
        }

        /// <summary>
        /// Returns true once a size has been applied. In full-screen mode the loop body runs on the
        /// first supported mode and returns straight away without comparing dm to the requested
        /// size, so false comes back only if the adapter lists no modes.
        /// </summary>
        private bool InitGraphicsMode(int iWidth, int iHeight, bool bFullScreen)
        {
            if (bFullScreen == false)
            {
                graphics.PreferredBackBufferWidth = iWidth;
                graphics.PreferredBackBufferHeight = iHeight;
                graphics.IsFullScreen = bFullScreen;
                graphics.ApplyChanges();
                return true;
            }
            else
            {
                foreach (DisplayMode dm in
                   GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    graphics.PreferredBackBufferWidth = iWidth;
                    graphics.PreferredBackBufferHeight = iHeight;
                    graphics.IsFullScreen = bFullScreen;
                    graphics.ApplyChanges();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {

            // The fonts, loading image and grid overlay are loaded first. The overlay is drawn
            // over every screen at the end of Draw.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            arial = Content.Load<SpriteFont>("Arial");
            visitor = Content.Load<SpriteFont>("Visitor");
            loadingScreen = Content.Load<Texture2D>("loading");
            GridOverlay = Content.Load<Texture2D>("GridOverlayUPDATE");

            themeSong = Content.Load<Song>("alderio_game_theme");
            washingtonDC = Content.Load<Song>("alderio_song_1");
            radRaygunLogo = Content.Load<Texture2D>("radraygun_logo");
            menuMarker = Content.Load<Texture2D>("titlescreenmarker");
            creditsSong = Content.Load<Song>("CreditsSong");
            pixel = Content.Load<Texture2D>("pixel");
            alderioSound = Content.Load<SoundEffect>("trufunsound");

            TitleScreenForegroundDC = Content.Load<Texture2D>("DC_Title_Foreground");
            TitleScreenForegroundDCFlash = Content.Load<Texture2D>("DC_Title_Foreground_Flash");
            TitleScreenBackgroundDC = Content.Load<Texture2D>("DC_Title_Background");
            TitleScreenRad = Content.Load<Texture2D>("Title_Rad");
            TitleScreenRadFlash = Content.Load<Texture2D>("Title_Rad_Flash");
            TitleLogo = Content.Load<Texture2D>("Title_Logo");
            TitleLogoFlash1 = Content.Load<Texture2D>("Title_Logo_Flash1");
            TitleLogoFlash2 = Content.Load<Texture2D>("Title_Logo_Flash2");
            TitleMenuMarker = Content.Load<Texture2D>("pausemenumarker");
            AldeRioLogo = Content.Load<Texture2D>("alderio_titlescreen");
            WashingtonDC_Title = Content.Load<Texture2D>("WashingtonDC_Title");
            TitleBar = Content.Load<Texture2D>("TitleBar");
            GameOverScreen = Content.Load<Texture2D>("GameOver");
            BuyScreen = Content.Load<Texture2D>("buyscreen");

            // SystemMessage gets the content manager here. Its Update and Draw run every frame on
            // every screen.
            SystemMessage.Initialize(Content);

  
            // These entries are appended to GameManager's pause menu, and each lambda runs only
            // when that entry is chosen during play.
            GameManager.PauseMenu.MenuItems.Add("SAVE", () => { SaveGameState(); });
            GameManager.PauseMenu.MenuItems.Add("LOAD", () => { LoadGameState(); });
            GameManager.PauseMenu.MenuItems.Add("QUIT", () => {this.Exit();});

     
            // The credit lines are built once here, and Draw reads the same list every time the
            // credits are shown.
            credits = BuildCredits();

            // MenuItems is replaced after Initialize, so this menu holds only the three entries
            // added below. Position and Width are in back-buffer pixels.
            mainMenu.CreatedByPlayerIndex = GameManager.playerIndex;
            mainMenu.Initialize();
            mainMenu.Position = new Vector2(420, 430);
            mainMenu.Width = 300;
            mainMenu.Visible = true;
            mainMenu.MenuItems = new Dictionary<string, InvokeMenuItem>();
            mainMenu.MarkerImage = TitleMenuMarker;
            mainMenu.Centered = false;

            // Clears the game-over flag, queues the washingtondc cutscene and switches to the Game
            // screen. It then clears and loads the first map and gives MapHandler the title bar,
            // stage title and song for that stage.
            mainMenu.MenuItems.Add("GAME START", () =>
                {
                    GameManager.GameIsOver = false;
                    GameManager.ShowingCutscene = true;
                    GameEngine.Cutscenes.CutsceneManager.Initialize("washingtondc");
                    CurrentScreen = Screen.Game;
                    MapHandler.MapName = "WASHINGTONDC";
                    GameManager.ClearCurrentMap();
                    GameManager.LoadWashingtonDC();
                    MapHandler.TitleBar = TitleBar;
                    MapHandler.StageTitle = WashingtonDC_Title;
                    MapHandler.ThemeSong = washingtonDC;
                });

            // Restarts the music with the credits song and puts the first line at y 570, the top
            // of the lower mask band, so the text scrolls into view from behind it.
            mainMenu.MenuItems.Add("CREDITS", () =>
                {
                    CurrentScreen = Screen.Credits;
                    MediaPlayer.Stop();
                    MediaPlayer.Play(creditsSong);
                    CreditsY = 570;
                    CreditTime = 0;
                });

            mainMenu.MenuItems.Add("QUIT", () => { this.Exit(); });

            // Built the same way as the main menu but placed lower, at (395, 510), over the
            // game-over image.
            GameOverMenu.CreatedByPlayerIndex = GameManager.playerIndex;
            GameOverMenu.Initialize();
            GameOverMenu.Position = new Vector2(395, 510);
            GameOverMenu.Width = 300;
            GameOverMenu.Visible = true;
            GameOverMenu.MenuItems = new Dictionary<string, InvokeMenuItem>();
            GameOverMenu.MarkerImage = TitleMenuMarker;
            GameOverMenu.Centered = false;

            // Hands the restart to GameManager.Continue and returns to play. The music is not
            // changed here, so the game-over song keeps playing.
            GameOverMenu.MenuItems.Add("CONTINUE", () =>
            {
                GameManager.Continue();
                CurrentScreen = Screen.Game;
                
            });

            GameOverMenu.MenuItems.Add("QUIT", () => { this.Exit(); });



            // The sequence is up, up, down, down, left, right, left, right, B, A, then Enter.
            // cheatButtons below mirrors it step for step, with Start as the last step, so the two
            // lists must keep the same length and order because one index reads both.
            cheatKeys = new List<Keys>();
            cheatKeys.Add(Keys.Up);
            cheatKeys.Add(Keys.Up);
            cheatKeys.Add(Keys.Down);
            cheatKeys.Add(Keys.Down);
            cheatKeys.Add(Keys.Left);
            cheatKeys.Add(Keys.Right);
            cheatKeys.Add(Keys.Left);
            cheatKeys.Add(Keys.Right);
            cheatKeys.Add(Keys.B);
            cheatKeys.Add(Keys.A);
            cheatKeys.Add(Keys.Enter);

            cheatButtons.Add(Buttons.DPadUp);
            cheatButtons.Add(Buttons.DPadUp);
            cheatButtons.Add(Buttons.DPadDown);
            cheatButtons.Add(Buttons.DPadDown);
            cheatButtons.Add(Buttons.DPadLeft);
            cheatButtons.Add(Buttons.DPadRight);
            cheatButtons.Add(Buttons.DPadLeft);
            cheatButtons.Add(Buttons.DPadRight);
            cheatButtons.Add(Buttons.B);
            cheatButtons.Add(Buttons.A);
            cheatButtons.Add(Buttons.Start);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            
        }

        /// <summary>
        /// Forces spritebatch to allocate the full buffer required by a set of sprites.
        /// If buffers are reused between consecutive spritebatch.begin/end pairs, this 
        /// prevents the GPU from stalling due to consecutive spritebatch resize events.
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch to resize</param>
        /// <param name="expectedActiveSprites">Expected # of sprites to be active at 
        /// once. Buffer will be resized to accomodate this # of sprites without having
        /// any overflow problems.</param>
        private void ForceBufferAllocation(ref SpriteBatch spriteBatch, int expectedActiveSprites)
        {
            //allocates the correct size buffers in advance to stop GPU hitting stalls
            Texture2D bufferSprite = new Texture2D(this.GraphicsDevice, 16, 16);
            // Every Draw before End stays queued in the batch, so the batch has to grow to hold
            // expectedActiveSprites entries at once. The 16x16 texture and origin position only
            // serve to fill it.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            for (int i = 0; i < expectedActiveSprites; i++)
            { 
                spriteBatch.Draw(bufferSprite, Vector2.Zero, Color.White); 
            }
            spriteBatch.End();
        }


        /// <summary>
        /// Advances one frame: shifts the input states, checks the global exit chord, and runs one
        /// screen branch chosen by CurrentScreen. SystemMessage and the base components are updated
        /// after that.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Previous has to be copied from current before new state is read. In the other order
            // every edge check would compare a state with itself.
            previousGamePadState = currentGamepadState;
            previousKeyState = currentKeyState;
            currentGamepadState = GamePad.GetState(GameManager.playerIndex);
            currentKeyState = Keyboard.GetState();



            // Left Control plus Q quits from any screen.
            if (Keyboard.GetState().IsKeyDown(Keys.LeftControl) && Keyboard.GetState().IsKeyDown(Keys.Q))
            {
                Exit();
            }

            if (CurrentScreen == Screen.Title)
            {
                // PreInitialize runs on the first Title frame only. The heavier
                // GameManager.Initialize waits for the loading phase further down.
                if (!LoadedMaps)
                {
                    LoadedMaps = true;
                    GameManager.PreInitialize(GraphicsDevice, Content, TILE_WIDTH, TILE_HEIGHT, SCREEN_WIDTH, SCREEN_HEIGHT, true);
                }


                // The cutscene manager is updated on every Title frame, and this is what advances
                // the prologue once it has been started.
                GameEngine.Cutscenes.CutsceneManager.Update(previousKeyState, currentKeyState, previousGamePadState, currentGamepadState, gameTime);

                // Phase one, the splash: after 5500 ms of summed frame time, control passes to the
                // loading phase, which Draw shows as the loading image.
                if (ShowingAldeRioLogo)
                {
                    if (!playedAlderioSound)
                    {
                        playedAlderioSound = true;
                        alderioSound.Play();
                    }
                    alderioTime += gameTime.ElapsedGameTime.Milliseconds;
                    if (alderioTime >= alderioTimeTotal)
                    {
                        atLoadingScreen = true;
                        ShowingAldeRioLogo = false;                       
                    }
                }
                else if (atLoadingScreen)
                {
                    // Phase two: the 80 ms pause lets several frames draw the loading image before
                    // the blocking Initialize call. assetsLoaded keeps that call to a single run,
                    // and the theme then loops at MusicVolume.
                    loadPauseTime += gameTime.ElapsedGameTime.Milliseconds;
                    if (loadPauseTime >= loadPauseTimeTotal)
                    {
                        if (!assetsLoaded)
                        {
                            assetsLoaded = true;
                            GameManager.Initialize(GraphicsDevice, Content, TILE_WIDTH, TILE_HEIGHT, SCREEN_WIDTH, SCREEN_HEIGHT, true);
                            PlayingOpeningSequence = true;
                            atLoadingScreen = false;
                            MediaPlayer.Play(themeSong);
                            MediaPlayer.Volume = MusicVolume;
                            MediaPlayer.IsRepeating = true;
                        }
                    }
                }
                else if (PlayingOpeningSequence)
                {
       
                    // Phase three, the opening scroll. These counts of eleven pad buttons, for
                    // this frame and the last, are used only to decide when the cheat sequence
                    // resets.
                    int pressed = 0;
                    int presssedPrevious = 0;
                    if (currentGamepadState.Buttons.A == ButtonState.Pressed)
                        pressed++;
                    if (currentGamepadState.Buttons.B == ButtonState.Pressed)
                        pressed++;
                    if (currentGamepadState.Buttons.X == ButtonState.Pressed)
                        pressed++;
                    if (currentGamepadState.Buttons.Y == ButtonState.Pressed)
                        pressed++;
                    if (currentGamepadState.DPad.Up == ButtonState.Pressed)
                        pressed++;
                    if (currentGamepadState.DPad.Down == ButtonState.Pressed)
                        pressed++;
                    if (currentGamepadState.DPad.Left == ButtonState.Pressed)
                        pressed++;
                    if (currentGamepadState.DPad.Right == ButtonState.Pressed)
                        pressed++;
                    if (currentGamepadState.Buttons.LeftShoulder == ButtonState.Pressed)
                        pressed++;
                    if (currentGamepadState.Buttons.RightShoulder == ButtonState.Pressed)
                        pressed++;
                    if (currentGamepadState.Buttons.Start == ButtonState.Pressed)
                        pressed++;

                    if (previousGamePadState.Buttons.A == ButtonState.Pressed)
                        presssedPrevious++;
                    if (previousGamePadState.Buttons.B == ButtonState.Pressed)
                        presssedPrevious++;
                    if (previousGamePadState.Buttons.X == ButtonState.Pressed)
                        presssedPrevious++;
                    if (previousGamePadState.Buttons.Y == ButtonState.Pressed)
                        presssedPrevious++;
                    if (previousGamePadState.DPad.Up == ButtonState.Pressed)
                        presssedPrevious++;
                    if (previousGamePadState.DPad.Down == ButtonState.Pressed)
                        presssedPrevious++;
                    if (previousGamePadState.DPad.Left == ButtonState.Pressed)
                        presssedPrevious++;
                    if (previousGamePadState.DPad.Right == ButtonState.Pressed)
                        presssedPrevious++;
                    if (previousGamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
                        presssedPrevious++;
                    if (previousGamePadState.Buttons.RightShoulder == ButtonState.Pressed)
                        presssedPrevious++;
                    if (previousGamePadState.Buttons.Start == ButtonState.Pressed)
                        presssedPrevious++;
                    
                


                    // A fresh press of the expected key or button advances cheatKeyIndex. At the
                    // last step, index 10, the unlocks run instead and the index is not reset.
                    // Each later fresh Enter or Start during the scroll therefore runs them again
                    // and adds one more DamagePoints.
                    if ((currentKeyState.IsKeyDown(cheatKeys[cheatKeyIndex]) && previousKeyState.IsKeyUp(cheatKeys[cheatKeyIndex])) ||
                        (currentGamepadState.IsButtonDown(cheatButtons[cheatKeyIndex]) && previousGamePadState.IsButtonUp(cheatButtons[cheatKeyIndex])))
                    {
                        if (cheatKeyIndex < cheatKeys.Count - 1)
                        {
                            cheatKeyIndex++;
                        }
                        else
                        {

                            // Opens the four later levels in the pause menu's level list and turns
                            // on every player ability. It sets the maximum hit points to the
                            // armour value, refills health, sets five energy cells and plays the
                            // extra-life sound.
                            GameManager.PauseMenuLevelsForm.EnableControl("BERLIN");
                            GameManager.PauseMenuLevelsForm.EnableControl("DESERT");
                            GameManager.PauseMenuLevelsForm.EnableControl("CHERNOBYL");
                            GameManager.PauseMenuLevelsForm.EnableControl("MOSCOW");

                            GameManager.player.ArcAimEnabled = true;
                            GameManager.player.ArcShotEnabled = true;
                            GameManager.player.DashAirEnabled = true;
                            GameManager.player.DashBackEnabled = true;
                            GameManager.player.DashSlideEnabled = true;
                            GameManager.player.DoubleJumpEnabled = true;
                            GameManager.player.JetPackEnabled = true;
                            GameManager.player.DamagePoints += 1;
                            GameManager.player.ArmorUpgradeEnabled = true;
                            GameManager.player.MaxHitPoints = GameManager.player.ArmorMaxHitPoints;
                            GameManager.player.HitPoints = GameManager.player.MaxHitPoints;
                            GameManager.player.EnergyCellCount = 5;
                            GameEngine.Powerups.PowerUpHandler.PowerUpSounds["ExtraLife"].Play();
                        }
                    }
                    else
                    {
                        // The sequence resets only when some other key is pressed while no key was
                        // down last frame, or another counted pad button is pressed while none was
                        // down. A wrong key pressed while another is still held leaves the index
                        // unchanged.
                        if ((!currentKeyState.IsKeyDown(cheatKeys[cheatKeyIndex]) && currentKeyState.GetPressedKeys().Length > 0 && previousKeyState.GetPressedKeys().Length == 0) ||
                            (!currentGamepadState.IsButtonDown(cheatButtons[cheatKeyIndex]) && pressed > 0 && presssedPrevious <= 0))
                        {
                            cheatKeyIndex = 0;
                        }
                    }


                    // Enter or Start sets the tick interval to zero, so the scroll moves one step
                    // every frame and finishes in 128 frames. The interval stays zero afterwards.
                    if ((currentKeyState.IsKeyDown(Keys.Enter) && previousKeyState.IsKeyUp(Keys.Enter)) ||
                         currentGamepadState.Buttons.Start == ButtonState.Pressed && previousGamePadState.Buttons.Start == ButtonState.Released)
                    {
                        TitleScreenTimeTotal = 0;
                    }

                    // The foreground reaching y 0 ends the scroll: -1280 plus 128 steps of 10 is
                    // exactly 0. The clamp still holds it at 0 if the step size is changed to one
                    // that overshoots.
                    TitleScreenTime += gameTime.ElapsedGameTime.Milliseconds;
                    if (TitleScreenTime >= TitleScreenTimeTotal)
                    {
                        TitleScreenTime = 0;
                        TitleScreenBackgroundY += TitleScreenBackgroundStep;
                        TitleScreenForegroundY += TitleScreenForgroundStep;

                        if (TitleScreenForegroundY >= 0)
                        {
                            TitleScreenForegroundY = 0;
                            PlayingOpeningSequence = false;
                        }
                    }
                }
                else //we're at the title menu
                {
                    // Phase four, the title menu. TitleScreenTime is not reset in this branch, so
                    // once it passes the interval the logo grows 15 px every frame. It grows until
                    // it exceeds TitleLogo.Height - 4, then it is clamped there and the flash
                    // starts with the explosion sound. For example, with a 200 px texture the 14th
                    // step reaches 210, which is over 196, and the height is clamped to 196.
                    TitleScreenTime += gameTime.ElapsedGameTime.Milliseconds;
                    if (TitleScreenTime >= TitleScreenTimeTotal)
                    {
                        if (!TitleScreenAnimationDone && !TitleScreenShowingFlash)
                            TitleLogoHeight += TitleLogoHeightStep;

                        if (TitleLogoHeight > TitleLogo.Height - 4 && !TitleScreenAnimationDone && !TitleScreenShowingFlash)
                        {
                            TitleLogoHeight = TitleLogo.Height - 4;
                            TitleScreenShowingFlash = true;
                            TitleFlashTime = 0;
                            EnemyHandler.EnemySounds["explosion"].Play();
                        }
                    }
                    // The flash ends after 250 ms. Growth needs both flags to be false, so once
                    // the animation is done the height stays at its clamped value.
                    if (TitleScreenShowingFlash)
                    {
                        
                        
                        TitleFlashTime += gameTime.ElapsedGameTime.Milliseconds;
                        if (TitleFlashTime >= TitleFlashTimeTotal)
                        {
                            TitleScreenShowingFlash = false;
                            TitleScreenAnimationDone = true;
                        }
                    }

                    // prologueTime keeps counting whether or not the menu is used, so the prologue
                    // starts 8000 ms after the timer's last reset. The timer is reset on a skip,
                    // on a finished prologue, and on leaving the credits early.
                    prologueTime += gameTime.ElapsedGameTime.Milliseconds;
                    if (!showingPrologue && prologueTime >= prologueTimeTotal)
                    {
                        showingPrologue = true;
                        GameEngine.Cutscenes.CutsceneManager.Initialize("prologue");
                    }

                    // This is the post-skip lockout. inputTime counts up to 1000 ms, and only then
                    // is menu input accepted again.
                    if (!acceptingInput)
                    {
                        inputTime += gameTime.ElapsedGameTime.Milliseconds;
                        if (inputTime >= inputTimeTotal)
                        {
                            acceptingInput = true;
                        }
                    }

                    // Menu input is ignored while the prologue plays and during the lockout, so no
                    // selection fires behind the cutscene.
                    if (!showingPrologue && acceptingInput)
                    {
                        mainMenu.HandleInput(previousKeyState, currentKeyState, previousGamePadState, currentGamepadState, gameTime);
                        mainMenu.Update(gameTime);
                    }

                    // Enter, A or Start skips the prologue. The menu was not given input on this
                    // frame because the prologue was showing, and the lockout covers the frames
                    // that follow.
                    if (((previousKeyState.IsKeyUp(Keys.Enter) && currentKeyState.IsKeyDown(Keys.Enter))
                         || ((previousGamePadState.Buttons.A == ButtonState.Released && currentGamepadState.Buttons.A == ButtonState.Pressed) || (previousGamePadState.Buttons.Start == ButtonState.Released && currentGamepadState.Buttons.Start == ButtonState.Pressed))) && showingPrologue)
                    {
                        showingPrologue = false;
                        prologueTime = 0;
                        acceptingInput = false;
                        inputTime = 0;
                        GameEngine.Cutscenes.CutsceneManager.Unload();
                    }

                    // A prologue that plays to its end resets the timer and unloads, but it does
                    // not start the input lockout.
                    if (showingPrologue && GameEngine.Cutscenes.CutsceneManager.CutsceneIsDone)
                    {
                        showingPrologue = false;
                        prologueTime = 0;
                        GameEngine.Cutscenes.CutsceneManager.Unload();
                    }

                }
            }
            else if (CurrentScreen == Screen.GameOver)
            {
                // The game-over screen only runs its menu; CONTINUE and QUIT carry out the screen
                // change.
                GameOverMenu.HandleInput(previousKeyState, currentKeyState, previousGamePadState, currentGamepadState, gameTime);
                GameOverMenu.Update(gameTime);
            }
            else if (CurrentScreen == Screen.BuyNow)
            {
                // On the buy screen a fresh A press exits the game.
                if(previousGamePadState.Buttons.A == ButtonState.Released && currentGamepadState.Buttons.A == ButtonState.Pressed)
                {
                    this.Exit();
                }
                // A fresh X press opens the marketplace when the signed-in gamer on the active pad
                // may buy content, and shows a message when that gamer may not. With no gamer on
                // that index, or if the lookup throws, it opens the sign-in guide with one pane,
                // online profiles only.
                if (previousGamePadState.Buttons.X == ButtonState.Released && currentGamepadState.Buttons.X == ButtonState.Pressed)
                {
                    try
                    {
                        // SignedInGamers gives null for an index with nobody signed in, which is
                        // the case the final else handles.
                        SignedInGamer gamer = Gamer.SignedInGamers[GameManager.playerIndex];
                        if (gamer != null && gamer.Privileges.AllowPurchaseContent)
                        {
                            // Show the marketplace to allow the user to buy the game.
                            Guide.ShowMarketplace(GameManager.playerIndex);
                            
                        }
                        else if(gamer != null && !gamer.Privileges.AllowPurchaseContent)
                        {
                            // The message is shown at once rather than queued.
                            SystemMessage.SetMessageInstantly("You don't have permissions to buy content!");
                        }
                        else
                        {
                            // If there's no signed in gamer allow the user to sign in.
                        Guide.ShowSignIn(1, true);
                        }
                    }
                    catch
                    {
                        // If there's no signed in gamer allow the user to sign in.
                        Guide.ShowSignIn(1, true);
                    }  
                }
            }
            else if (CurrentScreen == Screen.Game)
            {
                // These checks are not exclusive and do not return, so the tile and GameManager
                // updates still run in the frame where the screen changes. When more than one
                // check matches, the later one sets CurrentScreen last.
                if (GameManager.TrialIsOver)
                {
                    CurrentScreen = Screen.BuyNow;
                    
                }

                // The end of the game goes to the credits only once the closing cutscene has
                // finished. CreditsY and CreditTime are reset, but the music is not changed here.
                if (GameManager.GameIsOver && GameEngine.Cutscenes.CutsceneManager.CutsceneIsDone)
                {
                    CurrentScreen = Screen.Credits;
                    CreditsY = 570;
                    CreditTime = 0;
                }

                // A lives count of exactly -1 switches to the game-over screen and restarts the
                // music with the boss song.
                if (GameManager.player.Lives == -1)
                {
                    CurrentScreen = Screen.GameOver;
                    MediaPlayer.Stop();
                    MediaPlayer.Play(BossHandler.BossSong);
                }

                // MapTiles can be null before a map is loaded. Each tile's Update runs before
                // GameManager.Update.
                if (MapHandler.MapTiles != null)
                {
                    foreach (var tile in MapHandler.MapTiles)
                    {
                        tile.Value.Update(gameTime);
                    }
                }

                GameManager.Update(gameTime);
                
            }
            else if (CurrentScreen == Screen.Credits)
            {
                // B, A or a held Back key leaves the credits early and restarts the theme.
                // WatchedCredits is set only when the credits end on their own, in Draw.
                if (currentGamepadState.Buttons.B == ButtonState.Pressed && previousGamePadState.Buttons.B == ButtonState.Released ||
                    currentGamepadState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released ||
                    Keyboard.GetState().IsKeyDown(Keys.Back))
                {
                    CurrentScreen = Screen.Title;
                    prologueTime = 0;
                    MediaPlayer.Stop();
                    MediaPlayer.Play(themeSong);
                }

                // One scroll tick moves the text 2 px up every 50 ms. Leftover milliseconds are
                // dropped when CreditTime resets.
                CreditTime += gameTime.ElapsedGameTime.Milliseconds;

                if (CreditTime >= CreditTimeTotal)
                {
                    CreditTime = 0;
                    CreditsY -= CreditStep;
                  
                }
            }
            SystemMessage.Update(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Opens one batch for the whole frame, draws the current screen, then draws the system
        /// message and the grid overlay on top, and closes the batch.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {

            // Point filtering with clamped addressing keeps scaled pixel art blocky, with no bleed
            // at the edges. In Immediate mode sprites appear in call order, so later calls cover
            // earlier ones.
            SamplerState samplerState = new SamplerState();
            samplerState.Filter = TextureFilter.Point;
            samplerState.AddressU = TextureAddressMode.Clamp;
            samplerState.AddressV = TextureAddressMode.Clamp;

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, samplerState, DepthStencilState.Default, RasterizerState.CullNone);
            

            if (CurrentScreen == Screen.Title)
            {

                // While Title is showing, the first pad from One to Four with any counted input
                // becomes GameManager.playerIndex. This is checked on every drawn frame, and with
                // no input the index is left as it is.
                if (GetButtonPressCount(GamePad.GetState(PlayerIndex.One)) > 0)
                    GameManager.playerIndex = PlayerIndex.One;
                else if (GetButtonPressCount(GamePad.GetState(PlayerIndex.Two)) > 0)
                    GameManager.playerIndex = PlayerIndex.Two;
                else if (GetButtonPressCount(GamePad.GetState(PlayerIndex.Three)) > 0)
                    GameManager.playerIndex = PlayerIndex.Three;
                else if (GetButtonPressCount(GamePad.GetState(PlayerIndex.Four)) > 0)
                    GameManager.playerIndex = PlayerIndex.Four;

                // Dark clear colour behind the title art, also used by the credits.
                GraphicsDevice.Clear(new Color(28, 40, 4));

                if (ShowingAldeRioLogo)
                {
                    // The splash and loading images each fill the back buffer and replace the
                    // title art during their phases.
                    spriteBatch.Draw(AldeRioLogo, new Rectangle(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT), Color.White);
                }
                else if (atLoadingScreen)
                {
                    spriteBatch.Draw(loadingScreen, new Rectangle(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT), Color.White);
                }
                else
                {
                        if (!TitleScreenShowingFlash)
                        {
                            // The background is drawn at 1280x348 and moves down with
                            // TitleScreenBackgroundY. The foreground is 712x2084, twice 356x1042,
                            // at x = 640 - 178 = 462. The Rad sprite sits at x = 462 + 348 = 810,
                            // 484 px below the foreground top, so the two scroll together.
                            spriteBatch.Draw(TitleScreenBackgroundDC, new Rectangle(0, TitleScreenBackgroundY, SCREEN_WIDTH, 348), Color.White);
                            spriteBatch.Draw(TitleScreenForegroundDC, new Rectangle(SCREEN_WIDTH / 2 - 356 / 2, TitleScreenForegroundY, 356 * 2, 1042 * 2), Color.White);
                            spriteBatch.Draw(TitleScreenRad, new Rectangle(SCREEN_WIDTH / 2 - 356 / 2 + 252 + 96, TitleScreenForegroundY + 484, 96, 92), Color.White);
                        }
                    // The logo is drawn only after the scroll. It fills 880 x TitleLogoHeight at
                    // (135, 52) from a 220 x TitleLogoHeight/4 source, a 4x scale on both axes, so
                    // a height of 120 reads 30 source rows.
                    if (!PlayingOpeningSequence)
                    {
                        if (!TitleScreenShowingFlash && !TitleScreenAnimationDone)
                        {
                            spriteBatch.Draw(TitleLogoFlash1, new Rectangle(SCREEN_WIDTH / 10 - 13 + 20, 52, 880, TitleLogoHeight), new Rectangle(0, 0, 220, TitleLogoHeight / 4), Color.White);
                        }
                        else if (TitleScreenShowingFlash)
                        {
                            // During the flash the screen clears to a light colour, and flash
                            // versions of the foreground, Rad and logo replace the normal ones.
                            GraphicsDevice.Clear(new Color(232, 241, 210));
                            spriteBatch.Draw(TitleScreenForegroundDCFlash, new Rectangle(SCREEN_WIDTH / 2 - 356 / 2, TitleScreenForegroundY, 356 * 2, 1042 * 2), Color.White);
                            spriteBatch.Draw(TitleScreenRadFlash, new Rectangle(SCREEN_WIDTH / 2 - 356 / 2 + 252 + 96, TitleScreenForegroundY + 484, 96, 92), Color.White);

                            spriteBatch.Draw(TitleLogoFlash2, new Rectangle(SCREEN_WIDTH / 10 - 13 + 20, 52, 880, TitleLogoHeight), new Rectangle(0, 0, 220, TitleLogoHeight / 4), Color.White);
                        }
                        else if (TitleScreenAnimationDone)
                        {
                            // The menu is drawn only once the reveal and flash are over.
                            spriteBatch.Draw(TitleLogo, new Rectangle(SCREEN_WIDTH / 10 - 13 + 20, 52, 880, TitleLogoHeight), new Rectangle(0, 0, 220, TitleLogoHeight / 4), Color.White);
                            mainMenu.Draw(ref spriteBatch, ref visitor);
                        }
                    }
                }
                if (showingPrologue)
                {
                   
                    // The prologue is drawn after the title art, so it covers it.
                    GameEngine.Cutscenes.CutsceneManager.Draw(GraphicsDevice, spriteBatch, visitor);
                }

            }
            else if (CurrentScreen == Screen.Game)
            {
                // GameManager draws the whole play screen inside this frame's batch.
                GameManager.Draw(GraphicsDevice, ref spriteBatch, ref visitor);
            }
            else if (CurrentScreen == Screen.GameOver)
            {
                // The game-over image fills the screen with the menu drawn over it.
                spriteBatch.Draw(GameOverScreen, new Rectangle(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT), Color.White);
                GameOverMenu.Draw(ref spriteBatch, ref visitor);
            }
            else if (CurrentScreen == Screen.BuyNow)
            {
                spriteBatch.Draw(BuyScreen, new Rectangle(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT), Color.White);
            }
            else if (CurrentScreen == Screen.Credits)
            {
                GraphicsDevice.Clear(new Color(28, 40, 4));
                // The credits scene is fixed: the background sits at y 312 and never scrolls.
                spriteBatch.Draw(TitleScreenBackgroundDC, new Rectangle(0, 312, SCREEN_WIDTH, 348), Color.White);

                // Each credit line is drawn 24 px below the one before. After the loop y is 24
                // times the line count, which is the height of the whole block.
                int y = 0;
                foreach (string s in credits)
                {                  
                    spriteBatch.DrawString(visitor, s, new Vector2(80, CreditsY + y), Shade3);
                    y += 24;
                }

                // The credits end when the bottom of the block rises above y 150, the lower edge
                // of the top band. From 570 with N lines this needs 420 + 24N px of scroll, so N =
                // 100 gives 2820 px, about 70 s at 40 px per second. The switch and the reload of
                // the player's button and sound settings happen here in Draw.
                if (CreditsY + y < 150)
                {
                    GameManager.player.WatchedCredits = true;
                    CurrentScreen = Screen.Title;
                    MediaPlayer.Stop();
                    MediaPlayer.Play(themeSong);
                    GameManager.player.AssignableButtons = GameManager.player.LoadButtons();
                    GameManager.player.SoundsMuted = GameManager.player.LoadSounds();
                    
                }

                // The foreground and Rad are drawn after the text, so the scene covers it. The two
                // Shade1 bands at y 0 to 150 and 570 to 720 then hide any lines outside the
                // visible window.
                spriteBatch.Draw(TitleScreenForegroundDC, new Rectangle(SCREEN_WIDTH / 2 - 356 / 2, -100, 356 * 2, 1042 * 2), Color.White);
                spriteBatch.Draw(TitleScreenRad, new Rectangle(SCREEN_WIDTH / 2 - 356 / 2 + 252+96, 384, 96, 92), Color.White);
                spriteBatch.Draw(pixel, new Rectangle(0, 0, SCREEN_WIDTH, 150), Shade1);
                spriteBatch.Draw(pixel, new Rectangle(0, 570, SCREEN_WIDTH, 150), Shade1);
            }

            // Drawn last on every screen: the system message, then the grid overlay tinted with
            // MapHandler.Hue.
            SystemMessage.Draw(ref spriteBatch);
            spriteBatch.Draw(GridOverlay, new Rectangle(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT), MapHandler.Hue);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Counts eleven buttons plus the left stick beyond 0.4 in each direction. X and Y can each
        /// add at most one, so the result is 0 to 13, and callers only test whether it is above
        /// zero.
        /// </summary>
        private int GetButtonPressCount(GamePadState gamepadState)
        {
            int pressed = 0;
            if (gamepadState.Buttons.A == ButtonState.Pressed)
                pressed++;
            if (gamepadState.Buttons.B == ButtonState.Pressed)
                pressed++;
            if (gamepadState.Buttons.X == ButtonState.Pressed)
                pressed++;
            if (gamepadState.Buttons.Y == ButtonState.Pressed)
                pressed++;
            if (gamepadState.DPad.Up == ButtonState.Pressed)
                pressed++;
            if (gamepadState.DPad.Down == ButtonState.Pressed)
                pressed++;
            if (gamepadState.DPad.Left == ButtonState.Pressed)
                pressed++;
            if (gamepadState.DPad.Right == ButtonState.Pressed)
                pressed++;
            if (gamepadState.Buttons.LeftShoulder == ButtonState.Pressed)
                pressed++;
            if (gamepadState.Buttons.RightShoulder == ButtonState.Pressed)
                pressed++;
            if (gamepadState.Buttons.Start == ButtonState.Pressed)
                pressed++;
            if (gamepadState.ThumbSticks.Left.X > .4)
                pressed++;
            if (gamepadState.ThumbSticks.Left.X < -.4)
                pressed++;
            if (gamepadState.ThumbSticks.Left.Y > .4)
                pressed++;
            if (gamepadState.ThumbSticks.Left.Y < -.4)
                pressed++;

            return pressed;
        }

        /// <summary>
        /// Copies the ability flags, boss kills, maximum hit points, energy cells, armour and
        /// damage into a GameData and hands it to GameDataStorage for the active pad. Any exception
        /// is passed to LogError and play goes on; current HitPoints and lives are not part of the
        /// record.
        /// </summary>
        private void SaveGameState()
        {
            try
            {
                GameData gameData = new GameData();
                gameData.ArcAimEnabled = GameManager.player.ArcAimEnabled;
                gameData.ArcShotEnabled = GameManager.player.ArcShotEnabled;
                gameData.DashAirEnabled = GameManager.player.DashAirEnabled;
                gameData.DashBackEnabled = GameManager.player.DashBackEnabled;
                gameData.DashSlideEnabled = GameManager.player.DashSlideEnabled;
                gameData.DoubleJumpEnabled = GameManager.player.DoubleJumpEnabled;
                gameData.JetPackEnabled = GameManager.player.JetPackEnabled;
                gameData.KilledBerlinWall = GameManager.player.KilledBerlinWall;
                gameData.KilledMadDonna = GameManager.player.KilledMadDonna;
                gameData.KilledMedved = GameManager.player.KilledMedved;
                gameData.KilledPunkRawk = GameManager.player.KilledPunkRawk;
                gameData.KilledT72 = GameManager.player.KilledT72;
                gameData.MaxHitPoints = GameManager.player.MaxHitPoints;
                gameData.EnergyCellCount = GameManager.player.EnergyCellCount;
                gameData.ArmorUpgradeEnabled = GameManager.player.ArmorUpgradeEnabled;
                gameData.DamagePoints = GameManager.player.DamagePoints;


                // The storage class is given this game instance before saving, in the same way as
                // before loading.
                GameDataStorage.Game = this;
                GameDataStorage.Save(GameManager.playerIndex, gameData);
            }
            catch (Exception ex)
            {
                LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Loads game data from storage
        /// </summary>
        private void LoadGameState()
        {
            // Load returns nothing that is used here; the restored values are applied in
            // GameLoadComplete.
            try
            {
                GameDataStorage.Game = this;
                GameDataStorage.Load(GameManager.playerIndex);
            }
            catch (Exception ex)
            {
                LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Called when the game data is loaded to resume playing from a saved state.
        /// </summary>
        /// <param name="gameData">The saved data of the player's game progress.</param>
        public void GameLoadComplete(GameData gameData)
        {
            // Overwrites the player's flags and stats with the saved ones, field for field,
            // matching what SaveGameState wrote. HitPoints itself is not restored.
            GameManager.player.ArcShotEnabled = gameData.ArcShotEnabled;
            GameManager.player.ArcAimEnabled = gameData.ArcAimEnabled;
            GameManager.player.DashAirEnabled = gameData.DashAirEnabled;
            GameManager.player.DashBackEnabled = gameData.DashBackEnabled;
            GameManager.player.DashSlideEnabled = gameData.DashSlideEnabled;
            GameManager.player.DoubleJumpEnabled = gameData.DoubleJumpEnabled;
            GameManager.player.JetPackEnabled = gameData.JetPackEnabled;
            GameManager.player.KilledBerlinWall = gameData.KilledBerlinWall;
            GameManager.player.KilledMadDonna = gameData.KilledMadDonna;
            GameManager.player.KilledMedved = gameData.KilledMedved;
            GameManager.player.KilledPunkRawk = gameData.KilledPunkRawk;
            GameManager.player.KilledT72 = gameData.KilledT72;

            GameManager.player.MaxHitPoints = gameData.MaxHitPoints;

            GameManager.player.ArmorUpgradeEnabled = gameData.ArmorUpgradeEnabled;
            GameManager.player.DamagePoints = gameData.DamagePoints;
            GameManager.player.EnergyCellCount = gameData.EnergyCellCount;
            

            // Level unlocks follow boss kills: MadDonna opens DESERT, T72 opens BERLIN, BerlinWall
            // opens CHERNOBYL and PunkRawk opens MOSCOW. KilledMedved unlocks nothing here, and a
            // false flag does not lock a level that is already open.
            if (GameManager.player.KilledMadDonna)
                GameManager.PauseMenuLevelsForm.EnableControl("DESERT");
            if (GameManager.player.KilledT72)
                GameManager.PauseMenuLevelsForm.EnableControl("BERLIN");
            if (GameManager.player.KilledBerlinWall)
                GameManager.PauseMenuLevelsForm.EnableControl("CHERNOBYL");
            if (GameManager.player.KilledPunkRawk)
                GameManager.PauseMenuLevelsForm.EnableControl("MOSCOW");

            // The confirmation goes through SystemMessage, which draws it over whatever screen is
            // active.
            SystemMessage.SetMessage("Game Loaded");

        }

        /// <summary>
        /// Called when the game data has been saved and the game may continue.
        /// </summary>
        public void GameSaveComplete()
        {
            // Confirms the save through SystemMessage; no player state changes here.
            SystemMessage.SetMessage("Game Saved");
        }

        public void LogError(string error)
        {

        }

        /// <summary>
        /// Returns the credit lines in display order. Empty strings become blank 24 px rows in
        /// Draw, and every line is drawn in the same font at x 80, so each added or removed line
        /// changes the scroll length by 24 px.
        /// </summary>
        public List<string> BuildCredits()
        {
            List<string> credits = new List<string>();

            credits.Add("RAD RAYGUN");
            // Each dashed line underlines the heading above it, and two empty strings separate the
            // sections.
            credits.Add("-------------------------------");
            credits.Add("");
            credits.Add("");
            credits.Add("(C) 2013 ALDERIO ENTERTAINMENT");
            credits.Add("");
            credits.Add("");
            credits.Add("TWITTER: @ALDERIO202");
            credits.Add("");
            credits.Add("");
            credits.Add("CONCEPT");
            credits.Add("-------------------------------");
            credits.Add("Sam Porter");
            credits.Add("Dana Whitfield");
            credits.Add("");
            credits.Add("");
            credits.Add("STORYLINE");
            credits.Add("-------------------------------");
            credits.Add("Dana Whitfield");
            credits.Add("");
            credits.Add("");
            credits.Add("PROGRAMMING");
            credits.Add("-------------------------------");
            credits.Add("Sam Porter");
            credits.Add("");
            credits.Add("");
            credits.Add("GRAPHICS");
            credits.Add("-------------------------------");
            credits.Add("Dana Whitfield");
            credits.Add("");
            credits.Add("");
            credits.Add("SOUND EFFECTS");
            credits.Add("-------------------------------");
            credits.Add("ChipWaver");
            credits.Add("");
            credits.Add("");
            credits.Add("MUSIC");
            credits.Add("-------------------------------");
            credits.Add("ChipWaver");
            credits.Add("");
            credits.Add("");
            credits.Add("LEVEL DESIGN");
            credits.Add("-------------------------------");
            credits.Add("Dana Whitfield");
            credits.Add("");
            credits.Add("");
            credits.Add("TESTERS");
            credits.Add("-------------------------------");
            credits.Add("Sam Porter");
            credits.Add("Dana Whitfield");
            credits.Add("Robin Hale");
            credits.Add("Terry Vance");
            credits.Add("Pat N.");
            credits.Add("Gina L.");
            credits.Add("Owen D.");
            credits.Add("Tara S.");
            credits.Add("Ivan P.");
            credits.Add("Neil T.");
            credits.Add("Hugo R.");
            credits.Add("Eli B.");
            credits.Add("");
            credits.Add("");
            credits.Add("AIG");
            credits.Add("-------------------------------");
            credits.Add("Morgan \"Buckaroo\" Fields");
            credits.Add("");
            credits.Add("");
            credits.Add("KIG");
            credits.Add("-------------------------------");
            credits.Add("Reid Collins");
            credits.Add("");
            credits.Add("");
            credits.Add("RIG");
            credits.Add("-------------------------------");
            credits.Add("Terry Vance");
            credits.Add("");
            credits.Add("");
            // This thanks block is the longest section, so most of the scroll time is spent on it.
            credits.Add("SPECIAL THANKS TO");
            credits.Add("-------------------------------");
            credits.Add("xna creators club");
            credits.Add("@Supporter01");
            credits.Add("@Supporter02");
            credits.Add("@Supporter03");
            credits.Add("@Supporter04");
            credits.Add("@Supporter05");
            credits.Add("@Supporter06");
            credits.Add("@Supporter07");
            credits.Add("@Supporter08");
            credits.Add("@Supporter09");
            credits.Add("@Supporter10");
            credits.Add("@Supporter11");
            credits.Add("@Supporter12");
            credits.Add("@Supporter13");
            credits.Add("@Supporter14");
            credits.Add("@Supporter15");
            credits.Add("@Supporter16");
            credits.Add("@Supporter17");
            credits.Add("@Supporter18");
            credits.Add("@Supporter19");
            credits.Add("@Supporter20");
            credits.Add("@ChipWaver");
            credits.Add("@Supporter22");
            credits.Add("@Supporter23");
            credits.Add("@Supporter24");
            credits.Add("@Supporter25");
            credits.Add("@Supporter26");
            credits.Add("@Supporter27");
            credits.Add("@Supporter28");
            credits.Add("@Supporter29");
            credits.Add("@Supporter30");
            credits.Add("@Supporter31");
            credits.Add("@Supporter32");
            credits.Add("@Supporter33");
            credits.Add("@Supporter34");
            credits.Add("@Supporter35");
            credits.Add("@Supporter36");
            credits.Add("@Supporter37");
            credits.Add("@Supporter38");
            credits.Add("@Supporter39");
            credits.Add("@Supporter40");
            credits.Add("@Supporter41");
            credits.Add("@Supporter42");
            credits.Add("@Supporter43");
            credits.Add("@Supporter44");
            credits.Add("@Supporter45");
            credits.Add("@Supporter46");
            credits.Add("@Supporter47");
            credits.Add("@Supporter48");
            credits.Add("@Supporter49");
            credits.Add("@Supporter50");
            credits.Add("@Supporter51");
            credits.Add("@Supporter52");
            credits.Add("@Supporter53");
            credits.Add("@Supporter54");
            credits.Add("@Supporter55");
            credits.Add("@Supporter56");
            credits.Add("@Supporter57");
            credits.Add("@Supporter58");
            credits.Add("@Supporter59");
            credits.Add("@Supporter60");
            credits.Add("@Supporter61");
            credits.Add("@Supporter62");
            credits.Add("@Supporter63");
            credits.Add("@Supporter64");
            credits.Add("@Supporter65");
            credits.Add("...and you, for playing!!");
            credits.Add("");
            credits.Add("");
            // The closing lines are printed as a short two-message exchange and are the last text
            // to scroll past before the credits end.
            credits.Add("11/9/2010 2:46PM - From Sam Porter");
            credits.Add("-------------------------------");
            credits.Add("");
            credits.Add("Howdy sir,");
            credits.Add("I want to build an old-school platformer...");
            credits.Add("I've got a crazy idea...");
            credits.Add("We use the colors and resolution of the GameBoy!");
            credits.Add("...you interested?");
            credits.Add("");
            credits.Add("");
            credits.Add("11/9/2010 3:11PM - From Dana Whitfield");
            credits.Add("-------------------------------");
            credits.Add("I'm absolutely 1000% into it! :)");
            credits.Add("");
            credits.Add("");


            // A new list is built on each call, so changing it afterwards does not affect later
            // calls.
            return credits;
        }



    }
}
