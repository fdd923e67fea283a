/*
 * Entry point: creates one Game1, runs it, and disposes it once Run returns.
 */
namespace evsavia
{
    public static class Program
    {
        public static void Main()
        {
            using (var game = new Game1())
            {
                game.Run();
            }
        }
    }
}
