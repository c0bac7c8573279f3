/*
 * Loads a text cutscene into pages of lines and shows one page at a time. A page turns on a timer
 * or on a fresh press of Enter or A. Initialize must run first: before it, and after Unload,
 * Update and Draw do nothing. Update sets CutsceneIsDone after the last page, which also stops
 * Draw.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameEngine.Cutscenes
{
    /// <summary>
    /// Plays a cutscene page by page. A cutscene is a text file in Content/Cutscenes, its pages
    /// separated by blank lines.
    /// </summary>
    public static class CutsceneManager
    {
        /// <summary>
        /// Each page is the array of its lines.
        /// </summary>
        static List<string[]> pages;
        static int page = 0;
        static int pageTime = 0;
        static int pageTimeTotal = 4000;

        /// <summary>
        /// Milliseconds a page shows before Enter or A may turn it
        /// </summary>
        static int inputTimeTotal = 500;

        public static bool CutsceneIsDone = true;

        public static void Initialize(string name)
        {
            pages = new List<string[]>();
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream("Content/Cutscenes/" + name + ".txt")))
            {
                // Stripping \r lets Windows line ends split on blank lines; with three newlines in
                // a row the extra one starts the next page, and Trim removes it.
                foreach (string text in reader.ReadToEnd().Replace("\r", "").Split("\n\n"))
                    pages.Add(text.Trim('\n').Split('\n'));
            }
            page = 0;
            pageTime = 0;
            CutsceneIsDone = false;
        }

        public static void Update(KeyboardState prevKeyboard, KeyboardState keyboard,
            GamePadState prevGamepad, GamePadState gamepadState, GameTime gameTime)
        {
            if (pages == null || CutsceneIsDone)
                return;

            pageTime += gameTime.ElapsedGameTime.Milliseconds;
            // A press counts only on the frame the key or button goes down, so holding Enter turns
            // one page only.
            bool pressed = (keyboard.IsKeyDown(Keys.Enter) && prevKeyboard.IsKeyUp(Keys.Enter)) ||
                (gamepadState.Buttons.A == ButtonState.Pressed && prevGamepad.Buttons.A == ButtonState.Released);

            // Presses within the first 500 ms of a page are ignored: two presses 100 ms apart turn
            // one page, not two.
            if (pageTime >= pageTimeTotal || (pressed && pageTime >= inputTimeTotal))
            {
                page++;
                pageTime = 0;
                // page may now equal pages.Count; the CutsceneIsDone check in Draw keeps it from
                // indexing past the end.
                CutsceneIsDone = page >= pages.Count;
            }
        }

        public static void Draw(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, SpriteFont font)
        {
            if (pages == null || CutsceneIsDone)
                return;

            graphicsDevice.Clear(new Color(28, 40, 4));
            // Lines are drawn 36 pixels apart from (160, 240), so the third line sits at y = 312.
            for (int i = 0; i < pages[page].Length; i++)
                spriteBatch.DrawString(font, pages[page][i], new Vector2(160, 240 + i * 36), new Color(188, 208, 159));
        }

        public static void Unload()
        {
            pages = null;
            CutsceneIsDone = true;
        }
    }
}
