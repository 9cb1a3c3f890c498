/// <summary>
/// Stands in for the Unity player: loads the game's scene and turns typed commands into taps.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Commands.Start();
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                System.Console.WriteLine("> " + line.Trim());
            }
            string output = Commands.Run(line);
            if (output.Length > 0)
            {
                System.Console.WriteLine(output);
            }
        }
    }
}
