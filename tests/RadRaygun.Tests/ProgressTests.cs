/*
 * Covers boss defeats, trial limits, stage select and saving and loading through the shared
 * fixture game. The constructor starts a new game past the cutscene, so every test begins on
 * WASHINGTONDC with a new Player. BeatBoss places the player near the boss and fires two shots at
 * a boss set to die from exactly two hits. The tests then check the Player flags, stage unlocks in
 * PauseMenuLevelsForm, MapHandler and the music. Guide.IsTrialMode is static, so tests that change
 * it set it back to true.
 */
using System.IO;
using GameEngine;
using GameEngine.Bosses;
using GameEngine.Cutscenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace RadRaygun.Tests
{
    [Collection("Game")]
    public class ProgressTests
    {
        readonly GameFixture fixture;

        public ProgressTests(GameFixture fixture)
        {
            this.fixture = fixture;
            // xUnit makes a new class instance per test, so every test restarts from GAME START.
            fixture.StartGame();
        }

        /// <summary>
        /// The player just before the boss, facing it, shoots until it is beaten
        /// </summary>
        static void BeatBoss()
        {
            // Places him 300 px left of the boss, standing on tile row 8 (8 × 80 - 72 = 568) and
            // facing right as FacingLeft defaults to false.
            GameManager.player.Position = new Vector2(BossHandler.Position.X - 300, 8 * 80 - Player.Height);
            // Two frames let the boss activate and its song start.
            GameFixture.Frames(2);
            Assert.True(BossHandler.Active);
            Assert.Same(BossHandler.BossSong, MediaPlayer.Queue.ActiveSong);

            // Two shots at the player's damage bring the boss to exactly zero. Each Press fires
            // one shot, and the 30 frames that follow let it cover the 300 px at 900 px/s.
            BossHandler.HitPoints = GameManager.player.DamagePoints * 2;
            for (int i = 0; i < 2; i++)
            {
                GameFixture.Press(Keys.X);
                GameFixture.Frames(30);
            }
        }

        [Fact]
        public void BeatenBossSetsItsFlagAndLoadsTheNextStageEnabled()
        {
            Player player = GameManager.player;
            // Overlapping the boss costs 4, and invulnerability keeps the second frame from
            // costing more.
            player.Position = BossHandler.Position;
            GameFixture.Frames(2);
            Assert.Equal(player.MaxHitPoints - 4, player.HitPoints);

            BeatBoss();
            // The win unlocks DESERT and loads it at boss stage 1, with a 16 hit point boss and
            // the map's theme, and the game goes on.
            Assert.True(player.KilledMadDonna);
            Assert.True(GameManager.PauseMenuLevelsForm.IsControlEnabled("DESERT"));
            Assert.Equal("DESERT", MapHandler.MapName);
            Assert.Equal(1, BossHandler.Stage);
            Assert.Equal(16, BossHandler.HitPoints);
            Assert.Same(MapHandler.ThemeSong, MediaPlayer.Queue.ActiveSong);
            Assert.False(GameManager.GameIsOver);
        }

        [Fact]
        public void BeatingMedvedWhenPaidEndsTheGameWithTheEndingThenTheCredits()
        {
            // The finally block restores the default so later tests still run as a trial.
            Guide.IsTrialMode = false;
            try
            {
                // Loads MOSCOW directly and forces the Game screen, skipping the stages before it.
                GameManager.LoadStage("MOSCOW");
                fixture.SetScreen("Game");
                BeatBoss();
                Assert.True(GameManager.player.KilledMedved);
                // When paid, beating Medved ends the game and starts the ending cutscene instead
                // of a next stage.
                Assert.True(GameManager.GameIsOver);
                Assert.True(GameManager.ShowingCutscene);
                Assert.False(CutsceneManager.CutsceneIsDone);

                // One game frame still shows the Game screen while the cutscene runs; after it is
                // skipped, the next frame switches to Credits.
                fixture.Game.RunOneFrame();
                Assert.Equal("Game", fixture.Field("CurrentScreen").ToString());
                GameFixture.SkipCutscene();
                Assert.True(GameManager.ShowingCutscene);
                fixture.Game.RunOneFrame();
                Assert.Equal("Credits", fixture.Field("CurrentScreen").ToString());
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void TrialIsOverPastWashingtonDCUnlessPaid()
        {
            // A new player is within the trial, and beating MadDonna alone ends it.
            Assert.False(GameManager.TrialIsOver);
            GameManager.player.KilledMadDonna = true;
            Assert.True(GameManager.TrialIsOver);

            GameManager.player.KilledMadDonna = false;
            // Standing in BERLIN without that flag also ends the trial, and the next game frame
            // switches to BuyNow.
            GameManager.LoadStage("BERLIN");
            Assert.True(GameManager.TrialIsOver);
            fixture.SetScreen("Game");
            fixture.Game.RunOneFrame();
            Assert.Equal("BuyNow", fixture.Field("CurrentScreen").ToString());

            // Paying lifts the limit even in BERLIN.
            Guide.IsTrialMode = false;
            Assert.False(GameManager.TrialIsOver);
            Guide.IsTrialMode = true;
        }

        [Fact]
        public void StageSelectRefusesADisabledStageAndLoadsAnEnabledOne()
        {
            // Escape pauses, and Enter on the pause menu's first item, STAGE SELECT, opens the
            // levels form; waits of 12 frames separate the inputs.
            GameFixture.Press(Keys.Escape);
            GameFixture.Frames(12);
            GameFixture.Press(Keys.Enter);
            Assert.True(GameManager.ShowingLevelsForm);

            GameFixture.Frames(12);
            // On a new game the stage below is still disabled, so Enter leaves the form open and
            // WASHINGTONDC loaded.
            GameFixture.Press(Keys.Down);
            GameFixture.Frames(12);
            GameFixture.Press(Keys.Enter);
            Assert.True(GameManager.ShowingLevelsForm);
            Assert.Equal("WASHINGTONDC", MapHandler.MapName);

            // Escape closes the form back to the game, which stays paused.
            GameFixture.Press(Keys.Escape);
            Assert.False(GameManager.ShowingLevelsForm);
            Assert.True(GameManager.Paused);

            // Once DESERT is enabled, Enter loads it and unpauses.
            GameManager.PauseMenuLevelsForm.EnableControl("DESERT");
            GameManager.ShowingLevelsForm = true;
            GameFixture.Frames(12);
            GameFixture.Press(Keys.Enter);
            Assert.Equal("DESERT", MapHandler.MapName);
            Assert.False(GameManager.Paused);
        }

        [Fact]
        public void SaveThenLoadRestoresAFreshPlayerAndTheStages()
        {
            // The save lives under the fixture's temporary StorageDevice.RootFolder; deleting it
            // first means LOAD finds no save.
            string file = Path.Combine(StorageDevice.RootFolder, "RadRaygun", "RR_RadRaygunSave.xml");
            if (File.Exists(file))
                File.Delete(file);
            // With no file, LOAD leaves the new player's flags unset.
            GameManager.PauseMenu.MenuItems["LOAD"]();
            Assert.False(GameManager.player.KilledMadDonna);

            Player player = GameManager.player;
            player.KilledMadDonna = player.KilledT72 = player.JetPackEnabled = player.ArmorUpgradeEnabled = true;
            player.MaxHitPoints = 24;
            player.EnergyCellCount = 3;
            player.DamagePoints = 2;
            // SAVE writes the file and sets the SystemMessage text.
            GameManager.PauseMenu.MenuItems["SAVE"]();
            Assert.True(File.Exists(file));
            Assert.Equal("Game Saved", GameFixture.StaticField(typeof(SystemMessage), "message"));

            // A new Player and LevelsForm ensure that what follows comes from the file.
            GameManager.player = new Player();
            GameManager.PauseMenuLevelsForm = new LevelsForm();
            GameManager.PauseMenu.MenuItems["LOAD"]();
            Assert.True(GameManager.player.KilledMadDonna && GameManager.player.KilledT72);
            Assert.False(GameManager.player.KilledBerlinWall);
            Assert.True(GameManager.player.JetPackEnabled && GameManager.player.ArmorUpgradeEnabled);
            Assert.Equal(24, GameManager.player.MaxHitPoints);
            Assert.Equal(3, GameManager.player.EnergyCellCount);
            Assert.Equal(2, GameManager.player.DamagePoints);
            // The loaded save also reopens DESERT and BERLIN, but not CHERNOBYL.
            Assert.True(GameManager.PauseMenuLevelsForm.IsControlEnabled("DESERT"));
            Assert.True(GameManager.PauseMenuLevelsForm.IsControlEnabled("BERLIN"));
            Assert.False(GameManager.PauseMenuLevelsForm.IsControlEnabled("CHERNOBYL"));
            Assert.Equal("Game Loaded", GameFixture.StaticField(typeof(SystemMessage), "message"));
        }
    }
}
