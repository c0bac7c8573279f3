using System;
using System.IO;
using System.Reflection;
using GameEngine;
using GameEngine.Cutscenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RadRaygun.Tests
{
    /// <summary>
    /// One game for all tests: its first frame loads the content and pre-initializes the engine,
    /// then the engine is initialized as after the logo.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public RadRaygun Game;

        public GameFixture()
        {
            // A fresh folder for each run, so saves from earlier runs can't change results.
            StorageDevice.RootFolder = Path.Combine(Path.GetTempPath(), "RadRaygunTests-" + Guid.NewGuid());
            Game = new RadRaygun();
            Game.RunOneFrame();
            // The tests rely on these sizes: 80-pixel tiles, and a camera that centers with 640,
            // half the 1280 width.
            GameManager.Initialize(Game.GraphicsDevice, Game.Content, 80, 80, 1280, 720, true);
        }

        public object Field(string name)
        {
            // GetField returns null for an unknown name, so a renamed field fails here with
            // NullReferenceException.
            return typeof(RadRaygun).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
        }

        public void SetField(string name, object value)
        {
            typeof(RadRaygun).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Game, value);
        }

        public void SetScreen(string screen)
        {
            // The enum type comes from the field's current value, so the name must be one of its
            // members.
            SetField("CurrentScreen", Enum.Parse(Field("CurrentScreen").GetType(), screen));
        }

        public static object StaticField(Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public static GameTime Time(int milliseconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
        }

        /// <summary>
        /// Runs the engine for a number of 16 ms frames with these keys held
        /// </summary>
        public static void Frames(int count, params Keys[] keys)
        {
            for (int i = 0; i < count; i++)
                GameManager.Update(Time(16), new KeyboardState(keys), new GamePadState());
        }

        /// <summary>
        /// Held for one frame and released for one, so each Press is a fresh key-down for
        /// edge-triggered input.
        /// </summary>
        public static void Press(Keys key)
        {
            Frames(1, key);
            Frames(1);
        }

        /// <summary>
        /// GAME START from the main menu with a new player, past the cutscene
        /// </summary>
        public void StartGame()
        {
            // A new player and levels form, so no progress leaks between tests that share this
            // game.
            GameManager.player = new Player();
            GameManager.PauseMenuLevelsForm = new LevelsForm();
            ((Menu)Field("mainMenu")).MenuItems["GAME START"]();
            SkipCutscene();
        }

        public static void SkipCutscene()
        {
            while (!CutsceneManager.CutsceneIsDone)
            {
                // Waits 640 ms before each Enter, since a page ignores Enter until it has shown
                // for a moment.
                Frames(40);
                Press(Keys.Enter);
            }
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
