/*
 * Checks single board rules on a fresh solo game: clicks that must be ignored, the squares level 2
 * and level 3 allow, rollback of a move, and the computer's rollback when it has no move. Some
 * tests clear the allowed squares and switch levels by hand first, so that only the marking call
 * under test sets any.
 */
using System.Linq;
using Godot;
using Xunit;

public class RuleTests
{
	[Fact]
	public void ClicksThatAreNotLegalMovesChangeNothing()
	{
		var player = new Player();
		var board = player.StartGame("UserButton");
		var allowed = board.AllowedSquares[0];
		var blank = board.Grid.Cast<Square>().First(square => square.State == Square.SquareState.Blank);

		// A blank square, a ring corner that level 1 never allows, a right click, and a left click
		// during the computer's turn.
		Player.Click(blank);
		Player.Click(board.Grid[0, 0]);
		Player.Click(allowed, MouseButton.Right);
		Board.thinking = true;
		Player.Click(allowed);

		// Counter is still 2, so none of the four clicks placed a number.
		Assert.Equal(2, board.Counter);
		Assert.Equal(0, allowed.Value + blank.Value);
		Assert.Equal(Square.SquareState.Allowed, allowed.State);
	}

	[Theory]
	[InlineData(2, 2, "0,0 0,2 2,0 2,6 6,2 6,6")]
	[InlineData(2, 4, "0,4 0,6 2,0 2,6 6,0 6,4")]
	[InlineData(1, 3, "0,3 1,0 1,6 6,3")]
	public void Level2MarksTheRingEndsOfTheSquaresLinesAndCornersOnlyFromDiagonals(int row, int col, string expected)
	{
		var player = new Player();
		var board = player.StartGame("UserButton");
		board.ClearAllowedSquare();
		board.SetLevel2();

		board.MarkOutermostSquaresAsAllowed(board.Grid[row, col]);
		Assert.Equal(expected, string.Join(" ", Player.Allowed(board).Select(cell => $"{cell.Item1},{cell.Item2}")));
	}

	[Fact]
	public void Level3MarksNeighboursOfTheLastSquareOnItsRingSquaresLine()
	{
		var player = new Player();
		var board = player.StartGame("UserButton");
		board.ClearAllowedSquare();
		board.SetLevel2();
		board.SetLevel3();
		var (row, col) = board.FirstCell;
		// A ring square in FirstCell's column; from FirstCell (3,2) that is (0,2), and the cells
		// allowed are (2,2) and (4,2).
		board.Level2Record.Add(board.Grid[0, col]);

		board.MarkSquaresAsAllowedLevel3(0);
		Assert.Equal(new[] { (row - 1, col), (row + 1, col) }, Player.Allowed(board));
	}

	[Fact]
	public void RollbackUndoesTheLastMove()
	{
		var player = new Player();
		var board = player.StartGame("UserButton");
		var first = board.AllowedSquares[0];
		Player.Click(first);
		var allowedAfterFirst = Player.Allowed(board);
		var second = board.AllowedSquares[0];
		Player.Click(second);

		// Undoing the second move puts Counter and Step back to 3 and restores the allowed squares
		// from after the first move.
		board.RollbackHandler(board.Counter);
		Assert.Equal(3, board.Counter);
		Assert.Equal(3, board.Step);
		Assert.Equal(new[] { board.Grid[board.FirstCell.Item1, board.FirstCell.Item2], first }, board.Level1Record);
		Assert.Equal(0, second.Value);
		Assert.Equal(allowedAfterFirst, Player.Allowed(board));
		Assert.All(board.AllowedSquares, square => Assert.Equal(Square.SquareState.Allowed, square.State));
	}

	[Fact]
	public void ComputerWithNoMoveShowsTheRollbackAlertForThreeSecondsAndUndoesThePlayersMove()
	{
		var player = new Player();
		var board = player.StartGame("UserComputerButton");
		var alert = player.Find<Label>("InGameAlertLabel");
		var clicked = board.AllowedSquares[0];
		clicked.EmitSignal("mouse_entered");
		Player.Click(clicked);
		// With nothing allowed, the computer finds no move.
		board.ClearAllowedSquare();

		player.RunUntil(() => alert.Visible, 30);
		Assert.Equal("No Solution Found, Rollback.", alert.Text);
		player.Tree.Process(1 / 60.0);
		Assert.False(Board.thinking);
		Assert.Equal(2, board.Counter);
		Assert.Equal(Square.SquareState.Allowed, clicked.State);
		// The cursor never left the clicked square, so it is brightened again.
		Assert.NotEqual(clicked.OriginalColor, clicked.Color);
		// The alert stays up through the next two seconds and is hidden by the third.
		player.Seconds(2);
		Assert.True(alert.Visible);
		player.Seconds(1);
		Assert.False(alert.Visible);
	}
}
