/*
 * Reads a stage map into a dictionary of tiles keyed by grid point, and records the player and
 * boss start cells and the map size in tiles; GameManager and BossHandler read these static
 * fields. Tile turns a grid point into pixel bounds with GameManager's tile sizes and steps a
 * hazard's two-frame animation.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace GameEngine
{
    /// <summary>
    /// The current stage's map. A map is a text file in Content/Maps, one character a tile:
    /// '#' ground, '^' hazard, 'P' player start, 'B' boss start, anything else empty.
    /// </summary>
    public static class MapHandler
    {
        public static string MapName;
        /// <summary>
        /// Holds only ground and hazard cells; empty cells have no entry.
        /// </summary>
        public static Dictionary<Point, Tile> MapTiles;
        public static Texture2D TitleBar;
        public static Texture2D StageTitle;
        public static Song ThemeSong;
        public static Color Hue = Color.White;

        /// <summary>
        /// A map with no P or B keeps the previous value, and with several the last in reading
        /// order wins.
        /// </summary>
        public static Point PlayerStart;
        public static Point BossStart;

        /// <summary>
        /// Size of the map in tiles
        /// </summary>
        public static int Width;
        public static int Height;

        public static void LoadMap(string name)
        {
            MapTiles = new Dictionary<Point, Tile>();
            string[] rows;
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream("Content/Maps/" + name + ".txt")))
                rows = reader.ReadToEnd().Replace("\r", "").TrimEnd('\n').Split('\n');

            // TrimEnd stops final line ends from adding empty rows, but blank rows inside the map
            // still count in Height.
            Height = rows.Length;
            Width = 0;
            for (int y = 0; y < rows.Length; y++)
            {
                // Width is the longest row, so rows may differ in length: rows of 10, 40 and 25
                // characters give 40.
                Width = System.Math.Max(Width, rows[y].Length);
                for (int x = 0; x < rows[y].Length; x++)
                {
                    Point position = new Point(x, y);
                    char c = rows[y][x];
                    if (c == '#' || c == '^')
                        MapTiles.Add(position, new Tile(position, c == '^'));
                    else if (c == 'P')
                        PlayerStart = position;
                    else if (c == 'B')
                        BossStart = position;
                }
            }
        }

        public static Tile TileAt(int x, int y)
        {
            Tile tile = null;
            // Gives null for an empty cell, a point off the map or no map loaded.
            if (MapTiles != null)
                MapTiles.TryGetValue(new Point(x, y), out tile);
            return tile;
        }
    }

    public class Tile
    {
        public Point Position;
        public bool Solid;
        public bool Hazard;

        /// <summary>
        /// Animation frame of a hazard tile
        /// </summary>
        public int Frame = 0;
        private int frameTime = 0;
        private int frameTimeTotal = 200;
        private int frameCount = 2;

        public Tile(Point position, bool hazard)
        {
            Position = position;
            Hazard = hazard;
            // Hazards are not solid; ground is.
            Solid = !hazard;
        }

        public Rectangle Bounds
        {
            get
            {
                // Tile (3, 2) with 64-pixel tiles starts at (192, 128) and is 64 by 64.
                return new Rectangle(Position.X * GameManager.TileWidth, Position.Y * GameManager.TileHeight,
                    GameManager.TileWidth, GameManager.TileHeight);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (!Hazard)
                return;

            frameTime += gameTime.ElapsedGameTime.Milliseconds;
            // The surplus past 200 ms is dropped, so each frame lasts at least 200 ms; Frame
            // cycles 0, 1, 0, 1.
            if (frameTime >= frameTimeTotal)
            {
                frameTime = 0;
                Frame = (Frame + 1) % frameCount;
            }
        }
    }
}
