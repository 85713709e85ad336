// The Unity player's part: scenes, frame loop, typed commands, screen.
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
