/*
 * Checks title-screen pieces that need no running stage: what the first frame loaded, Menu
 * navigation, cutscene paging, the credits returning to the title, and the SystemMessage panel
 * animation. The constructor does not call StartGame, so these tests see the fixture game in the
 * state earlier tests left it. Private statics are read by reflection through
 * GameFixture.StaticField.
 */
using System.Collections.Generic;
using GameEngine;
using GameEngine.Cutscenes;
using GameEngine.Enemies;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace RadRaygun.Tests
{
    [Collection("Game")]
    public class TitleTests
    {
        readonly GameFixture fixture;

        public TitleTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void FirstFrameLoadsTheSoundsThePlayerAndTheLevelsForm()
        {
            // The first frame filled EnemySounds with these three names, created a player, enabled
            // WASHINGTONDC and built the four-item pause menu.
            Assert.Equal(new[] { "menuChange", "menuSelect", "explosion" }, EnemyHandler.EnemySounds.Keys);
            Assert.NotNull(GameManager.player);
            Assert.True(GameManager.PauseMenuLevelsForm.IsControlEnabled("WASHINGTONDC"));
            Assert.Equal(new[] { "STAGE SELECT", "SAVE", "LOAD", "QUIT" }, GameManager.PauseMenu.MenuItems.Keys);
        }

        [Fact]
        public void MenuWrapsAroundAndEnterInvokesTheSelectedItem()
        {
            string invoked = null;
            Menu menu = new Menu();
            foreach (string item in new[] { "GAME START", "CREDITS", "QUIT" })
                menu.MenuItems.Add(item, () => { invoked = item; });
            var none = new KeyboardState();

            // Each call pairs an empty keyboard with a held key, so every key counts as new. Up
            // from the first item wraps to the last, and Down from the last wraps to the first.
            menu.HandleInput(none, new KeyboardState(Keys.Up), new GamePadState(), new GamePadState(), GameFixture.Time(200));
            Assert.Equal("QUIT", menu.GetSelectedMenuKey());
            menu.HandleInput(none, new KeyboardState(Keys.Down), new GamePadState(), new GamePadState(), GameFixture.Time(200));
            Assert.Equal("GAME START", menu.GetSelectedMenuKey());
            menu.HandleInput(none, new KeyboardState(Keys.Down), new GamePadState(), new GamePadState(), GameFixture.Time(200));
            // Down moves to CREDITS, and Enter invokes its action.
            menu.HandleInput(none, new KeyboardState(Keys.Enter), new GamePadState(), new GamePadState(), GameFixture.Time(200));
            Assert.Equal("CREDITS", invoked);
        }

        [Fact]
        public void CutscenePagesTurnAfterAWhileOrOnEnterAndEnd()
        {
            var none = new KeyboardState();
            var enter = new KeyboardState(Keys.Enter);
            CutsceneManager.Initialize("prologue");

            // Enter turns a page only after it has shown a moment
            CutsceneManager.Update(none, enter, new GamePadState(), new GamePadState(), GameFixture.Time(100));
            // After 100 ms, Enter is ignored and the page stays 0; by 600 ms, Enter turns it to
            // page 1.
            Assert.Equal(0, GameFixture.StaticField(typeof(CutsceneManager), "page"));
            CutsceneManager.Update(none, enter, new GamePadState(), new GamePadState(), GameFixture.Time(500));
            Assert.Equal(1, GameFixture.StaticField(typeof(CutsceneManager), "page"));

            // Twenty-four idle updates of 500 ms finish the cutscene without input; it is not done
            // before the last of them.
            for (int i = 0; i < 3 * 8; i++)
            {
                Assert.False(CutsceneManager.CutsceneIsDone);
                CutsceneManager.Update(none, none, new GamePadState(), new GamePadState(), GameFixture.Time(500));
            }
            Assert.True(CutsceneManager.CutsceneIsDone);

            CutsceneManager.Unload();
            // After Unload the cutscene counts as done, and an Enter update leaves it so.
            CutsceneManager.Update(none, enter, new GamePadState(), new GamePadState(), GameFixture.Time(500));
            Assert.True(CutsceneManager.CutsceneIsDone);
        }

        [Fact]
        public void CreditsScrolledOffReturnToTheTitleAndReadTheOptionsFile()
        {
            // An empty button map and muted sound, which the end of the credits must reload from
            // the options file.
            GameManager.player.AssignableButtons = new Dictionary<string, Buttons>();
            GameManager.player.SoundsMuted = true;
            ((Menu)fixture.Field("mainMenu")).MenuItems["CREDITS"]();
            Assert.Equal("Credits", fixture.Field("CurrentScreen").ToString());

            // Scrolling the credits far off the top makes the next frame end them.
            fixture.SetField("CreditsY", -10000);
            fixture.Game.RunOneFrame();

            Assert.Equal("Title", fixture.Field("CurrentScreen").ToString());
            Assert.True(GameManager.player.WatchedCredits);
            // These values come from the options file: A for Jump, X for Shoot, and not muted, so
            // the master volume is back at 1.
            Assert.Equal(Buttons.A, GameManager.player.AssignableButtons["Jump"]);
            Assert.Equal(Buttons.X, GameManager.player.AssignableButtons["Shoot"]);
            Assert.False(GameManager.player.SoundsMuted);
            Assert.Equal(1f, SoundEffect.MasterVolume);
        }

        [Fact]
        public void SystemMessageSlidesInShowsAndSlidesOut()
        {
            // Six 25 ms updates slide the panel up to 600, where it shows. Four 500 ms updates and
            // six more 25 ms ones slide it back to 720, the screen height, and empty State.
            SystemMessage.SetMessage("Game Saved");
            for (int i = 0; i < 6; i++)
                SystemMessage.Update(GameFixture.Time(25));
            Assert.Equal(600, GameFixture.StaticField(typeof(SystemMessage), "PanelY"));
            Assert.Equal("SHOWING", GameFixture.StaticField(typeof(SystemMessage), "State"));

            for (int i = 0; i < 4; i++)
                SystemMessage.Update(GameFixture.Time(500));
            for (int i = 0; i < 6; i++)
                SystemMessage.Update(GameFixture.Time(25));
            Assert.Equal(720, GameFixture.StaticField(typeof(SystemMessage), "PanelY"));
            Assert.Equal(string.Empty, GameFixture.StaticField(typeof(SystemMessage), "State"));
        }
    }
}
