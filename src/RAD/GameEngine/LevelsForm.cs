/*
 * Builds a stage-select menu with one item per entry of GameManager.Stages, each loading that
 * stage, and keeps the set of unlocked names. Choosing a locked item does nothing, and Draw prints
 * LOCKED beside it. Only WASHINGTONDC starts unlocked; BossHandler unlocks each next stage when a
 * boss falls.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameEngine
{
    /// <summary>
    /// The pause menu's stage select: one control a stage, only enabled stages can be chosen
    /// </summary>
    public class LevelsForm : RadRaygun.Menu
    {
        private HashSet<string> enabledControls = new HashSet<string> { "WASHINGTONDC" };

        public LevelsForm()
        {
            Position = new Vector2(490, 220);
            Width = 300;
            Centered = false;
            foreach (string stage in GameManager.Stages)
            {
                string name = stage;
                // The key is the stage name, which both the action and the unlock check use.
                MenuItems.Add(name, () => { GameManager.LoadStage(name); });
            }
        }

        public void EnableControl(string name)
        {
            enabledControls.Add(name);
        }

        public bool IsControlEnabled(string name)
        {
            return enabledControls.Contains(name);
        }

        public override void InvokeSelectedItem()
        {
            // Selecting a locked item is ignored.
            if (IsControlEnabled(GetSelectedMenuKey()))
                base.InvokeSelectedItem();
        }

        public override void Draw(ref SpriteBatch spriteBatch, ref SpriteFont font)
        {
            base.Draw(ref spriteBatch, ref font);

            float y = Position.Y;
            // Steps 35 pixels per item in key order to put LOCKED on the row of each locked item.
            foreach (string name in MenuItems.Keys)
            {
                if (!IsControlEnabled(name))
                    spriteBatch.DrawString(font, "LOCKED", new Vector2(Position.X + Width + 60, y), new Color(113, 138, 80));
                y += 35;
            }
        }
    }
}
