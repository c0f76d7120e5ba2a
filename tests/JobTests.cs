/*
 * Plays the game end to end through Player, each test on a fresh scene tree started the way the
 * console host starts it: the loading screen, sign-up, login and logout, picking a mode, solo and
 * computer play, and board snapshots. Accounts stay registered for the whole test run in the
 * static PlayFab dictionary, so each account test signs up its own address; a repeated one is
 * refused.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using Newtonsoft.Json;
using PlayFab;
using Xunit;

public class JobTests
{
	[Fact]
	public void LoadingScreenSpinsThenOpensTheMenu()
	{
		var player = new Player();
		Assert.Equal("Loading", player.Tree.CurrentScene.Name);
		Assert.Equal("Loading...", player.Find<Label>("Label").Text);
		Assert.Equal("Number Game", player.Find<Label>("Label2").Text);

		// Four seconds in all bring the menu; StartGame and OpenLoginPage skip the same four.
		player.Seconds(1);
		Assert.NotEqual(Transform3D.Identity, player.Find<SpinningBoard>("SpinningBoard").Transform);
		player.Seconds(3);
		Assert.Equal("Menue", player.Tree.CurrentScene.Name);
	}

	[Fact]
	public void SignupRegistersOnceAndTheAlertHides()
	{
		var player = new Player();
		player.OpenLoginPage();
		var alert = player.Find<Label>("AuthAlertLabel");

		player.Type("signup@example.com", "secret");
		player.Press("Form/Buttons/SignupButton");
		Assert.True(alert.Visible);
		Assert.Equal("Signup Successfull!", alert.Text);
		player.Seconds(3);
		Assert.False(alert.Visible);

		// A taken address, an empty email and an empty password; the alert must show the same
		// failure text for all three.
		foreach (var (email, password) in new[] { ("signup@example.com", "other"), ("", "secret"), ("new@example.com", "") })
		{
			player.Type(email, password);
			player.Press("Form/Buttons/SignupButton");
			Assert.Equal("Signup Failed: Email address not available.", alert.Text);
		}
	}

	[Fact]
	public void LoginNeedsTheRightPasswordThenOpensTheMenu()
	{
		var player = new Player();
		player.OpenLoginPage();
		player.Type("login@example.com", "secret");
		player.Press("Form/Buttons/SignupButton");

		// A wrong password keeps the login page open and leaves PlayFabUserInfo null; the right
		// one sets it and opens the menu.
		player.Type("login@example.com", "wrong");
		player.Press("Form/Buttons/LoginButton");
		Assert.Equal("Login Failed.", player.Find<Label>("AuthAlertLabel").Text);
		Assert.Equal("LoginSignupPage", player.Tree.CurrentScene.Name);
		Assert.Null(User.Instance.PlayFabUserInfo);

		player.Type("login@example.com", "secret");
		player.Press("Form/Buttons/LoginButton");
		Assert.NotNull(User.Instance.PlayFabUserInfo);
		Assert.Equal("Menue", player.Tree.CurrentScene.Name);
	}

	[Fact]
	public void LogoutForgetsTheCredentialsAndOpensTheLoginPage()
	{
		var player = new Player();
		player.OpenLoginPage();
		player.Type("logout@example.com", "secret");
		player.Press("Form/Buttons/SignupButton");
		player.Press("Form/Buttons/LoginButton");
		Assert.True(PlayFabClientAPI.IsClientLoggedIn());

		player.Press("LogoutButton");
		Assert.False(PlayFabClientAPI.IsClientLoggedIn());
		Assert.Equal("LoginSignupPage", player.Tree.CurrentScene.Name);
	}

	[Theory]
	[InlineData("UserComputerButton", GameModeManager.GameType.UserComputer, true)]
	[InlineData("UserButton", GameModeManager.GameType.User, false)]
	public void ModeButtonSetsTheModeAndOpensTheGame(string button, GameModeManager.GameType type, bool hasTurns)
	{
		var player = new Player();
		player.StartGame(button);
		Assert.Equal("Game", player.Tree.CurrentScene.Name);
		Assert.Equal(type, GameModeManager.Instance.Type);
		// Only the user-versus-computer mode keeps anything under Hud; in solo mode it is empty.
		Assert.Equal(hasTurns, player.Tree.CurrentScene.GetNode<Node>("Hud").GetChildren().Any());
	}

	[Fact]
	public void SoloGameFillsTheInnerBlockThenTheRingThenEnds()
	{
		var player = new Player();
		var board = player.StartGame("UserButton");
		// Level 1 places 1 on FirstCell inside the inner block, rows and columns 1 to 5 of the 7x7
		// grid.
		var first = board.Level1Record[0];
		Assert.Equal(1, first.Value);
		Assert.Equal(board.FirstCell, (first.Row, first.Col));
		Assert.InRange(first.Row, 1, 5);
		Assert.InRange(first.Col, 1, 5);
		Assert.Equal("Level 1", player.Find<Label>("CurrentLevelScene").Text);
		// Allowed are exactly FirstCell's neighbours inside that block: from (1,1) that is (1,2),
		// (2,1) and (2,2).
		var innerNeighbours = from row in Enumerable.Range(1, 5) from col in Enumerable.Range(1, 5)
			where (row, col) != board.FirstCell && System.Math.Abs(row - first.Row) <= 1 && System.Math.Abs(col - first.Col) <= 1
			select (row, col);
		Assert.Equal(innerNeighbours, Player.Allowed(board));
		Assert.All(board.AllowedSquares, square => Assert.Equal(Square.SquareState.Allowed, square.State));

		var path = new List<(int, int)> { board.FirstCell };
		// The 24 moves after FirstCell cover the block; path[1] is the first of them.
		Assert.True(FindPath(path));
		var second = board.Grid[path[1].Item1, path[1].Item2];
		second.EmitSignal("mouse_entered");
		Assert.True(second.Color.R > second.OriginalColor.R);
		second.EmitSignal("mouse_exited");
		Assert.Equal(second.OriginalColor, second.Color);
		Player.Click(second);
		Assert.Equal(2, second.Value);

		foreach (var (row, col) in path.Skip(2))
		{
			Player.Click(board.Grid[row, col]);
		}
		// One frame after the block fills, level 2 has begun and every allowed square lies on the
		// ring, row or column 0 or 6.
		player.Tree.Process(1 / 60.0);
		Assert.Equal("Level 2", player.Find<Label>("CurrentLevelScene").Text);
		Assert.All(board.AllowedSquares, square => Assert.True(square.Row % 6 == 0 || square.Col % 6 == 0));
		Assert.NotEmpty(board.AllowedSquares);

		// The last move of level 3, from a restored snapshot.
		var nearEnd = board.GetProperty();
		// Only Step and Level change before the restore.
		nearEnd["Step"] = 75;
		nearEnd["Level"] = (int)Board.BoardLevel.Level3;
		board.SetProperty(nearEnd);
		Player.Click(board.AllowedSquares[0]);
		// One frame after that click, the game-over animation is playing.
		player.Tree.Process(1 / 60.0);
		Assert.Equal("knock_out", player.Find<AnimationPlayer>("GameOverAnimation").CurrentAnimation);
	}

	/// <summary>
	/// A king's path through the whole inner 5x5 block.
	/// </summary>
	private static bool FindPath(List<(int, int)> path)
	{
		if (path.Count == 25)
		{
			return true;
		}
		var (row, col) = path[^1];
		// Tries the 3x3 cells around the last one, skipping any that lie outside the block or are
		// already used, the last one included.
		foreach (var next in from r in Enumerable.Range(row - 1, 3) from c in Enumerable.Range(col - 1, 3) select (r, c))
		{
			if (next.r >= 1 && next.r <= 5 && next.c >= 1 && next.c <= 5 && !path.Contains(next))
			{
				path.Add(next);
				if (FindPath(path))
				{
					return true;
				}
				path.RemoveAt(path.Count - 1);
			}
		}
		return false;
	}

	[Fact]
	public void ComputerAnswersEachPlayerMove()
	{
		var player = new Player();
		var board = player.StartGame("UserComputerButton");
		var turnLabel = player.Find<Label>("Hud/TurnControl/ComputerTurnLabel");
		Assert.Equal(Colors.Gray, turnLabel.Modulate);

		Player.Click(board.AllowedSquares[0]);
		// One frame after the player's move, the computer is thinking and its label is lit white.
		player.Tree.Process(1 / 60.0);
		Assert.True(Board.thinking);
		Assert.Equal(Colors.White, turnLabel.Modulate);

		// Waits up to 30 real seconds for the computer to place 3; Counter goes from 2 to 4.
		player.RunUntil(() => board.Grid.Cast<Square>().Any(square => square.Value == 3), 30);
		player.Tree.Process(1 / 60.0);
		Assert.False(Board.thinking);
		Assert.Equal(Colors.Gray, turnLabel.Modulate);
		Assert.Equal(4, board.Counter);
	}

	[Fact]
	public void ComputerAloneSolvesAndRevealsAllThreeLevels()
	{
		var player = new Player();
		var board = player.StartGame("ComputerButton");
		// Waits up to 600 real seconds for all 49 squares to be filled, which ends on level 3.
		player.RunUntil(() => board.Grid.Cast<Square>().All(square => square.Value != 0), 600);
		Assert.Equal("Level 3", player.Find<Label>("CurrentLevelScene").Text);
	}

	[Fact]
	public void SnapshotRestoresTheWholeBoard()
	{
		var player = new Player();
		var board = player.StartGame("UserButton");
		var snapshot = board.GetProperty();
		var before = JsonConvert.SerializeObject(snapshot);

		Player.Click(board.AllowedSquares[0]);
		Player.Click(board.AllowedSquares[0]);
		Assert.NotEqual(before, JsonConvert.SerializeObject(board.GetProperty()));

		// Two clicks change the board; restoring the earlier snapshot must give back exactly the
		// same JSON text.
		board.SetProperty(snapshot);
		Assert.Equal(before, JsonConvert.SerializeObject(board.GetProperty()));
	}
}
