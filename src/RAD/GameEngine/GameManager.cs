/*
 * Runs the game as static state shared with MapHandler, BossHandler and CutsceneManager.
 * PreInitialize creates the player and stage select, and Initialize then loads textures and songs.
 * LoadStage puts a map in place. Each frame Update reads input once, compares it with the previous
 * frame, and hands control to the cutscene, the pause menus, or play, in that order. Play moves
 * player and boss, takes a life on death or a fall, and moves the camera. Draw follows the same
 * flags, layering tiles, boss, shots, player, HUD, stage title and pause overlay.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameEngine.Bosses;
using GameEngine.Cutscenes;
using GameEngine.Enemies;
using GameEngine.Powerups;
using RadRaygun;

namespace GameEngine
{
    /// <summary>
    /// Runs the stages: the player, the boss, the camera, the HUD and the pause menu
    /// </summary>
    public static class GameManager
    {
        /// <summary>
        /// Order matters: index i picks the boss, the title and alderio_song_(i+1), and beating the
        /// last entry's boss ends the game.
        /// </summary>
        public static readonly string[] Stages = { "WASHINGTONDC", "DESERT", "BERLIN", "CHERNOBYL", "MOSCOW" };
        private static readonly string[] StageTitleNames = { "WashingtonDC_Title", "Desert_Title", "Berlin_Title", "Chernobyl_Title", "Moscow_Title" };

        /// <summary>
        /// Built by the static initializer, before Initialize gives it a marker image.
        /// </summary>
        public static Menu PauseMenu = CreatePauseMenu();
        public static LevelsForm PauseMenuLevelsForm;
        public static PlayerIndex playerIndex = PlayerIndex.One;
        public static Player player;

        public static bool GameIsOver;
        public static bool ShowingCutscene;
        public static bool Paused;
        public static bool ShowingLevelsForm;

        public static int TileWidth;
        public static int TileHeight;
        public static int ScreenWidth;
        public static int ScreenHeight;
        public static int CameraX;

        private static Texture2D pixel;
        private static Texture2D groundTexture;
        private static Texture2D[] hazardTextures;
        private static Texture2D playerTexture;
        private static Texture2D shotTexture;
        private static Texture2D titleBar;
        private static Texture2D[] stageTitles;
        private static Song[] stageSongs;

        /// <summary>
        /// Milliseconds the stage title has left on screen; StartStage sets it to 2000.
        /// </summary>
        private static int stageTitleTime = 0;
        private static int stageTitleTimeTotal = 2000;

        /// <summary>
        /// Last frame's input, kept so a press counts only on the frame a key or button goes down.
        /// </summary>
        private static KeyboardState previousKeyState;
        private static GamePadState previousGamePadState;

        /// <summary>
        /// Past Washington DC in the trial: its boss beaten, or another stage loaded
        /// </summary>
        public static bool TrialIsOver
        {
            // Short-circuits outside trial mode; in trial mode it reads player, which
            // PreInitialize creates.
            get { return Guide.IsTrialMode && (player.KilledMadDonna || MapHandler.MapName != Stages[0]); }
        }

        private static Menu CreatePauseMenu()
        {
            Menu menu = new Menu();
            menu.Position = new Vector2(490, 220);
            menu.Width = 300;
            menu.Centered = false;
            // The only pause item opens the stage select; Update then routes input to
            // PauseMenuLevelsForm instead.
            menu.MenuItems.Add("STAGE SELECT", () => { ShowingLevelsForm = true; });
            return menu;
        }

        /// <summary>
        /// First frame: sounds, the player and the levels form
        /// </summary>
        public static void PreInitialize(GraphicsDevice graphicsDevice, ContentManager content, int tileWidth, int tileHeight,
            int screenWidth, int screenHeight, bool loadContent)
        {
            TileWidth = tileWidth;
            TileHeight = tileHeight;
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;

            // Without loadContent the sound dictionaries stay empty.
            if (loadContent)
            {
                foreach (string sound in new[] { "menuChange", "menuSelect", "explosion" })
                    EnemyHandler.EnemySounds[sound] = content.Load<SoundEffect>(sound);
                PowerUpHandler.PowerUpSounds["ExtraLife"] = content.Load<SoundEffect>("ExtraLife");
            }

            // Calling this again replaces both objects, and with the levels form its unlocked
            // stages.
            player = new Player();
            PauseMenuLevelsForm = new LevelsForm();
        }

        /// <summary>
        /// After the logo: textures and songs
        /// </summary>
        public static void Initialize(GraphicsDevice graphicsDevice, ContentManager content, int tileWidth, int tileHeight,
            int screenWidth, int screenHeight, bool loadContent)
        {
            if (!loadContent)
                return;

            pixel = content.Load<Texture2D>("pixel");
            groundTexture = content.Load<Texture2D>("Ground");
            hazardTextures = new[] { content.Load<Texture2D>("Hazard0"), content.Load<Texture2D>("Hazard1") };
            playerTexture = content.Load<Texture2D>("Player");
            shotTexture = content.Load<Texture2D>("Shot");
            titleBar = content.Load<Texture2D>("TitleBar");
            stageTitles = StageTitleNames.Select(name => content.Load<Texture2D>(name)).ToArray();
            // Songs are named by position: the third stage, BERLIN, plays alderio_song_3.
            stageSongs = Stages.Select((stage, i) => content.Load<Song>("alderio_song_" + (i + 1))).ToArray();
            BossHandler.Initialize(content);
            // One texture marks both menus; PauseMenuLevelsForm must already exist, so
            // PreInitialize has to run first.
            PauseMenu.MarkerImage = PauseMenuLevelsForm.MarkerImage = content.Load<Texture2D>("pausemenumarker");
        }

        public static void ClearCurrentMap()
        {
            // With MapTiles null, Draw skips tiles and TileAt returns null until LoadMap builds a
            // new dictionary.
            MapHandler.MapTiles = null;
            stageTitleTime = 0;
            Paused = false;
            ShowingLevelsForm = false;
        }

        public static void LoadWashingtonDC()
        {
            // Unlike LoadStage, this sets no title or theme and starts no music; StageTitle and
            // ThemeSong keep whatever they held.
            LoadMap(Stages[0]);
        }

        private static void LoadMap(string name)
        {
            // MapName is set before RestartStage because BossHandler.Reset finds its stage by it.
            MapHandler.MapName = name;
            MapHandler.LoadMap(name);
            RestartStage();
        }

        /// <summary>
        /// Loads a stage and starts it at once, with its title and theme
        /// </summary>
        public static void LoadStage(string name)
        {
            ClearCurrentMap();
            LoadMap(name);
            // name must be one of Stages, or the -1 index makes the lookups below throw.
            int stage = Array.IndexOf(Stages, name);
            MapHandler.TitleBar = titleBar;
            MapHandler.StageTitle = stageTitles[stage];
            MapHandler.ThemeSong = stageSongs[stage];
            StartStage();
        }

        /// <summary>
        /// Shows the stage's title a moment and plays its theme
        /// </summary>
        private static void StartStage()
        {
            // Update counts this down only while unpaused, and Draw shows the title while it is
            // above zero.
            stageTitleTime = stageTitleTimeTotal;
            MediaPlayer.Play(MapHandler.ThemeSong);
        }

        /// <summary>
        /// The player back at the stage's start with full hit points, the boss at its own
        /// </summary>
        private static void RestartStage()
        {
            // Centres the player on the start tile and stands it on the tile's bottom: with
            // 64-pixel tiles, a 32-pixel-wide player and start column 2, X = 128 + 16 = 144.
            player.Position = new Vector2(MapHandler.PlayerStart.X * TileWidth + (TileWidth - Player.Width) / 2,
                (MapHandler.PlayerStart.Y + 1) * TileHeight - Player.Height);
            player.Velocity = Vector2.Zero;
            player.HitPoints = player.MaxHitPoints;
            player.InvulnerableTime = 0;
            player.Shots.Clear();
            // Also restores the boss's hit points and inactive state, so after a death the boss
            // song starts again when the boss comes into view.
            BossHandler.Reset();
            UpdateCamera();
        }

        public static void Continue()
        {
            // Refills lives after a game over and restarts the current stage with its title and
            // theme.
            player.Lives = Player.StartingLives;
            RestartStage();
            StartStage();
        }

        private static void UpdateCamera()
        {
            // Centres the player on screen, clamped to the map: with a 1280-pixel screen and a map
            // 100 tiles of 64 wide, CameraX runs 0 to 5120; a map narrower than the screen keeps
            // it at 0.
            CameraX = (int)MathHelper.Clamp(player.Position.X + Player.Width / 2 - ScreenWidth / 2,
                0, Math.Max(0, MapHandler.Width * TileWidth - ScreenWidth));
        }

        public static void Update(GameTime gameTime)
        {
            Update(gameTime, Keyboard.GetState(), GamePad.GetState(playerIndex));
        }

        internal static void Update(GameTime gameTime, KeyboardState keyboard, GamePadState gamepadState)
        {
            // Stored before any early return, so every branch leaves this frame as next frame's
            // previous input.
            KeyboardState prevKeyboard = previousKeyState;
            GamePadState prevGamepad = previousGamePadState;
            previousKeyState = keyboard;
            previousGamePadState = gamepadState;

            if (ShowingCutscene)
            {
                CutsceneManager.Update(prevKeyboard, keyboard, prevGamepad, gamepadState, gameTime);
                // After the ending, GameIsOver holds the game here with the cutscene done; other
                // cutscenes hand back to the stage and replay its theme.
                if (CutsceneManager.CutsceneIsDone && !GameIsOver)
                {
                    ShowingCutscene = false;
                    CutsceneManager.Unload();
                    StartStage();
                }
                return;
            }

            // Negative lives means game over: play and the pause menu stop until Continue.
            if (player.Lives < 0 || GameIsOver)
                return;

            // Escape or Start pauses and resumes; in the levels form Escape, Start or B goes back to the pause menu
            bool back = (keyboard.IsKeyDown(Keys.Escape) && prevKeyboard.IsKeyUp(Keys.Escape)) ||
                (gamepadState.IsButtonDown(Buttons.Start) && prevGamepad.IsButtonUp(Buttons.Start));
            // && binds tighter than ||, so B counts only on its own press edge; closing the stage
            // select this way does not also toggle Paused.
            if (ShowingLevelsForm && (back || gamepadState.IsButtonDown(Buttons.B) && prevGamepad.IsButtonUp(Buttons.B)))
                ShowingLevelsForm = false;
            else if (back)
                Paused = !Paused;

            // While paused, the title timer, player and boss are all frozen.
            if (Paused)
            {
                if (ShowingLevelsForm)
                    PauseMenuLevelsForm.HandleInput(prevKeyboard, keyboard, prevGamepad, gamepadState, gameTime);
                else
                    PauseMenu.HandleInput(prevKeyboard, keyboard, prevGamepad, gamepadState, gameTime);
                return;
            }

            if (stageTitleTime > 0)
                stageTitleTime -= gameTime.ElapsedGameTime.Milliseconds;

            // The player moves first, so the boss tests contact and shots against this frame's
            // positions.
            player.Update(gameTime, prevKeyboard, keyboard, prevGamepad, gamepadState);
            BossHandler.Update(gameTime);

            // A life is lost at no hit points or a fall off the map
            if (!GameIsOver && (player.HitPoints <= 0 || player.Position.Y > MapHandler.Height * TileHeight))
            {
                // A fall is any position below the map's last row in pixels. Going from 0 lives to
                // -1 is game over; otherwise the stage restarts with its title.
                player.Lives--;
                if (player.Lives >= 0)
                {
                    RestartStage();
                    StartStage();
                }
            }

            // Runs after a restart too, so the camera jumps with the player.
            UpdateCamera();
        }

        public static void Draw(GraphicsDevice graphicsDevice, ref SpriteBatch spriteBatch, ref SpriteFont font)
        {
            graphicsDevice.Clear(new Color(234, 242, 219));

            if (ShowingCutscene)
            {
                CutsceneManager.Draw(graphicsDevice, spriteBatch, font);
                return;
            }

            if (MapHandler.MapTiles != null)
            {
                foreach (Tile tile in MapHandler.MapTiles.Values)
                {
                    Rectangle bounds = tile.Bounds;
                    bounds.X -= CameraX;
                    // Tiles keep world bounds and are shifted by the camera here, and those wholly
                    // off screen are skipped; a hazard's Frame, 0 or 1, picks one of the two
                    // hazard textures.
                    if (bounds.Right > 0 && bounds.Left < ScreenWidth)
                        spriteBatch.Draw(tile.Hazard ? hazardTextures[tile.Frame] : groundTexture, bounds, Color.White);
                }
            }

            BossHandler.Draw(spriteBatch, CameraX);

            foreach (Shot shot in player.Shots)
                spriteBatch.Draw(shotTexture, new Rectangle((int)shot.Position.X - CameraX, (int)shot.Position.Y, Shot.Size, Shot.Size), Color.White);

            // Blinks while hurt
            if (player.InvulnerableTime <= 0 || player.InvulnerableTime / 100 % 2 == 0)
                spriteBatch.Draw(playerTexture, new Rectangle((int)player.Position.X - CameraX, (int)player.Position.Y,
                    Player.Width, Player.Height), null, Color.White, 0, Vector2.Zero,
                    player.FacingLeft ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);

            // HUD: hit points, lives and energy cells
            Color dark = new Color(41, 58, 22);
            // The frame is 10 pixels per max hit point plus a 4-pixel border on each side: 10 max
            // hit points give 108 pixels.
            spriteBatch.Draw(pixel, new Rectangle(40, 30, player.MaxHitPoints * 10 + 8, 32), dark);
            // Negative hit points draw as an empty bar.
            spriteBatch.Draw(pixel, new Rectangle(44, 34, Math.Max(0, player.HitPoints) * 10, 24), new Color(234, 242, 219));
            spriteBatch.DrawString(font, "LIVES " + Math.Max(0, player.Lives) + "   CELLS " + player.EnergyCellCount,
                new Vector2(40, 70), dark);

            if (stageTitleTime > 0 && MapHandler.StageTitle != null)
            {
                spriteBatch.Draw(MapHandler.TitleBar, new Rectangle(0, 280, ScreenWidth, 160), Color.White);
                // The 640-wide title is centred on the 160-pixel banner at y = 280.
                spriteBatch.Draw(MapHandler.StageTitle, new Rectangle(ScreenWidth / 2 - 320, 280, 640, 160), Color.White);
            }

            if (Paused)
            {
                // Dims the scene with the dark colour at 85 percent before a menu is drawn on top.
                spriteBatch.Draw(pixel, new Rectangle(0, 0, ScreenWidth, ScreenHeight), dark * 0.85f);
                if (ShowingLevelsForm)
                    PauseMenuLevelsForm.Draw(ref spriteBatch, ref font);
                else
                    PauseMenu.Draw(ref spriteBatch, ref font);
            }
        }
    }
}
