namespace NumberGame.Global
{
	/// <summary>
	/// Created by Ai; nothing reads from it yet.
	/// </summary>
	public class Level1
	{
	}
}
