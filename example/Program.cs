// The console host: stands in for the engine's window and main loop. It starts the game as
// project.godot would, reads one command a line and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Godot;

// Start only queues the main scene; this first Process switches to it, so CurrentScene exists
// before the first print.
var tree = new SceneTree();
Scenes.Start(tree);
tree.Process(1 / 60.0);
PrintScreen();

string line;
while ((line = Console.ReadLine()) != null)
{
	// Three parts at most, so "type NAME TEXT" keeps the spaces in TEXT: "type EmailTextbox a b"
	// gives "a b".
	var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
	switch (words.FirstOrDefault())
	{
		case "wait" when words.Length == 2:
			// Seconds times 60 gives frames: "wait 2.5" runs 150, and the invariant culture always
			// reads the dot as a decimal point.
			RunFrames(double.Parse(words[1], CultureInfo.InvariantCulture) * 60);
			break;
		case "click" when words.Length == 3:
			var square = Find<Board>(tree.CurrentScene).GetSquareByRowCol(int.Parse(words[1]), int.Parse(words[2]));
			// Enter, left press and leave, in the order a real click sends them; one frame then
			// runs whatever the click queued.
			square.EmitSignal("mouse_entered");
			square.EmitSignal("gui_input", new InputEventMouseButton { Pressed = true, ButtonIndex = MouseButton.Left });
			square.EmitSignal("mouse_exited");
			RunFrames(1);
			break;
		case "type" when words.Length >= 2:
			// A missing TEXT empties the box.
			Find<TextEdit>(tree.CurrentScene, words[1]).Text = words.Length == 3 ? words[2] : "";
			break;
		case "press" when words.Length == 2:
			Find<Button>(tree.CurrentScene, words[1]).EmitSignal("pressed");
			RunFrames(1);
			break;
		default:
			Console.WriteLine("commands: wait SECONDS | click ROW COL | type NAME TEXT | press NAME");
			break;
	}
	PrintScreen();
}

// Frames in real time, 60 a second.
void RunFrames(double frames)
{
	var clock = Stopwatch.StartNew();
	// Fractional counts round down: 2.5 runs two frames.
	for (int frame = 1; frame <= frames; frame++)
	{
		tree.Process(1 / 60.0);
		// Frame n is due n/60 s after the start, and the loop sleeps only when it is early: frame
		// 30, due at 0.5 s, sleeps 0.2 s if 0.3 s have passed.
		var ahead = frame / 60.0 - clock.Elapsed.TotalSeconds;
		if (ahead > 0)
		{
			Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
	}
}

static IEnumerable<Node> InTreeOrder(Node node) => node.GetChildren().SelectMany(InTreeOrder).Prepend(node);

// The first match in tree order; it throws when nothing matches.
static T Find<T>(Node scene, string name = null) where T : Node =>
	InTreeOrder(scene).OfType<T>().First(node => name == null || node.Name == name);

void PrintScreen()
{
	var scene = tree.CurrentScene;
	Console.WriteLine("=== " + scene.Name);
	foreach (var label in InTreeOrder(scene).OfType<Label>().Where(label => label.Visible && label.GetParent() is not Square))
	{
		var lit = label.Name == "ComputerTurnLabel" && label.Modulate == Colors.White ? " (lit)" : "";
		Console.WriteLine($"{label.Name}: {label.Text}{lit}");
	}
	var board = InTreeOrder(scene).OfType<Board>().FirstOrDefault();
	for (int row = 0; board != null && row < 7; row++)
	{
		// Each cell is three characters wide and shows the square's number, or else + for allowed,
		// # for disallowed and . otherwise.
		Console.WriteLine(string.Concat(Enumerable.Range(0, 7).Select(col => board.GetSquareByRowCol(row, col)).Select(square =>
			(square.Value != 0 ? square.Value.ToString() : square.State switch
			{
				Square.SquareState.Allowed => "+",
				Square.SquareState.Disallowed => "#",
				_ => "."
			}).PadLeft(3))));
	}
	var animation = InTreeOrder(scene).OfType<AnimationPlayer>().FirstOrDefault()?.CurrentAnimation;
	if (!string.IsNullOrEmpty(animation))
	{
		Console.WriteLine("animation: " + animation);
	}
}
