namespace RadRaygun
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The game is disposed once Run returns.
            using (RadRaygun game = new RadRaygun())
            {
                game.Run();
            }
        }
    }
}
