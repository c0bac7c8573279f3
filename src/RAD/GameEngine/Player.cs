/*
 * Runs the player character each frame: it reads keyboard and gamepad input, turns it into
 * velocities for running, dashing, jumping and hovering, moves the body against the tile map, and
 * spawns and advances shots. Update is the entry point. It settles velocity first, then calls
 * Move, which resolves collisions one axis at a time through SolidTileAt and TilesAt over
 * MapHandler's tiles. After that it handles energy cells, shots and hazard damage through Hurt.
 * Inherited mod flags gate each ability, and millisecond timers for dashing, the back-dash window
 * and invulnerability carry over between frames.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace GameEngine
{
    /// <summary>
    /// The player: his saved progress (defeated bosses, mods, health) is the GameData he extends
    /// </summary>
    public class Player : GameData
    {
        public int ArmorMaxHitPoints = 24;
        public int HitPoints = 16;
        public const int StartingLives = 3;
        public int Lives = StartingLives;

        public bool WatchedCredits;

        /// <summary>
        /// Gamepad button for each action: Jump, Shoot, Dash, EnergyCell
        /// </summary>
        public Dictionary<string, Buttons> AssignableButtons;

        private bool soundsMuted;
        public bool SoundsMuted
        {
            get { return soundsMuted; }
            set
            {
                soundsMuted = value;
                // The setter drives the process-wide SoundEffect.MasterVolume, so assigning this
                // on any Player, including in a new one's constructor, mutes or unmutes every
                // sound.
                SoundEffect.MasterVolume = value ? 0f : 1f;
            }
        }

        /// <summary>
        /// Body size in pixels; Bounds, the snapping in Move and the shot spawn point all derive
        /// from it.
        /// </summary>
        public const int Width = 48;
        public const int Height = 72;
        public Vector2 Position;
        public Vector2 Velocity;
        public bool OnGround;
        public bool FacingLeft;
        public List<Shot> Shots = new List<Shot>();

        /// <summary>
        /// Speeds are in pixels per second and gravity in pixels per second squared; Update scales
        /// them by the frame's seconds, so a 16 ms frame adds 28.8 to Velocity.Y.
        /// </summary>
        private float runSpeed = 300f;
        private float jumpSpeed = 800f;
        private float gravity = 1800f;
        private float maxFallSpeed = 1000f;
        private float dashSpeed = 700f;
        private float shotSpeed = 900f;
        /// <summary>
        /// These timers count down in whole milliseconds and a value above zero means active;
        /// backDashTime marks the 150 ms after a turn in which a dash still counts as a back dash.
        /// </summary>
        private int dashTimeTotal = 250;
        private int dashTime = 0;
        private int dashDirection = 0;
        private int backDashTimeTotal = 150;
        private int backDashTime = 0;
        /// <summary>
        /// Cleared only when Move lands him on a solid tile, so one air jump is allowed per
        /// landing.
        /// </summary>
        private bool usedDoubleJump = false;
        private int invulnerableTimeTotal = 1000;
        /// <summary>
        /// Set to 1000 by Hurt; while it is above zero, further damage is ignored.
        /// </summary>
        public int InvulnerableTime = 0;

        public Player()
        {
            MaxHitPoints = 16;
            DamagePoints = 1;
            // LoadButtons and LoadSounds each read the options file anew; going through the
            // SoundsMuted property also sets the master volume.
            AssignableButtons = LoadButtons();
            SoundsMuted = LoadSounds();
        }

        public Rectangle Bounds
        {
            // X is truncated but Y is rounded up, so any fraction sunk into a floor counts as
            // overlap: at Y 568.2 the rectangle spans 569 to 641 and reaches the tile row starting
            // at 640, which lets Move snap him onto it.
            get { return new Rectangle((int)Position.X, (int)System.Math.Ceiling(Position.Y), Width, Height); }
        }

        /// <summary>
        /// Reads Content/options.txt: one "name=value" a line
        /// </summary>
        private static Dictionary<string, string> LoadOptions()
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream("Content/options.txt")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // A line is kept only if it splits into exactly two parts and does not start
                    // with #, so a value containing = is dropped; a repeated name keeps its last
                    // value.
                    string[] parts = line.Split('=');
                    if (parts.Length == 2 && !line.StartsWith("#"))
                        options[parts[0].Trim()] = parts[1].Trim();
                }
            }
            return options;
        }

        public Dictionary<string, Buttons> LoadButtons()
        {
            Dictionary<string, Buttons> buttons = new Dictionary<string, Buttons>();
            // Every name except SoundsMuted must be a Buttons member name or number, or Enum.Parse
            // throws; names are not checked against the four actions.
            foreach (var option in LoadOptions())
            {
                if (option.Key != "SoundsMuted")
                    buttons[option.Key] = System.Enum.Parse<Buttons>(option.Value);
            }
            return buttons;
        }

        public bool LoadSounds()
        {
            string muted;
            // A missing entry means not muted; any value other than true or false, in any case,
            // makes bool.Parse throw.
            return LoadOptions().TryGetValue("SoundsMuted", out muted) && bool.Parse(muted);
        }

        public void Hurt(int damage)
        {
            // Hits during the 1000 ms window are dropped: from 16, Hurt(4) leaves 12, and a second
            // Hurt(4) in the window leaves it at 12. HitPoints is not clamped and can go below
            // zero.
            if (InvulnerableTime > 0)
                return;

            HitPoints -= damage;
            InvulnerableTime = invulnerableTimeTotal;
        }

        public void Update(GameTime gameTime, KeyboardState prevKeyboard, KeyboardState keyboard,
            GamePadState prevGamepad, GamePadState gamepadState)
        {
            int ms = gameTime.ElapsedGameTime.Milliseconds;
            // A 16 ms frame gives 0.016 seconds for scaling speeds.
            float seconds = ms / 1000f;

            // down tests a held key or mapped button, and pressed tests an up-last-frame to
            // down-now edge. AssignableButtons must hold the action whenever the keyboard test
            // fails, or the lookup throws KeyNotFoundException.
            System.Func<string, Keys, bool> down = (action, key) =>
                keyboard.IsKeyDown(key) || gamepadState.IsButtonDown(AssignableButtons[action]);
            System.Func<string, Keys, bool> pressed = (action, key) =>
                (keyboard.IsKeyDown(key) && prevKeyboard.IsKeyUp(key)) ||
                (gamepadState.IsButtonDown(AssignableButtons[action]) && prevGamepad.IsButtonUp(AssignableButtons[action]));

            // Left-stick input counts past 0.4. Holding left and right together cancels to move 0.
            bool left = keyboard.IsKeyDown(Keys.Left) || gamepadState.DPad.Left == ButtonState.Pressed || gamepadState.ThumbSticks.Left.X < -0.4f;
            bool right = keyboard.IsKeyDown(Keys.Right) || gamepadState.DPad.Right == ButtonState.Pressed || gamepadState.ThumbSticks.Left.X > 0.4f;
            bool up = keyboard.IsKeyDown(Keys.Up) || gamepadState.DPad.Up == ButtonState.Pressed || gamepadState.ThumbSticks.Left.Y > 0.4f;
            bool aimDown = keyboard.IsKeyDown(Keys.Down) || gamepadState.DPad.Down == ButtonState.Pressed || gamepadState.ThumbSticks.Left.Y < -0.4f;
            int move = (right ? 1 : 0) - (left ? 1 : 0);
            // This is the facing from before this frame's turn, which the back-dash test compares
            // against.
            int facing = FacingLeft ? -1 : 1;

            // The timers tick down before the dash test, so the back-dash window has already lost
            // this frame's time.
            if (InvulnerableTime > 0)
                InvulnerableTime -= ms;
            if (backDashTime > 0)
                backDashTime -= ms;

            // Dash: back when holding away from where he faces (or faced until he turned just now, as holding
            // a direction turns him), a slide on the ground, else in the air
            if (dashTime <= 0 && pressed("Dash", Keys.C))
            {
                // Facing right (facing 1) and holding Left (move -1) dashes left while he keeps
                // facing right. If he turned left within the last 150 ms, facing is already -1,
                // but backDashTime still allows the back dash, and move > 0 being false turns him
                // back to the right.
                if (OnGround && move != 0 && (move == -facing || backDashTime > 0) && DashBackEnabled)
                {
                    dashDirection = move;
                    FacingLeft = move > 0;
                }
                else if (OnGround && DashSlideEnabled || !OnGround && DashAirEnabled)
                    dashDirection = facing;
                else
                    dashDirection = 0;

                if (dashDirection != 0)
                    dashTime = dashTimeTotal;
            }

            // A dash overrides running for its whole span. Set to 250 and decremented first, it
            // lasts 16 frames of 16 ms, each moving 700 × 0.016 = 11.2 px.
            if (dashTime > 0)
            {
                dashTime -= ms;
                Velocity.X = dashDirection * dashSpeed;
            }
            else
            {
                Velocity.X = move * runSpeed;
                // Turning restarts the back-dash window.
                if (move != 0 && FacingLeft != (move < 0))
                {
                    FacingLeft = move < 0;
                    backDashTime = backDashTimeTotal;
                }
            }

            // Jump, and a second one in the air with the double jump
            if (pressed("Jump", Keys.Space))
            {
                // OnGround is the result Move gave last frame.
                if (OnGround)
                    Velocity.Y = -jumpSpeed;
                else if (DoubleJumpEnabled && !usedDoubleJump)
                {
                    Velocity.Y = -jumpSpeed;
                    usedDoubleJump = true;
                }
            }

            // An air dash holds height. Gravity is added even on the ground, so each frame Move
            // sees a small downward step into the floor and keeps OnGround true; a jump's -800
            // becomes -771.2 after one 16 ms frame.
            if (dashTime > 0 && !OnGround)
                Velocity.Y = 0;
            else
                Velocity.Y = System.Math.Min(Velocity.Y + gravity * seconds, maxFallSpeed);

            // The jet pack hovers while jump is held
            if (JetPackEnabled && !OnGround && Velocity.Y > 0 && down("Jump", Keys.Space))
                Velocity.Y = 0;

            // Move runs before shots and hazards, so both use this frame's position.
            Move(seconds);

            // Energy cell refills the hit points
            if (pressed("EnergyCell", Keys.E) && EnergyCellCount > 0 && HitPoints < MaxHitPoints)
            {
                HitPoints = MaxHitPoints;
                EnergyCellCount--;
            }

            // Shoot: straight ahead, aimed up or down with the arc aim, falling with the arc shot
            if (pressed("Shoot", Keys.X))
            {
                Shot shot = new Shot();
                // 48/2 - 16/2 = 16 px in from his left edge centres the shot horizontally, and
                // 72/3 = 24 px down.
                shot.Position = new Vector2(Position.X + Width / 2 - Shot.Size / 2, Position.Y + Height / 3);
                shot.Velocity = new Vector2((FacingLeft ? -1 : 1) * shotSpeed, 0);
                // Arc aim takes precedence: Up gives -450 px/s and Down +450. With only arc shot,
                // the shot launches at -450 and, flagged Arc, then falls under gravity.
                if (ArcAimEnabled && up)
                    shot.Velocity.Y = -shotSpeed / 2;
                else if (ArcAimEnabled && aimDown)
                    shot.Velocity.Y = shotSpeed / 2;
                else if (ArcShotEnabled)
                    shot.Velocity.Y = -shotSpeed / 2;
                shot.Arc = ArcShotEnabled;
                Shots.Add(shot);
            }

            // The loop iterates a copy because it removes from Shots; a shot added this frame also
            // moves this frame.
            foreach (Shot shot in Shots.ToArray())
            {
                if (shot.Arc)
                    shot.Velocity.Y += gravity * seconds;
                shot.Position += shot.Velocity * seconds;

                // A shot is removed when it is more than a screen width from the player
                // horizontally, below the map's bottom edge, or overlapping a solid tile.
                if (System.Math.Abs(shot.Position.X - Position.X) > GameManager.ScreenWidth ||
                    shot.Position.Y > MapHandler.Height * GameManager.TileHeight || SolidTileAt(shot.Bounds) != null)
                    Shots.Remove(shot);
            }

            // Hazards hurt
            foreach (Tile tile in TilesAt(Bounds))
            {
                // Every hazard tile overlapped calls Hurt(4), but the first call starts
                // invulnerability, so standing on two such tiles still costs 4.
                if (tile.Hazard)
                    Hurt(4);
            }
        }

        /// <summary>
        /// Resolves X and then Y separately, so a diagonal move into a corner is handled one axis
        /// at a time; only the first solid tile found is snapped against.
        /// </summary>
        private void Move(float seconds)
        {
            // X is clamped at the map's left edge. With zero X velocity, an overlap is left as it
            // is.
            Position.X = System.Math.Max(0, Position.X + Velocity.X * seconds);
            Tile tile = SolidTileAt(Bounds);
            if (tile != null)
            {
                if (Velocity.X > 0)
                    Position.X = tile.Bounds.Left - Width;
                else if (Velocity.X < 0)
                    Position.X = tile.Bounds.Right;
            }

            // OnGround is recomputed every frame and becomes true only when he moves down into a
            // solid tile.
            OnGround = false;
            Position.Y += Velocity.Y * seconds;
            tile = SolidTileAt(Bounds);
            if (tile != null)
            {
                // A downward hit lands him and restores the double jump. Any other hit, including
                // at zero vertical speed, puts him under the tile. Either way Velocity.Y is
                // zeroed, so a head bump ends the rise.
                if (Velocity.Y > 0)
                {
                    Position.Y = tile.Bounds.Top - Height;
                    OnGround = true;
                    usedDoubleJump = false;
                }
                else
                    Position.Y = tile.Bounds.Bottom;
                Velocity.Y = 0;
            }
        }

        private static List<Tile> TilesAt(Rectangle bounds)
        {
            List<Tile> tiles = new List<Tile>();
            // Right and Bottom are exclusive, hence the -1: at X 160 with width 48 and 80 px
            // tiles, the columns run from 160/80 = 2 to 207/80 = 2, so one column. Tiles come
            // column by column, and null cells are skipped.
            for (int x = bounds.Left / GameManager.TileWidth; x <= (bounds.Right - 1) / GameManager.TileWidth; x++)
                for (int y = bounds.Top / GameManager.TileHeight; y <= (bounds.Bottom - 1) / GameManager.TileHeight; y++)
                {
                    Tile tile = MapHandler.TileAt(x, y);
                    if (tile != null)
                        tiles.Add(tile);
                }
            return tiles;
        }

        private static Tile SolidTileAt(Rectangle bounds)
        {
            // Returns the first solid tile in TilesAt's order, or null.
            return TilesAt(bounds).Find(tile => tile.Solid);
        }
    }

    /// <summary>
    /// A projectile; Arc makes Player.Update add gravity to it each frame.
    /// </summary>
    public class Shot
    {
        public const int Size = 16;
        public Vector2 Position;
        public Vector2 Velocity;
        public bool Arc;

        public Rectangle Bounds
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, Size, Size); }
        }
    }
}
