/*
 * Shows a vertical menu whose labels map to parameterless callbacks, and lets the player move
 * through it with keyboard or gamepad and run the selected callback. The selection is an integer
 * index into the dictionary's enumeration order, and GetSelectedMenuKey turns it back into a key.
 * HandleInput limits how often input is accepted, moves or invokes the selection, and plays sounds
 * looked up in EnemyHandler.EnemySounds. Draw reads the same index to enlarge the selected label,
 * recolour it and optionally draw a marker beside it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameEngine.Enemies;

namespace RadRaygun
{
    public class Menu
    {
        public string Title { get; set; }
        public Dictionary<string, InvokeMenuItem> MenuItems { get; set; }
        public Dictionary<string, Texture2D> Images { get; set; }
        public Vector2 Position { get; set; }
        public Texture2D BackgroundImage { get; set; }
        public Texture2D MarkerImage { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// Counts positions in MenuItems enumeration order, not keys. The value stays valid only
        /// while it is between 0 and MenuItems.Count - 1.
        /// </summary>
        public int selectedMenuIndex = 0;
        public PlayerIndex CreatedByPlayerIndex { get; set; }

        /// <summary>
        /// Rotation on selected item
        /// </summary>
        private float rotationSpeed = 1.0f;
        private float currentRotation = 0.0f;
        private float maxRotation = 15.0f;

        /// <summary>
        /// Jump scale on selected item
        /// </summary>
        private float scaleSpeed = 0.03f;
        private float currentScale = 1.25f;
        private float minScale = 1.25f;
        private float maxScale = 2f;

        /// <summary>
        /// Milliseconds to wait until accepting input again. Avoids spamming sound notifications on selected item.
        /// </summary>
        private float inputTime = 0f;
        private float inputTimeTotal = 175f;
        /// <summary>
        /// Starts false, so input is ignored until the first 175 ms have built up in HandleInput.
        /// </summary>
        private bool acceptingInput = false;

        public bool Centered = true;
        
        /// <summary>
        /// Sets a 620 by 620 menu with no items. Title, Images and the textures are left unset
        /// until the caller assigns them.
        /// </summary>
        public Menu()
        {
            MenuItems = new Dictionary<string, InvokeMenuItem>();
            Width = 620;
            Height = 620;
        }

        /// <summary>
        /// Walks the entries while counting and returns the key at selectedMenuIndex. If the index
        /// matches no entry, as with an empty menu, the walk ends and the empty string is returned.
        /// </summary>
        public string GetSelectedMenuKey()
        {
            int index = 0;
            foreach (var menuItem in MenuItems)
            {
                if (index == selectedMenuIndex)
                    return menuItem.Key;
                index++;
            }

            return string.Empty;
        }

        public void Initialize()
        {
            selectedMenuIndex = 0;
        }

        /// <summary>
        /// Wraps from the top to the last item. With three items, index 0 becomes -1 and is then
        /// set to 2.
        /// </summary>
        private void MoveUp()
        {
            selectedMenuIndex--;
            if (selectedMenuIndex < 0) { selectedMenuIndex = MenuItems.Count - 1; }

            EnemyHandler.EnemySounds["menuChange"].Play();
        }

        /// <summary>
        /// Wraps from the last item to the top. With three items, index 2 becomes 3, which is
        /// greater than 2, so it is set to 0.
        /// </summary>
        private void MoveDown()
        {
            selectedMenuIndex++;
            if (selectedMenuIndex > MenuItems.Count - 1) selectedMenuIndex = 0;

            EnemyHandler.EnemySounds["menuChange"].Play();
        }

        /// <summary>
        /// Uses the key from GetSelectedMenuKey to index the dictionary directly, so the selected
        /// index must point at an existing item.
        /// </summary>
        public virtual void InvokeSelectedItem()
        {
            EnemyHandler.EnemySounds["menuSelect"].Play();

            MenuItems[GetSelectedMenuKey()].Invoke();
        } 

        /// <summary>
        /// Only one action is taken per accepted check, and Down is tested before Up, which is
        /// tested before Enter or A. The timer is reset on every accepted check. If nothing was
        /// pressed, acceptingInput stays true, so the next press is taken at once.
        /// </summary>
        public void HandleInput(KeyboardState prevKeyboard, KeyboardState keyboard,
            GamePadState prevGamepad, GamePadState gamepadState, GameTime gameTime)
        {
            // Create a timer to accept input again;
            inputTime += gameTime.ElapsedGameTime.Milliseconds;
            // The timer counts up in milliseconds of game time, and input opens once it reaches
            // inputTimeTotal.
            if (inputTime >= inputTimeTotal) { acceptingInput = true; }

            // Accepting input?
            if (acceptingInput)
            {
                // Down
                // =============================================================
                if (keyboard.IsKeyDown(Keys.Down) || 
                    gamepadState.ThumbSticks.Left.Y < -0.4 || 
                    gamepadState.DPad.Down == ButtonState.Pressed)
                {
                    MoveDown();
                    // Closing input here means a held key or stick repeats only about every 175
                    // ms.
                    acceptingInput = false;
                }           

                // Up
                // ===============================================================
                else if (keyboard.IsKeyDown(Keys.Up) || 
                    gamepadState.ThumbSticks.Left.Y > 0.4 || 
                    gamepadState.DPad.Up == ButtonState.Pressed)
                {
                    MoveUp();
                    acceptingInput = false;
                }           

                // Act on currently selected menu item
                // =====================================================================
                else if (keyboard.IsKeyDown(Keys.Enter) || 
                    gamepadState.Buttons.A == ButtonState.Pressed)
                {
                    InvokeSelectedItem();
                    acceptingInput = false;
                }

                // Reset the input timer
                inputTime = 0f;
            }
        }
               

        public void Update(GameTime gameTime)
        {
            
        }

        public virtual void Draw(ref SpriteBatch spriteBatch, ref SpriteFont font)
        {
            // Is there a background image for the menu?
            if (BackgroundImage != null)
                spriteBatch.Draw(BackgroundImage,
                    new Rectangle((int)Position.X, (int)Position.Y, Width, Height),
                    Color.White);


            // Width / 2 uses integer division. With Position.X 100 and Width 620, x is 410, the
            // horizontal middle of the menu.
            float x = Position.X + (Width / 2);
            float y = Position.Y;

            // Write the title if one is given
            if (!string.IsNullOrEmpty(Title))
                spriteBatch.DrawString(font,Title,new Vector2(x,y),Color.White,
                    0, font.MeasureString(Title) / 2,2,SpriteEffects.None,0.5f);

            // Write the menu items
            int count = 0;
            foreach(var menuItem in MenuItems)
            {
                // Set defaults
                Color color = new Color(188, 208, 159);
                float rotation = 0f;
                float scale = 1f;
                Texture2D markerImage = null;

                // Check selection
                if (count == selectedMenuIndex)
                {
                    // The selected label is drawn at twice the normal size.
                    scale = scale * 2;
                    color = new Color(231, 244, 218);

                    // Are we using a marker image?
                    if (MarkerImage != null)
                    {
                        markerImage = MarkerImage;
                    }
                }

                

                // Draw the string centered
                if (Centered) {
                    // Using half the measured string as the origin places the label's center at
                    // (x, y).
                    spriteBatch.DrawString(font, menuItem.Key,
                         new Vector2(x, y), color, MathHelper.ToRadians(rotation),
                            font.MeasureString(menuItem.Key) / 2, scale, SpriteEffects.None,
                            0.5f);
                } else {
                    // Without centering, (x, y) is the label's top-left corner.
                    spriteBatch.DrawString(font, menuItem.Key,
                        new Vector2(x, y), color);
                }

                // Is there a selection indicator?
                if (markerImage != null)
                {
                    // Draw selection indicator
                    Vector2 selectionPosition = new Vector2(x - (MarkerImage.Width / 2) + 10,
                        y - (MarkerImage.Height / 2));

                    // Offset
                    if (Centered) {
                        // Moves the marker left by half the label's width plus one marker width.
                        // With a marker 8 pixels wide and a label 100 pixels wide, X is x - 4 + 10
                        // - 58, which is x - 52.
                        selectionPosition.X -= ((int)(font.MeasureString(menuItem.Key).Length() / 2) + 
                            MarkerImage.Width);
                    }
                    else {
                        // Moves the marker left by four marker widths plus 24 pixels. With a
                        // marker 8 pixels wide, X is x - 4 + 10 - 56, which is x - 50.
                        selectionPosition.X -= (((MarkerImage.Width * 4) + 24));
                    }
                       
                    
                    // Draw
                    spriteBatch.Draw(markerImage,
                        new Rectangle((int)selectionPosition.X, (int)selectionPosition.Y,
                            MarkerImage.Height * 4,
                            MarkerImage.Width * 4), Color.White);
                }

                // Each row is placed 35 pixels below the previous one, whatever the label's scale.
                y += 35;
                count++;
            }
        }
    }

    /// <summary>
    /// The callback type stored for each menu entry; it takes no arguments and is run when that
    /// entry is chosen.
    /// </summary>
    public delegate void InvokeMenuItem();
}
