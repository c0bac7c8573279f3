// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox Live sign-in and marketplace), which MonoGame
// does not have. Nobody is ever signed in and the game always runs as a trial (unpaid): only a test may
// set IsTrialMode.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    public class SignedInGamer
    {
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public static class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public static class Guide
    {
        public static bool IsTrialMode { get; internal set; } = true;

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("The marketplace is not available.");
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("Sign-in is not available: nobody is signed in.");
        }
    }
}
