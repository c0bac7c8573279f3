/*
 * Keeps the current stage's boss as static state. Initialize loads the boss song and one texture
 * per entry of Bosses. Reset places the boss for the stage named by MapHandler.MapName.
 * GameManager then calls Update and Draw each frame: the boss wakes when it reaches the screen,
 * walks, hurts the player on contact and loses hit points to the player's shots. At zero hit
 * points Defeated either starts the ending cutscene or loads the next stage.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using GameEngine.Cutscenes;
using GameEngine.Enemies;

namespace GameEngine.Bosses
{
    /// <summary>
    /// The boss at the end of each stage, in the order of GameManager.Stages
    /// </summary>
    public static class BossHandler
    {
        /// <summary>
        /// Index i must match GameManager.Stages[i], because Stage indexes this array, textures and
        /// the next-stage lookup alike.
        /// </summary>
        public static readonly string[] Bosses = { "MadDonna", "T72", "BerlinWall", "PunkRawk", "Medved" };
        public static Song BossSong;

        public const int Size = 160;
        public static int Stage;
        public static Vector2 Position;
        public static int HitPoints;
        public static bool Active;
        private static int direction = -1;
        private static Texture2D[] textures;

        public static Rectangle Bounds
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, Size, Size); }
        }

        public static void Initialize(ContentManager content)
        {
            BossSong = content.Load<Song>("BossSong");
            textures = Bosses.Select(boss => content.Load<Texture2D>(boss)).ToArray();
        }

        /// <summary>
        /// Puts the current stage's boss at its start with full hit points
        /// </summary>
        public static void Reset()
        {
            // MapName must be one of GameManager.Stages, or Stage is -1 and the array lookups by
            // Stage fail.
            Stage = Array.IndexOf(GameManager.Stages, MapHandler.MapName);
            // Stands the boss on the bottom of its start tile: with 64-pixel tiles and start row
            // 5, Y = 6 * 64 - 160 = 224.
            Position = new Vector2(MapHandler.BossStart.X * GameManager.TileWidth,
                (MapHandler.BossStart.Y + 1) * GameManager.TileHeight - Size);
            // Stage 0 gets 12 hit points, the last stage (4) gets 28.
            HitPoints = 12 + 4 * Stage;
            Active = false;
        }

        public static void Update(GameTime gameTime)
        {
            if (HitPoints <= 0)
                return;

            // Comes on screen
            if (!Active && Position.X < GameManager.CameraX + GameManager.ScreenWidth)
            {
                // Active stays set until the next Reset, so the song starts once per attempt and
                // replaces whatever MediaPlayer was playing.
                Active = true;
                MediaPlayer.Play(BossSong);
            }
            if (!Active)
                return;

            // Walks back and forth over three tiles left of its start
            float startX = MapHandler.BossStart.X * GameManager.TileWidth;
            // Speed is 100 + 25 * Stage pixels per second: stage 2 moves 150 px/s, or 2.4 pixels
            // in a 16 ms frame.
            Position.X += direction * (100 + 25 * Stage) * gameTime.ElapsedGameTime.Milliseconds / 1000f;
            if (Position.X < startX - 3 * GameManager.TileWidth)
                direction = 1;
            else if (Position.X > startX)
                direction = -1;

            Player player = GameManager.player;
            if (Bounds.Intersects(player.Bounds))
                player.Hurt(4);

            // Iterates a copy because hit shots are removed from player.Shots inside the loop; the
            // HitPoints check stops shots being spent once the boss is down.
            foreach (Shot shot in player.Shots.ToArray())
            {
                if (HitPoints > 0 && Bounds.Intersects(shot.Bounds))
                {
                    player.Shots.Remove(shot);
                    HitPoints -= player.DamagePoints;
                }
            }

            if (HitPoints <= 0)
                Defeated();
        }

        private static void Defeated()
        {
            EnemyHandler.EnemySounds["explosion"].Play();
            // Sets the Player field named Killed plus the boss name, such as KilledMadDonna, by
            // reflection; without such a public field GetField gives null and this line throws.
            typeof(Player).GetField("Killed" + Bosses[Stage]).SetValue(GameManager.player, true);

            // On the last stage GameIsOver keeps GameManager.Update from unloading the ending
            // cutscene or resuming play.
            if (Stage == GameManager.Stages.Length - 1)
            {
                GameManager.GameIsOver = true;
                GameManager.ShowingCutscene = true;
                CutsceneManager.Initialize("ending");
            }
            else
            {
                // Unlocks the next stage in the stage select before loading it.
                GameManager.PauseMenuLevelsForm.EnableControl(GameManager.Stages[Stage + 1]);
                GameManager.LoadStage(GameManager.Stages[Stage + 1]);
            }
        }

        public static void Draw(SpriteBatch spriteBatch, int cameraX)
        {
            if (HitPoints > 0)
                spriteBatch.Draw(textures[Stage], new Rectangle((int)Position.X - cameraX, (int)Position.Y, Size, Size), Color.White);
        }
    }
}
