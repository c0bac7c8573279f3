using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace GameEngine.Enemies
{
    public static class EnemyHandler
    {
        /// <summary>
        /// Sounds by name: menuChange, menuSelect, explosion
        /// </summary>
        public static Dictionary<string, SoundEffect> EnemySounds = new Dictionary<string, SoundEffect>();
    }
}
