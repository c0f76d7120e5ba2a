/*
 * Runs a three-level number-placement puzzle on a 7x7 grid of Square nodes. Level 1 numbers the 25
 * inner squares from a random start, each move adjacent to the last. Level 2 numbers the 24 frame
 * squares, each in line with the Level 1 square of the same number. Level 3 renumbers the inner
 * squares, each move adjacent to the last and on the line through the matching Level 2 square.
 * _Process polls Step to switch levels, clicks flow through OnSquareClicked, PlaceMove and
 * MarkNextMove, and computer mode runs a backtracking search over the same methods and the shared
 * AllowedSquares list.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public partial class Board : BoxContainer
{
	/// <summary>
	/// PlaceSquare gives the very first placed square value 1 and then clears this flag, so every
	/// later placement takes Counter instead.
	/// </summary>
	public bool FirstLoad { get; set; } = true;
	/// <summary>
	/// Each coordinate comes from Random.Next(1, 6), so it falls in 1..5 and the start is never on
	/// the frame.
	/// </summary>
	public (int, int) FirstCell { get; set; }
	public DateTime startTime;
	
	/// <summary>
	/// Indexed [row, col] and filled by InitializeBoard from the child containers, so Grid and
	/// GetSquare/GetSquareByRowCol return the same Square nodes.
	/// </summary>
	public Square[,] Grid { get; set; } = new Square[GridSize, GridSize];
	public Square ClickedSquare { get; set; }
	/// <summary>
	/// Counts placements across all levels: the level 1 branch in _Process moves it from 1 to 2,
	/// and 24 clicks bring it to 26; each later level adds 25 more (one when the level starts, 24
	/// clicks), giving the 26, 51 and 76 thresholds.
	/// </summary>
	public int Step { get; set; }
	/// <summary>
	/// The value written into the next placed square; PlaceMove raises it after the value is
	/// written, and ResetCounter puts it back to 2 because value 1 is always the level's starting
	/// square.
	/// </summary>
	public int Counter { get; set; }
	/// <summary>
	/// Every square currently in the Allowed state; the marking methods append to it and
	/// ClearAllowedSquare turns them back to Blank and empties it.
	/// </summary>
	public List<Square> AllowedSquares { get; set; } = new List<Square>();
	/// <summary>
	/// Squares in placement order, so index 0 holds the value-1 start and index k holds the square
	/// numbered k+1.
	/// </summary>
	public List<Square> Level1Record { get; set; } = new List<Square>();
	/// <summary>
	/// SetLevel2 and SetLevel3 seed these records with Level1Record[0], so index k in every record
	/// refers to the square numbered k+1.
	/// </summary>
	public List<Square> Level2Record { get; set; } = new List<Square>();
	public List<Square> Level3Record { get; set; } = new List<Square>();
	
	/// <summary>
	/// A 7x7 board splits into a 24-square frame and a 5x5 inner area of 25 squares.
	/// </summary>
	private const int GridSize = 7;

	[Export] public AnimationPlayer gameOverAnimation;
	[Export] private CurrentLevelScene currentLevelScene;
	
	public static bool thinking = false;
	public static Square lastHovered;
	private BoardLevel _level;
	
	[JsonConverter(typeof(StringEnumConverter))]
    public enum BoardLevel
	{
		Level0,
		Level1,
		Level2,
		Level3
	}

	/// <summary>
	/// Read-only here; SetLevel1/2/3, IncrementLevel, InitializeBoard and SetProperty are what
	/// change it.
	/// </summary>
	public BoardLevel Level
	{
		get => _level;
	}

	// At the start of the game, Board ready is automatically called
	public override void _Ready()
	{ 
		GD.Print("Board Ready");
		InitializeBoard();
		thinking = false;
	}

	// Control the level of the game
	// When board ready is called, Step set to 1, which means Level 1 is ready and draw the first 2 of level 1
	// When Step reaches 26, Level 1 is finished and Level 2 starts
	// When Step reaches 51, Level 2 is finished and Level 3 starts
	// When Step reaches 76, Level 3 is finished and the game is over
	public override void _Process(double delta)
	{
		// InitializeBoard sets Step to 1; incrementing it inside this branch makes the branch run
		// only once.
		if (Step == 1)
		{
			startTime = DateTime.Now;
			GD.Print("Level 1");
			SetLevel1();
			currentLevelScene.ShowLevel((int)_level);

			IncrementSteps();
			ResetCounter();
			// The start square's 3x3 neighbourhood becomes the first set of legal moves.
			MarkSurroundingSquaresAsAllowed(Level1Record[0]);
			if (GameModeManager.Instance.Type == GameModeManager.GameType.Computer)
			{
				_ = ComputerMode();
			}
		}
		else if (Step == 26)
		{
			GD.Print("Level 2");
			SetLevel2();
			currentLevelScene.ShowLevel((int)_level);
			
			IncrementSteps();
			ResetCounter();
			// Counter is 2 after the reset, so this reads Level1Record[1], the square numbered 2:
			// the Level 2 square numbered 2 must lie on the frame in line with it.
			MarkOutermostSquaresAsAllowed(Level1Record[Counter - 1]);
		}
		else if (Step == 51)
		{
			GD.Print("Level 3");
			SetLevel3();
			currentLevelScene.ShowLevel((int)_level);
			
			IncrementSteps();
			ResetCounter();
			// Counter - 2 is 0, so moves are the neighbours of the start square that lie on the
			// line through Level2Record[1].
			MarkSquaresAsAllowedLevel3(Counter - 2);
		}
		else if (Step == 76)
		{
			GD.Print("Game Over");
			// Moving Step past 76 keeps the game-over animation from replaying on every frame.
			Step++;
			gameOverAnimation.Play("knock_out");
		}
		
	}

	/// <summary>
	/// Depth-first backtracking: it places each allowed square in turn, marks the next legal moves,
	/// recurses with the next value, and undoes the move through RollbackHandler when that branch
	/// fails. It succeeds once nextCounter passes maxCounter; with 3 and 26 that is 24 placements.
	/// Its only await is the recursive call, so it finishes without yielding.
	/// </summary>
	private async Task<bool> ComputeGame(List<Square> record, int nextCounter, int maxCounter)
	{
		if (nextCounter > maxCounter)
		{
			GD.Print("Solution found! Level" + Level);
			return true;
		}

		GD.Print($"Current Counter: {nextCounter}, Allowed Squares: {AllowedSquares.Count}");

		// A snapshot is needed because PlaceMove empties AllowedSquares and MarkNextMove refills
		// it while the loop is still running.
		foreach (var allowedSquare in AllowedSquares.ToList())
		{
			PlaceMove(allowedSquare);
			MarkNextMove(nextCounter);

			if (await ComputeGame(record, nextCounter + 1, maxCounter))
			{
				return true; // Solution found, backtrack out of all recursive calls
			}

			RollbackHandler(nextCounter);
		}

		GD.Print("No solution found at this branch.");
		return false; // No solution found at this branch
	}

	/// <summary>
	/// Searches a whole level first, then writes values 2..25 onto record[1..24] every half second;
	/// the search itself never sets Value, so the numbers appear only during this replay.
	/// </summary>
	private async Task ComputeLevel(List<Square> record)
	{
		await ComputeGame(record, 3, 26);
		ResetCounter();
		for (int i = 2; i <= 25; i++)
		{
			await Task.Delay(500);
			// Keeping Step at 0 stops _Process from acting on a threshold while the computer
			// plays.
			Step = 0;
			if (i - 1 < record.Count)
			{
				IncrementCounter();
				record[i - 1].Value = i;
			}

		}
	}

	/// <summary>
	/// Works out one move for the current level: it saves Step, Counter and a copy of the record,
	/// runs the search from the next value, restores the saved values, and then plays only the
	/// first square the search chose.
	/// </summary>
	public async Task<bool> ComputeNextMove()
	{
		if (Level == BoardLevel.Level1)
		{
			var _step = Step;
			// Step goes to 0 during the search so that _Process does not react to changes
			// RollbackHandler makes to Step.
			Step = 0;   
			var _counter = Counter;
			var _record = Level1Record.ToList();
			var done = await ComputeGame(Level1Record, Counter + 1, 26);
			Step = _step;
			Counter = _counter;
			if (!done) return false;
			// The next value is Counter, so its square sits at index Counter - 1, the first entry
			// the search appended.
			var _square = Level1Record[Counter - 1];
			// Squares the search filled are set back to Blank; their values were never written, so
			// only their state needs resetting.
			for (int i = Counter - 1; i < Level1Record.Count; i++)
			{
				Level1Record[i].State = Square.SquareState.Blank;
			}
			Level1Record = _record;
			OnSquareClicked(_square);
			return done;
		} else if (Level == BoardLevel.Level2)
		{
			var _step = Step;
			Step = 0;
			var _counter = Counter;
			var _record = Level2Record.ToList();
			var done = await ComputeGame(Level2Record, Counter + 1, 26);
			Step = _step;
			Counter = _counter;
			if (!done) return false;
			var _square = Level2Record[Counter - 1];
			for (int i = Counter - 1; i < Level2Record.Count; i++)
			{
				Level2Record[i].State = Square.SquareState.Blank;
			}
			Level2Record = _record;
			OnSquareClicked(_square);
			return done;
		} else if (Level == BoardLevel.Level3)
		{
			var _step = Step;
			Step = 0;
			var _counter = Counter;
			var _record = Level3Record.ToList();
			var done = await ComputeGame(Level3Record, Counter + 1, 26);
			Step = _step;
			Counter = _counter;
			if (!done) return false;
			var _square = Level3Record[Counter - 1];
			for (int i = Counter - 1; i < Level3Record.Count; i++)
			{
				Level3Record[i].State = Square.SquareState.Blank;
			}
			Level3Record = _record;
			OnSquareClicked(_square);
			return done;
		}

		return false;
	}
	/// <summary>
	/// Plays all three levels in turn, redoing each level change by hand because Step is held at 0
	/// and _Process never reaches its thresholds.
	/// </summary>
	public async Task ComputerMode()
	{ 
	
		Step = 0;
		await Task.Delay(500);
		GD.Print("Hey>< This is " + Level); 
		await ComputeLevel(Level1Record);
		currentLevelScene.ShowLevel(2);
		await Task.Delay(500);
		SetLevel2();
		// Level1Record[1] is the square numbered 2, the same target _Process uses when Level 2
		// starts.
		MarkOutermostSquaresAsAllowed(Level1Record[1]);
		GD.Print("Hello! This is " + Level);
		await ComputeLevel(Level2Record);
		currentLevelScene.ShowLevel(3);
		await Task.Delay(500);
		SetLevel3();
		MarkSquaresAsAllowedLevel3(0);
		GD.Print("Hi.~. This is " + Level);
		await ComputeLevel(Level3Record);

	}

	// Step is used to track the footprint of the game
	// Level 1 starts at Step 1, Level 2 at Step 26, Level 3 at Step 51
	// The game is over when Step is at 76
	private void IncrementSteps() => Step++;
	private void IncrementCounter() => Counter++;
	/// <summary>
	/// 2 because value 1 belongs to the level's preplaced start square.
	/// </summary>
	public void ResetCounter() => Counter = 2;
	public void DecrementCounter() => Counter--;
	public void DecrementSteps() => Step--;

	// Function to handle level increment
	public void IncrementLevel()
	{ 
		if (_level == BoardLevel.Level0)
		{
			_level = BoardLevel.Level1;
		} 
		else if (_level == BoardLevel.Level1)
		{
			_level = BoardLevel.Level2;
		} 
		else if (Level == BoardLevel.Level2)
		{
			_level = BoardLevel.Level3;
		}
	}

	// Function to handle initial step based on the level
	private int GetInitialStep(BoardLevel level) => 
		level switch
		{
			BoardLevel.Level1 => 1,
			BoardLevel.Level2 => 26,
			BoardLevel.Level3 => 51,
			_ => -1
		};

	/// <summary>
	/// Every level returns 2, the record length of a start square plus one placed move;
	/// RollbackHandler compares record counts against it.
	/// </summary>
	private int GetCounterOffset(BoardLevel level) => 
		level switch
		{
			BoardLevel.Level1 => 2,
			BoardLevel.Level2 => 2,
			BoardLevel.Level3 => 2,
			_ => -1
		};
    
		
	/// <summary>
	/// Loads the restart button scene and adds it to this board's parent at a fixed position.
	/// </summary>
	private void CreateRestartButton()
	{
		
		var buttonScene = ResourceLoader.Load<PackedScene>("res://Assets//Scenes//GameOver//RestartButton.tscn");
		var button = buttonScene.Instantiate() as Button;
		button.Position = new Vector2(550, 400);
		GetParent().AddChild(button);
	}
	
	// Function to Configure Board as the game starts
	// Since the Grid is use used to store the data of the square
	// All Squares must be configured to blank at the beginning of the game.
	public void InitializeBoard()
	{
		// Level0 lets SetLevel1's guard pass, and Step 1 makes the next _Process frame start level
		// 1.
		_level = BoardLevel.Level0;
		Step = 1;
		for (int i = 0; i < GridSize; i++)
		{
			for (int j = 0; j < GridSize; j++) 
			{
				// Children are numbered 1..49 in row-major order; for example i=2, j=3 gives 18,
				// which GetSquare maps to row container 2, child 3.
				var childSquare = GetSquare(i * GridSize + j + 1);
				childSquare.Value = 0;
				childSquare.Row = i;
				childSquare.Col = j;
				childSquare.State = Square.SquareState.Blank;
				Grid[i, j] = childSquare;
				childSquare.OnSquareClickedEvent += OnSquareClicked;
			} 
		} 
	}
	
	// Function to configure level 1 at the start of the game 
	public void SetLevel1()
	{ 
		// Runs only from Level0, so a repeated call does not reset the board or pick a new start.
		if (Level == BoardLevel.Level0)
		{
			_level = BoardLevel.Level1;
			for (int row = 0; row < GridSize; row++)
			{ 
				for (int col = 0; col < GridSize; col++)
				{
					var square = GetSquare(row * GridSize + col + 1);
					// The frame is closed for level 1, leaving the 5x5 inner area open.
					if (row == 0 || row == GridSize - 1 || col == 0 || col == GridSize - 1)
					{ 
						square.State = Square.SquareState.Disallowed;
					} 
					else
					{ 
						square.State = Square.SquareState.Blank;
					} 
				}
			}
			PlaceRandomSquare();
		}
	}

	public void PlaceRandomSquare()
	{ 
		var random = new Random();
		FirstCell = (random.Next(1, GridSize - 1), random.Next(1, GridSize - 1));
		GD.Print(FirstCell);
		PlaceSquare(FirstCell.Item1, FirstCell.Item2);
	}
	
	// Function to configure the square frame level
	public void SetLevel2()
	{ 
		if (Level == BoardLevel.Level1)
		{ 
			_level = BoardLevel.Level2;
			for (int row = 0; row < GridSize; row++)
			{
				for (int col = 0; col < GridSize; col++)
				{
					var square = GetSquare(row * GridSize + col + 1);
					// Inner squares filled in level 1 become Disallowed, and the frame, closed
					// until now, opens for level 2.
					if (square.State == Square.SquareState.Filled)
					{
						square.State = Square.SquareState.Disallowed; 
					} 
					else if (square.State == Square.SquareState.Disallowed)
					{
						square.State = Square.SquareState.Blank;
					}
				}
			}
			// Seeding with the level 1 start keeps index k aligned with the square numbered k+1
			// across all records.
			Level2Record.Add(Level1Record[0]);
		}
	}
	
	public void SetLevel3()
	{ 
		if (Level == BoardLevel.Level2)
		{ 
			_level = BoardLevel.Level3;
			for (int row = 0; row < GridSize; row++)
			{
				for (int col = 0; col < GridSize; col++)
				{
					var square = GetSquare(row * GridSize + col + 1);
					// Frame squares filled in level 2 are closed off.
					if (square.State == Square.SquareState.Filled)
					{
						square.State = Square.SquareState.Disallowed;
					}
					else if (square.State == Square.SquareState.Disallowed && square.Value != 1)
					{ 
						square.State = Square.SquareState.Blank;
						square.Value = 0;
					}
				} 
			}
			Level3Record.Add(Level1Record[0]);
		}
	}

	// Function to Configure Board when a square is clicked
	// This method is passed to the OnSquareClicked event handler
	public void OnSquareClicked(Square square)
	{
		// The value is written before PlaceMove raises Counter, so MarkNextMove receives the next
		// value to place; for example Counter 5 numbers this square 5, and level 2 then marks from
		// Level1Record[5], the square numbered 6.
		square.Value = Counter;
		IncrementSteps();
		PlaceMove(square);
		MarkNextMove(Counter);
	}

	// When the square is toggled, the square will be then placed down,
	// at the same time, Counter is incremented by 1, and the square state is set to Filled.
	public void PlaceMove(Square square)
	{ 
		ClickedSquare = square;
		IncrementCounter();
		// The state is set before ClearAllowedSquare runs, so this square stays Filled while the
		// other allowed squares go back to Blank.
		ClickedSquare.State = Square.SquareState.Filled;
		ClearAllowedSquare();
	}
	
	// Function to handle mark  the next move for the next level after clicked.
	public void MarkNextMove(int index)
	{ 
		// After the square numbered 25 is placed, index is 26; anything beyond that marks nothing.
		if (index < 1 || index > 26) return;
		if (Level == BoardLevel.Level1)
		{
			Level1Record.Add(ClickedSquare);
			MarkSurroundingSquaresAsAllowed(ClickedSquare);
		}
		else if (Level == BoardLevel.Level2)
		{
			Level2Record.Add(ClickedSquare);
			if (index - 1 < Level1Record.Count)
			{
				// The guard skips marking when the level 1 record is too short to hold the square
				// with this number.
				MarkOutermostSquaresAsAllowed(Level1Record[index - 1]);
			}
		}
		else if (Level == BoardLevel.Level3)
		{
			Level3Record.Add(ClickedSquare);
			if (index - 2 < Level2Record.Count)
			{
				// index - 2 pairs the last Level 3 square with Level2Record[index - 1], the Level
				// 2 square that has the next value.
				MarkSquaresAsAllowedLevel3(index - 2);
			}
		}
	}
	
	// Function to mark the blank squares surrounding the current square as allowed.
	public void MarkSurroundingSquaresAsAllowed(Square square)
	{
		var row = square.Row;
		var col = square.Col;
		for (int i = row - 1; i <= row + 1; i++)
		{
			for (int j = col - 1; j <= col + 1; j++)
			{
				// Only Blank squares qualify, so the centre (already Filled) and any Disallowed
				// squares are skipped.
				if (IsWithinBounds(i, j) && Grid[i, j].State == Square.SquareState.Blank)
				{
					Grid[i,j].State = Square.SquareState.Allowed;
					AllowedSquares.Add(Grid[i, j]);
				}
			}
		}
	}

	// Function to mark the allowed squares on the outer frame based on the current square. Used in level 2.
	public void MarkOutermostSquaresAsAllowed(Square square)
	{
		// Marks the frame squares at both ends of the square's row and column, plus corners when
		// it lies on a diagonal; for example (2,2) gives (2,0), (2,6), (0,2), (6,2), (0,0) and
		// (6,6), and the centre (3,3) gets all four corners.
		var row = square.Row;
		var col = square.Col;
		
		// Add four points of the square
		if (Grid[row, 0].State == Square.SquareState.Blank)
		{
			Grid[row, 0].State = Square.SquareState.Allowed;
			AllowedSquares.Add(Grid[row, 0]);
		} 
		if (Grid[row, GridSize - 1].State == Square.SquareState.Blank)
		{ 
			Grid[row, GridSize - 1].State = Square.SquareState.Allowed;
			AllowedSquares.Add(Grid[row, GridSize - 1]);
		} 
		if (Grid[0, col].State == Square.SquareState.Blank)
		{
			Grid[0, col].State = Square.SquareState.Allowed;
			AllowedSquares.Add(Grid[0, col]);
		}
		if (Grid[GridSize - 1, col].State == Square.SquareState.Blank)
		{ 
			Grid[GridSize - 1, col].State = Square.SquareState.Allowed;
			AllowedSquares.Add(Grid[GridSize - 1, col]);
		}
		
		//Add each corner of the square if cross
		if (row == col && Grid[0, 0].State == Square.SquareState.Blank)
		{
			Grid[0, 0].State = Square.SquareState.Allowed;
			AllowedSquares.Add(Grid[0, 0]);
		}
		if (row == col && Grid[GridSize - 1, GridSize - 1].State == Square.SquareState.Blank)
		{ 
			Grid[GridSize - 1, GridSize - 1].State = Square.SquareState.Allowed;
			AllowedSquares.Add(Grid[GridSize - 1, GridSize - 1]);
		}
		if (row == GridSize - 1 - col && Grid[0, GridSize - 1].State == Square.SquareState.Blank)
		{
			Grid[0, GridSize - 1].State = Square.SquareState.Allowed;
			AllowedSquares.Add(Grid[0, GridSize - 1]);
		} 
		if (row == GridSize - 1 - col && Grid[GridSize - 1, 0].State == Square.SquareState.Blank)
		{ 
			Grid[GridSize - 1, 0].State = Square.SquareState.Allowed;
			AllowedSquares.Add(Grid[GridSize - 1, 0]);
		} 
	}
	
	/// <summary>
	/// Does the reverse for a frame square: a corner opens its diagonal, a top or bottom edge
	/// square its column, and a left or right edge square its row. Corners are tested first because
	/// they also meet the edge tests.
	/// </summary>
	private void MarkRowOrColSquaresAsAllowed(Square square)
	{
		var row = square.Row;
		var col = square.Col;
		if ((row == 0 && col == 0) || (row == GridSize - 1 && col == GridSize - 1))
		{
			for (int i = 0; i < GridSize; i++)
			{
				if (Grid[i, i].State == Square.SquareState.Blank)
				{
					Grid[i, i].State = Square.SquareState.Allowed;
					AllowedSquares.Add(Grid[i, i]);
				}
			}
		} 
		else if((row == 0 && col == GridSize - 1) || (row == GridSize - 1 && col == 0))
		{
			for (int i = 0; i < GridSize; i++)
			{
				if (Grid[i, GridSize - 1 - i].State == Square.SquareState.Blank)
				{
					Grid[i, GridSize - 1 - i].State = Square.SquareState.Allowed;
					AllowedSquares.Add(Grid[i, GridSize - 1 - i]);
				}
			}
		}
		else if (row == 0 || row == GridSize - 1)
		{
			for (int i = 0; i < GridSize; i++)
			{
				if (Grid[i, col].State == Square.SquareState.Blank)
				{
					Grid[i, col].State = Square.SquareState.Allowed;
					AllowedSquares.Add(Grid[i, col]);
				}
			}
		}
		else if (col == 0 || col == GridSize - 1)
		{
			for (int i = 0; i < GridSize; i++)
			{
				if (Grid[row, i].State == Square.SquareState.Blank)
				{
					Grid[row, i].State = Square.SquareState.Allowed;
					AllowedSquares.Add(Grid[row, i]);
				}
			}
		}
	}
    
	
	// Function to mark the allowed squares at level 3
	// A square is allowed when it surrounds the level 3 record square and lies on the line of the matching level 2 record square
	public void MarkSquaresAsAllowedLevel3(int index)
	{
		// The guard makes sure both the Level 3 square and the Level 2 square after it exist.
		if (index >= 0 && index < Level3Record.Count && index + 1 < Level2Record.Count)
		{ 
			var surroundingSquares = new List<Square>();
			var lineSquares = new List<Square>();
			
			// AllowedSquares serves as scratch space, so it must be empty on entry or earlier
			// entries would count as neighbours.
			MarkSurroundingSquaresAsAllowed(Level3Record[index]);
			surroundingSquares.AddRange(AllowedSquares);
			ClearAllowedSquare();
			
			MarkRowOrColSquaresAsAllowed(Level2Record[index + 1]);
			lineSquares.AddRange(AllowedSquares);
			ClearAllowedSquare();
			
			// Keeps the neighbours that also lie on the line; for example a Level 3 square at
			// (2,3) and a Level 2 square at (0,3) give column 3, so (1,3) and (3,3) if they are
			// blank.
			foreach (var square in surroundingSquares)
			{
				foreach (var lineSquare in lineSquares)
				{
					if (square.Row == lineSquare.Row && square.Col == lineSquare.Col)
					{
						square.State = Square.SquareState.Allowed;
						AllowedSquares.Add(square);
					}
				}
			}
		}
	}

	// Check whether the row and column are inside the grid
	private bool IsWithinBounds(int row, int col)
	{
		return (row >= 0 && row < GridSize && col >= 0 && col < GridSize);
	}
    
    // Get the square base on the value variable
	private Square GetSquare(int value)
	{
		// Expects a value from 1 to 49 in the row-major numbering used by InitializeBoard.
		var row = GetChild<VBoxContainer>((value - 1) / GridSize);
		return row.GetChild<Square>((value - 1) % GridSize);
	}

	// Allowed squares are set back to blank and the list is cleared
	public void ClearAllowedSquare()
	{
		foreach (var square in AllowedSquares)
		{
			// Only squares still Allowed are reset, so a square that was just filled keeps its
			// state.
			if (square.State == Square.SquareState.Allowed)
			{
				square.State = Square.SquareState.Blank;
			}
		}
		AllowedSquares.Clear();
	}

	// Function to place a square at the given row and column
	public void PlaceSquare(int row, int col)
	{
		ClickedSquare = GetSquareByRowCol(row, col);

		// The first call writes value 1 and does not change Step; later calls use Counter and
		// count a step.
		if (FirstLoad)
		{
			GD.Print($"Place Square {row}, {col} with value 1");
			ClickedSquare.Value = 1;
			FirstLoad = false;
		}
		else
		{
			ClickedSquare.Value = Counter;
			IncrementSteps();
		}

		IncrementCounter();
		ClickedSquare.State = Square.SquareState.Filled;
		ClearAllowedSquare();

		// Only level 1 records squares here, which is how the start square becomes
		// Level1Record[0].
		if(Level == BoardLevel.Level1)
			Level1Record.Add(ClickedSquare);
	}

	public Square GetSquareByRowCol(int row, int col)
	{
		var rowContainer = GetChild<VBoxContainer>(row);
		return rowContainer.GetChild<Square>(col);
	}
	
	// Function to handle board rollback to previous record
	public void RollbackHandler(int index)
	{
		// Undoes the last placed square in the current level's record; Level0 throws.
		List<Square> currentLevelRecord = Level switch
		{
			BoardLevel.Level1 => Level1Record,
			BoardLevel.Level2 => Level2Record,
			BoardLevel.Level3 => Level3Record,
			_ => throw new Exception("Invalid Level")
		};

		GD.Print($"Level {Level} Handler executing");

		GD.Print($"Level {Level} Record Count: {currentLevelRecord.Count}");

		// Last() throws on an empty record.
		GD.Print($"Last Square Value: {currentLevelRecord.Last().Value}");

		if (currentLevelRecord.Count > GetCounterOffset(Level))
		{
			var lastSquare = currentLevelRecord.Last();
			lastSquare.State = Square.SquareState.Blank;
			lastSquare.Value = 0;
			currentLevelRecord.Remove(lastSquare);
			
			DecrementCounter();
			DecrementSteps(); // Since the counter is decremented, the step is also decremented to maintain the footprint
			
			ClearAllowedSquare();
			
			if (Level == BoardLevel.Level1)
			{
				MarkSurroundingSquaresAsAllowed(Level1Record.Last());
			} 
			else if (Level == BoardLevel.Level2)
			{
				// index is the value that followed the undone move, so the next value to place is
				// index - 1 and its Level 1 partner sits at index - 2.
				MarkOutermostSquaresAsAllowed(Level1Record[index - 2]);
			} 
			else if (Level == BoardLevel.Level3)
			{
				// Matches the index - 2 pairing in MarkNextMove for a next value of index - 1.
				MarkSquaresAsAllowedLevel3(index - 3);
			}
		} 
		else if (currentLevelRecord.Count == GetCounterOffset(Level))
		{
			var lastSquare = currentLevelRecord.Last();
			lastSquare.State = Square.SquareState.Blank;
			lastSquare.Value = 0;
			currentLevelRecord.Remove(lastSquare);
			ClearAllowedSquare();
			
			Step = GetInitialStep(Level); // Reset the step back to the start of the current level
		}
	}

	// This function is used to check if the game is dead ended 
	public bool IsDeadEnd()
	{ 
		// No allowed squares means there is no legal next move.
		if(AllowedSquares.Count == 0)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Builds a snapshot of the board state, storing Level as an int and each square as the
	/// dictionary from Square.GetProperty.
	/// </summary>
	public Dictionary<string, object> GetProperty()
	{
		return new Dictionary<string, object>
		{
			{ "Grid", GetGridProperties() },
			{ "Step", Step },
			{ "Counter", Counter },
			{ "Level", (int)_level },
			{ "AllowedSquares", GetSquaresProperties(AllowedSquares) },
			{ "Level1Record", GetSquaresProperties(Level1Record) },
			{ "Level2Record", GetSquaresProperties(Level2Record) },
			{ "Level3Record", GetSquaresProperties(Level3Record) }
		};
	}

	public void SetProperty(Dictionary<string, object> properties)
	{
		// Each key is applied only when it is present and has exactly the expected runtime type;
		// anything else keeps its current value.
		if (properties.TryGetValue("Grid", out var gridValue) && gridValue is List<List<Dictionary<string, int>>> gridProperties)
		{
			SetGridProperties(gridProperties);
		}
		if (properties.TryGetValue("Step", out var stepValue) && stepValue is int step)
		{
			Step = step;
		}
		if (properties.TryGetValue("Counter", out var counterValue) && counterValue is int counter)
		{
			Counter = counter;
		}
		if (properties.TryGetValue("Level", out var levelValue) && levelValue is int level)
		{
			_level = (BoardLevel)level;
		}
		if (properties.TryGetValue("AllowedSquares", out var allowedSquaresValue) && allowedSquaresValue is List<Dictionary<string, int>> allowedSquaresProperties)
		{
			AllowedSquares = SetSquaresProperties(allowedSquaresProperties);
		}
		if (properties.TryGetValue("Level1Record", out var level1RecordValue) && level1RecordValue is List<Dictionary<string, int>> level1RecordProperties)
		{
			Level1Record = SetSquaresProperties(level1RecordProperties);
		}
		if (properties.TryGetValue("Level2Record", out var level2RecordValue) && level2RecordValue is List<Dictionary<string, int>> level2RecordProperties)
		{
			Level2Record = SetSquaresProperties(level2RecordProperties);
		}
		if (properties.TryGetValue("Level3Record", out var level3RecordValue) && level3RecordValue is List<Dictionary<string, int>> level3RecordProperties)
		{
			Level3Record = SetSquaresProperties(level3RecordProperties);
		}
	}

	private List<List<Dictionary<string, int>>> GetGridProperties()
	{
		var gridProperties = new List<List<Dictionary<string, int>>>();
		for (int i = 0; i < Grid.GetLength(0); i++)
		{
			var rowProperties = new List<Dictionary<string, int>>();
			for (int j = 0; j < Grid.GetLength(1); j++)
			{
				rowProperties.Add(Grid[i, j].GetProperty());
			}
			gridProperties.Add(rowProperties);
		}
		return gridProperties;
	}

	private void SetGridProperties(List<List<Dictionary<string, int>>> gridProperties)
	{
		for (int i = 0; i < gridProperties.Count; i++)
		{
			for (int j = 0; j < gridProperties[i].Count; j++)
			{
				// Copies each stored square onto the live grid node at the same position.
				Grid[i, j].SetProperty(gridProperties[i][j]);
			}
		}
	}

	private List<Dictionary<string, int>> GetSquaresProperties(List<Square> squares)
	{
		var squaresProperties = new List<Dictionary<string, int>>();
		foreach (var square in squares)
		{
			squaresProperties.Add(square.GetProperty());
		}
		return squaresProperties;
	}

	private List<Square> SetSquaresProperties(List<Dictionary<string, int>> squaresProperties)
	{
		var squares = new List<Square>();
		foreach (var squareProperties in squaresProperties)
		{
			// A temporary Square parses Row and Col and is then freed; the list holds the live
			// grid node at that position, and the saved state of the temporary square is
			// discarded.
			var square = new Square();
			square.SetProperty(squareProperties);
			var existingSquare = Grid[square.Row, square.Col];
			square.Free();
			squares.Add(existingSquare);
		}
		return squares;
	}
}
