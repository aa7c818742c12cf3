namespace BrariRa.Go
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (GoGame game = new GoGame())
            {
                game.Run();
            }
        }
    }
#endif
}
