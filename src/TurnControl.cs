/*
 * Runs the computer side of a user-versus-computer game by checking the board's move counter every
 * frame: an even counter means the player moves, an odd one the computer. Setting PlayerTurn to
 * false starts one asynchronous computer move, and the label is dimmed during the player's turn.
 * The node removes itself in other game modes.
 */
using Godot;
using Godot.Collections;
using System;
using System.Threading.Tasks;

public partial class TurnControl : Godot.Control
{
	[Export] public Godot.Label ComputerTurnLabel { get; set; }
	/// <summary>
	/// Starts false without running the setter, so the first even counter only hands the turn to
	/// the player and starts no computer move.
	/// </summary>
	private bool playerTurn = false;
	private InGameAlertLabel InGameAlert;

	public bool PlayerTurn
	{
		get => playerTurn;
		set
		{
			playerTurn = value;
			if (value)
			{
				ComputerTurnLabel.Modulate = Colors.Gray;
			}
			else
			{
				Board.thinking = true;
				ComputerTurnLabel.Modulate = Colors.White;
				// Not awaited, so the frame goes on while the move is computed.
				_ = ComputerPlayerPlayOnce();
			}
		}
	}

	public void SetPlayerTurn()
	{
		PlayerTurn = true;
	}

	public Board Board { get; set; }

	public override void _Ready()
	{
		Board = GetParent().GetParent().GetNode<Board>("Board");
		if (GameModeManager.Instance.Type != GameModeManager.GameType.UserComputer)
		{
			QueueFree();
		}
		else
		{
			ComputerTurnLabel.Modulate = Colors.Gray;
		}
	}

	public override void _Process(double delta)
	{
		// Check if it is the player's turn
		if (Board.Counter % 2 == 0 && !PlayerTurn)
		{
			PlayerTurn = true;
			Board.thinking = false;
			if (Board != null && Board.lastHovered != null)
			{
				Board.lastHovered.OnMouseEntered();
			}
		}
		// Check if it is the computer's turn
		else if (Board.Counter % 2 == 1 && PlayerTurn)
		{
			PlayerTurn = false;
			Board.thinking = true;
		}
	}

	public async Task ComputerPlayerPlayOnce()
	{
		InGameAlert = GetParent().GetParent().GetNode<InGameAlertLabel>("InGameAlertLabel");
		await Task.Delay(500);
		try
		{
			if (await Board.ComputeNextMove())
			{
				GD.Print("Computer move successful");
			}
			else
			{
				GD.Print("Computer move failed");
				InGameAlert.DisplayAlert("No Solution Found, Rollback.");
				// The player's last move left no solution: undoing it gives the turn back.
				Board.RollbackHandler(Board.Counter);
			}
		}
		catch (Exception e)
		{
			// An exception shows the alert, but no rollback runs.
			GD.Print(e);
			GD.Print("Computer move failed");
			InGameAlert.DisplayAlert("No Solution Found, Rollback.");
		}
	}
}
