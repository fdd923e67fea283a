// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox Live sign-in and store),
// which MonoGame does not provide and which is not rebuilt here. It answers as an unpaid
// trial with no system overlay; only a test's own call may change the trial answer.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode { get; private set; } = true;

        public static bool IsVisible => false;

        // For tests only: nothing in the game calls this.
        internal static void SetTrialModeForTest(bool trial) => IsTrialMode = trial;
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
