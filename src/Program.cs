/*
 * Entry point: runs the game loop, then disposes the game once Run returns.
 */
namespace DunjaxXNA
{
    static class Program
    {
        static void Main(string[] args)
        {
            using(var g = new XnaGame())
            {
                g.Run();
            }
        }

    }
}
