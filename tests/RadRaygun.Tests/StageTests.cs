/*
 * Drives the first stage frame by frame through GameFixture to check landing, jumping, running
 * with the camera, shooting, hazards, energy cells, the movement mods, deaths and lives, pausing
 * and the map file. Every test starts after GAME START with a new player. The tests set Player
 * fields and mod flags directly and then count 16 ms frames, so expected distances follow from
 * Player's speeds times 0.016 s.
 */
using System.Linq;
using GameEngine;
using GameEngine.Cutscenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace RadRaygun.Tests
{
    [Collection("Game")]
    public class StageTests
    {
        readonly GameFixture fixture;
        /// <summary>
        /// 8 × 80 - 72 = 568: the top of tile row 8 minus his height.
        /// </summary>
        const float GroundY = 8 * 80 - Player.Height;

        public StageTests(GameFixture fixture)
        {
            this.fixture = fixture;
            fixture.StartGame();
        }

        [Fact]
        public void GameStartPlaysTheCutsceneThenTheStageWithItsTitleAndTheme()
        {
            ((Menu)fixture.Field("mainMenu")).MenuItems["GAME START"]();
            // Invoking GAME START again shows the cutscene on WASHINGTONDC before play.
            Assert.True(GameManager.ShowingCutscene);
            Assert.False(CutsceneManager.CutsceneIsDone);
            Assert.Equal("WASHINGTONDC", MapHandler.MapName);

            GameFixture.SkipCutscene();
            Assert.False(GameManager.ShowingCutscene);
            // After the cutscene, the stage title shows for a positive time and the stage theme
            // plays.
            Assert.Same(fixture.Field("WashingtonDC_Title"), MapHandler.StageTitle);
            Assert.True((int)GameFixture.StaticField(typeof(GameManager), "stageTitleTime") > 0);
            Assert.Same(fixture.Field("washingtonDC"), MediaPlayer.Queue.ActiveSong);
        }

        [Fact]
        public void PlayerLandsJumpsRunsWithTheCameraAndShoots()
        {
            Player player = GameManager.player;
            // Thirty frames let him fall onto the floor from the start tile.
            GameFixture.Frames(30);
            Assert.True(player.OnGround);
            Assert.Equal(GroundY, player.Position.Y);

            // Press holds Space for one frame. Ten frames later he is over 80 px up, and 80 frames
            // more bring him down.
            GameFixture.Press(Keys.Space);
            GameFixture.Frames(10);
            Assert.True(player.Position.Y < GroundY - 80);
            GameFixture.Frames(80);
            Assert.True(player.OnGround);

            float startX = player.Position.X;
            // 100 frames at 300 × 0.016 = 4.8 px give 480 px. The camera then keeps his centre at
            // half the 1280 px screen, 640 px from its left.
            GameFixture.Frames(100, Keys.Right);
            Assert.Equal(startX + 480, player.Position.X, 1f);
            Assert.Equal((int)player.Position.X + Player.Width / 2 - 640, GameManager.CameraX);

            GameFixture.Press(Keys.X);
            // With no arc mods, one shot goes straight ahead to the right, the way a new player
            // faces.
            Assert.Single(player.Shots);
            Assert.True(player.Shots[0].Velocity.X > 0);
            Assert.Equal(0, player.Shots[0].Velocity.Y);
        }

        [Fact]
        public void HazardsHurtAndAnEnergyCellRefillsHitPointsOnce()
        {
            Player player = GameManager.player;
            // Tile (22, 7) is a hazard, so overlapping it costs 4 on the first frame; the second
            // frame costs nothing because of invulnerability.
            player.Position = new Vector2(22 * 80, GroundY);
            GameFixture.Frames(1);
            Assert.Equal(player.MaxHitPoints - 4, player.HitPoints);
            GameFixture.Frames(1);
            Assert.Equal(player.MaxHitPoints - 4, player.HitPoints);

            player.EnergyCellCount = 1;
            // The cell refills to maximum and is used up.
            GameFixture.Press(Keys.E);
            Assert.Equal(player.MaxHitPoints, player.HitPoints);
            Assert.Equal(0, player.EnergyCellCount);
        }

        [Fact]
        public void DoubleJumpOnlyWithItsMod()
        {
            Player player = GameManager.player;
            // Without the mod, the second press 20 frames into the rise does nothing, so gravity
            // has brought Velocity.Y from -771.2 to about -109.
            GameFixture.Frames(30);
            GameFixture.Press(Keys.Space);
            GameFixture.Frames(20);
            GameFixture.Press(Keys.Space);
            Assert.True(player.Velocity.Y > -300);

            // Eighty frames to land, which also clears usedDoubleJump.
            GameFixture.Frames(80);
            player.DoubleJumpEnabled = true;
            // With the mod, the second press resets Velocity.Y to -800, which is still -742.4 two
            // frames later.
            GameFixture.Press(Keys.Space);
            GameFixture.Frames(20);
            GameFixture.Press(Keys.Space);
            Assert.True(player.Velocity.Y < -700);
        }

        [Fact]
        public void DashSlidesForwardAndDashesBackWhileFacingAhead()
        {
            Player player = GameManager.player;
            player.DashSlideEnabled = player.DashBackEnabled = true;
            GameFixture.Frames(30);

            float x = player.Position.X;
            // The forward slide gives two dash frames of 11.2 px, 22.4 px in all.
            GameFixture.Press(Keys.C);
            Assert.True(player.Position.X > x + 20);

            GameFixture.Frames(20);
            x = player.Position.X;
            // Holding Left while facing right dashes back 11.2 px in one frame, and he keeps
            // facing right.
            GameFixture.Frames(1, Keys.Left, Keys.C);
            Assert.True(player.Position.X < x - 10);
            Assert.False(player.FacingLeft);

            GameFixture.Frames(20);
            // A frame of Left alone turns him left and opens the 150 ms window, so the next Left+C
            // still dashes back and turns him to face right again.
            GameFixture.Frames(1, Keys.Left);
            x = player.Position.X;
            GameFixture.Frames(1, Keys.Left, Keys.C);
            Assert.True(player.Position.X < x - 10);
            Assert.False(player.FacingLeft);
        }

        [Fact]
        public void ShotsAimOnlyWithArcAimAndFallOnlyWithArcShot()
        {
            Player player = GameManager.player;
            GameFixture.Frames(30);
            // Without arc aim, holding Up does not tilt the shot.
            GameFixture.Frames(1, Keys.Up, Keys.X);
            GameFixture.Frames(5);
            Assert.Equal(0, player.Shots[0].Velocity.Y);

            player.ArcAimEnabled = true;
            // Arc aim sends a shot downward at +450 px/s while Down is held.
            GameFixture.Frames(1, Keys.Down, Keys.X);
            Assert.True(player.Shots.Last().Velocity.Y > 0);

            player.ArcShotEnabled = true;
            // An empty frame first lets X count as newly pressed again. Arc shot launches upward,
            // and gravity raises Velocity.Y over the next five frames.
            GameFixture.Frames(1);
            GameFixture.Press(Keys.X);
            Shot shot = player.Shots.Last();
            float launch = shot.Velocity.Y;
            GameFixture.Frames(5);
            Assert.True(shot.Velocity.Y > launch);
        }

        [Fact]
        public void DeathsCostLivesUntilGameOverAndContinueRestartsTheStage()
        {
            Player player = GameManager.player;
            Vector2 start = player.Position;
            player.Position.X += 300;
            // Zero hit points cost a life on the next frame and put him back at the stage start
            // with full hit points.
            player.HitPoints = 0;
            GameFixture.Frames(1);
            Assert.Equal(Player.StartingLives - 1, player.Lives);
            Assert.Equal(player.MaxHitPoints, player.HitPoints);
            Assert.Equal(start.X, player.Position.X);

            // Falling below the stage, 9 × 80 + 1 = 721 px, costs another life.
            player.Position.Y = 9 * 80 + 1;
            GameFixture.Frames(1);
            Assert.Equal(Player.StartingLives - 2, player.Lives);

            // A death at zero lives leaves Lives at -1.
            player.Lives = 0;
            player.HitPoints = 0;
            GameFixture.Frames(2);
            Assert.Equal(-1, player.Lives);

            // CONTINUE from the game over menu restores the starting lives, the start position and
            // the theme song.
            fixture.SetScreen("GameOver");
            ((Menu)fixture.Field("GameOverMenu")).MenuItems["CONTINUE"]();
            Assert.Equal(Player.StartingLives, player.Lives);
            Assert.Equal(start, player.Position);
            Assert.Same(MapHandler.ThemeSong, MediaPlayer.Queue.ActiveSong);
        }

        [Fact]
        public void EscapePausesWithThePauseMenuAndResumes()
        {
            Player player = GameManager.player;
            GameFixture.Frames(30);
            GameFixture.Press(Keys.Escape);
            // While the game is paused, holding Right does not move him; after unpausing, it does.
            Assert.True(GameManager.Paused);
            float x = player.Position.X;
            GameFixture.Frames(10, Keys.Right);
            Assert.Equal(x, player.Position.X);

            GameFixture.Press(Keys.Escape);
            Assert.False(GameManager.Paused);
            GameFixture.Frames(10, Keys.Right);
            Assert.True(player.Position.X > x);
        }

        [Fact]
        public void MapFileGivesTilesAndStartsAndHazardTilesAnimate()
        {
            // The map gives a solid floor at (0, 8), an empty cell at (14, 8), a non-solid hazard
            // at (22, 7), and start points in tile coordinates.
            Assert.True(MapHandler.TileAt(0, 8).Solid);
            Assert.Null(MapHandler.TileAt(14, 8));
            Tile hazard = MapHandler.TileAt(22, 7);
            Assert.True(hazard.Hazard);
            Assert.False(hazard.Solid);
            Assert.Equal(new Point(2, 7), MapHandler.PlayerStart);
            Assert.Equal(new Point(56, 7), MapHandler.BossStart);

            int frame = hazard.Frame;
            // A hazard tile's frame switches between 0 and 1: one 100 ms update leaves it
            // unchanged, and a second flips it.
            hazard.Update(GameFixture.Time(100));
            Assert.Equal(frame, hazard.Frame);
            hazard.Update(GameFixture.Time(100));
            Assert.Equal(1 - frame, hazard.Frame);
        }
    }
}
