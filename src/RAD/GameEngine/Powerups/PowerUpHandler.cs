/*
 * Holds power-up sounds by name; GameManager.PreInitialize loads the ExtraLife entry.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace GameEngine.Powerups
{
    public static class PowerUpHandler
    {
        /// <summary>
        /// Sounds by name: ExtraLife
        /// </summary>
        public static Dictionary<string, SoundEffect> PowerUpSounds = new Dictionary<string, SoundEffect>();
    }
}
