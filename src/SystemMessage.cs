/*
 * Shows a one-line message on a panel that slides up from the bottom of a 1280-wide screen, stays
 * for a while, then slides back down. A state string drives the sequence: "OPENING" moves the
 * panel from y 720 up to 600, "SHOWING" holds it, "CLOSING" moves it back, and an empty string
 * means hidden. Initialize must load the texture and font before Draw runs. Update advances the
 * state each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace RadRaygun
{
    public static class SystemMessage
    {
        static Texture2D infoPanel;
        static SpriteFont font;

        /// <summary>
        /// Top edge of the panel: 720 is fully hidden and 600 fully shown, six 20-pixel steps
        /// apart.
        /// </summary>
        static int PanelY = 720;

        static int animateTime = 0;
        /// <summary>
        /// Milliseconds between 20-pixel steps, so a full slide takes at least 6 × 25 = 150 ms.
        /// </summary>
        static int animateTimeTotal = 25;

        static int showTime = 0;
        static int showTimeTotal = 2000;

        static string State = string.Empty;

        static string message;

        public static void Initialize(ContentManager content)
        {
            infoPanel = content.Load<Texture2D>(@"AchievementPanel");
            font = content.Load<SpriteFont>(@"Visitor");
        }

        public static void SetMessage(string msg)
        {
            message = msg;
            // showTime is reset later, when the panel reaches 600.
            State = "OPENING";
            PanelY = 720;
            animateTime = 0;
        }

        /// <summary>
        /// Skips the slide-in, and the message still stays for the full 2000 ms.
        /// </summary>
        public static void SetMessageInstantly(string msg)
        {
            message = msg;
            State = "SHOWING";
            PanelY = 600;
            animateTime = 0;
            showTime = 0;
        }

        public static void Update(GameTime gameTime)
        {
            if (State == "OPENING")
            {
                // Only one step is taken per threshold, and any surplus time is dropped when
                // animateTime is reset. At 16 ms frames, the time goes 16, then 32 ≥ 25, so there
                // is one step every two frames.
                animateTime += gameTime.ElapsedGameTime.Milliseconds;

                if (animateTime >= animateTimeTotal)
                {
                    if (PanelY > 600)
                        PanelY -= 20;

                    // An exact match works because PanelY only moves in 20-pixel steps between 720
                    // and 600.
                    if (PanelY == 600)
                    {
                        State = "SHOWING";
                        showTime = 0;
                    }

                    animateTime = 0;
                }
            }
            else if (State == "SHOWING")
            {
                showTime += gameTime.ElapsedGameTime.Milliseconds;

                // For example, at 16 ms frames, closing starts after 125 frames (2000 ms).
                if (showTime >= showTimeTotal)
                {
                    State = "CLOSING";
                    animateTime = 0;
                }

            }
            else if (State == "CLOSING")
            {
                animateTime += gameTime.ElapsedGameTime.Milliseconds;

                if (animateTime >= animateTimeTotal)
                {
                    if (PanelY < 720)
                        PanelY += 20;

                    if (PanelY == 720)
                    {
                        // Clearing State makes Draw stop drawing the panel.
                        State = string.Empty;
                        PanelY = 720;
                        message = string.Empty;
                        showTime = 0;
                    }

                    animateTime = 0;
                }
            }


        }

        public static void Draw(ref SpriteBatch spriteBatch)
        {
            if (!string.IsNullOrEmpty(State))
            {
                // Main panel
                spriteBatch.Draw(infoPanel, new Rectangle(0, PanelY, 1280, 120), new Color(255, 255, 255));
                // The text sits 100 pixels in from the left and 25 pixels below the panel's top,
                // so it moves with the panel.
                spriteBatch.DrawString(font, message, new Vector2(100, PanelY + 25), new Color(48, 64, 24));
            }
        }
    }
}
