using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Godot;
using Xunit;

// The stand-in accounts, the Instance singletons and Board.thinking are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, and plays it as a player would.
/// Make it inside the test method, so that the test's thread is the main thread.
/// </summary>
public class Player
{
	public SceneTree Tree { get; } = new();

	public Player()
	{
		// The solver prints every step it tries, millions of lines from some starts.
		Console.SetOut(TextWriter.Null);
		Scenes.Start(Tree);
		Tree.Process(1 / 60.0);
	}

	public T Find<T>(string path) where T : Node => Tree.CurrentScene.GetNode<T>(path);

	/// <summary>
	/// Frames that each pass one second: for the timers that count delta.
	/// </summary>
	public void Seconds(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Tree.Process(1);
		}
	}

	/// <summary>
	/// Frames in real time until done: for what awaits Task.Delay.
	/// </summary>
	public void RunUntil(Func<bool> done, double seconds)
	{
		var clock = Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < seconds)
		{
			Tree.Process(1 / 60.0);
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	public void Press(string path)
	{
		Find<Button>(path).EmitSignal("pressed");
		Tree.Process(1 / 60.0);
	}

	/// <summary>
	/// Past the loading screen to the menu, then the mode's button; returns the board after its
	/// first frame.
	/// </summary>
	public Board StartGame(string modeButton)
	{
		Seconds(4);
		Press(modeButton);
		Tree.Process(1 / 60.0);
		return Find<Board>("Board");
	}

	public void OpenLoginPage()
	{
		Seconds(4);
		Press("LogoutButton");
	}

	public void Type(string email, string password)
	{
		Find<TextEdit>("Form/EmailTextbox").Text = email;
		Find<TextEdit>("Form/PasswordTextbox").Text = password;
	}

	public static void Click(Square square, MouseButton button = MouseButton.Left) =>
		square.EmitSignal("gui_input", new InputEventMouseButton { Pressed = true, ButtonIndex = button });

	public static (int, int)[] Allowed(Board board) =>
		board.AllowedSquares.Select(square => (square.Row, square.Col)).OrderBy(cell => cell).ToArray();
}
