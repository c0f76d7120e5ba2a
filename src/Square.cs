/*
 * Draws one board cell as a coloured rectangle with a centred number label, brightens it on hover
 * and raises OnSquareClickedEvent on a left click, but only while the square is Allowed and
 * Board.thinking is false. State, Value, Row and Col round-trip through a string-keyed int
 * dictionary via GetProperty and SetProperty. UpdateColor picks the colour from squareType and
 * records it as OriginalColor, which hover and exit restore. In the editor it reruns every frame,
 * so a change to the exported type shows at once.
 */
using Godot;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[Tool]
public partial class Square : ColorRect
{
    /// <summary>
    /// Left out of JSON; UpdateColor rebuilds it from squareType.
    /// </summary>
    [JsonIgnore]
	public Color OriginalColor { get; set; }
    private int _value;
    public int Value {
        get => _value;
        // Every assignment refreshes the label, and zero shows as an empty cell.
        set
        {
            _value = value;
            UpdateLabel();
        }
    }
    private Label _label;
    [Export]
    private SquareType squareType = SquareType.LightGray;

    [JsonConverter(typeof(StringEnumConverter))]
    public enum SquareState
    {
        Blank,
        Filled,
        Allowed,
        Disallowed
    }
    public SquareState State { get; set; }
    public int Row { get; set; }
    public int Col { get; set; }

    public enum SquareType
    {
        LightGray,
        LightBlue,
        LightYellow
    }
  
    public Square()
    {
        _value = 0;
         // The label is built in the constructor, so UpdateLabel has a label to write to even when
         // Value is set before _Ready.
         _label = new Label()
        {
            CustomMinimumSize = this.Size,
            HorizontalAlignment = Godot.HorizontalAlignment.Center,
            VerticalAlignment = Godot.VerticalAlignment.Center
        };
        
        AddChild(_label);
        // Fills the square, so the centred number sits in its middle.
        _label.SetAnchorsAndOffsetsPreset(LayoutPreset.FullRect);
        State = SquareState.Blank;
        Row = 0;
        Col = 0;
    }

    public event Action<Square> OnSquareClickedEvent;

    public void OnSquareClicked(InputEvent @event)
    {
        // Only a left-button press fires, so the matching release does not fire a second time.
        if (!Board.thinking && State == SquareState.Allowed && @event is InputEventMouseButton mouseEvent &&
            mouseEvent.Pressed && mouseEvent.ButtonIndex == MouseButton.Left)
        {
            // Restores the base colour before handlers run, since the handler may change State and
            // leave the brightened colour stuck. The cursor stays on the square, so it stays hovered.
            Color = OriginalColor;
            OnSquareClickedEvent?.Invoke(this);
        }
    }

    public void OnMouseEntered()
    {
        if (!Board.thinking && State == SquareState.Allowed)
        {
			// Scales RGB by 1.2 and keeps alpha; light gray's 0.827 becomes about 0.992.
			Color = new Color(OriginalColor.R * 1.2f, OriginalColor.G * 1.2f, OriginalColor.B * 1.2f, OriginalColor.A);
        }
        // Recorded whatever the State, so it follows the cursor even over squares that are not
        // brightened.
        Board.lastHovered = this;
    }

    public void OnMouseExited()
    {
        if (State == SquareState.Allowed)
        {
            Color = OriginalColor;
        }
        // The cursor is no longer on this square, so TurnControl must not brighten it again.
        if (Board.lastHovered == this)
        {
            Board.lastHovered = null;
        }
    }
    
	private void UpdateLabel()
	{
        _label.Text = _value == 0 ? string.Empty : _value.ToString();
        _label.HorizontalAlignment = Godot.HorizontalAlignment.Center;
        _label.VerticalAlignment = Godot.VerticalAlignment.Center;
        _label.AddThemeFontSizeOverride("font_size", 24);
        _label.AddThemeColorOverride("font_color", new Color(0f, 0f, 0f, 1f));
	}

    public void UpdateColor()
    {
        Color = squareType switch
        {
		    SquareType.LightGray => new Color(0.827f, 0.827f, 0.827f),
		    SquareType.LightBlue => new Color(0.678f, 0.847f, 0.902f),
		    SquareType.LightYellow => new Color(1f, 1f, 0.878f),
            _ => Color
        };
        OriginalColor = Color;
    }

    public Dictionary<string, int> GetProperty()
	{
		return new()
		{
			{ "State", (int)this.State },
			{ "Value", this._value },
			{ "Row", this.Row },
			{ "Col", this.Col }
		};  
	}

    /// <summary>
    /// A key missing from the dictionary leaves its field as it is, so a partial dictionary updates
    /// only the fields it has.
    /// </summary>
    public void SetProperty(Dictionary<string, int> properties)
    {
        if (properties.TryGetValue("State", out int stateValue))
        {
            State = (SquareState)stateValue;
        }
        if (properties.TryGetValue("Value", out int value))
        {
            _value = value;
            UpdateLabel();
        }
        if (properties.TryGetValue("Row", out int row))
        {
            Row = row;
        }
        if (properties.TryGetValue("Col", out int col))
        {
            Col = col;
        }
    }

    public override void _Ready()
    {
        UpdateLabel();
        // Each Callable names a handler on this instance, so these Control signals reach the
        // matching methods.
        Connect("gui_input", new Callable(this, nameof(OnSquareClicked)));
        Connect("mouse_entered", new Callable(this, nameof(OnMouseEntered)));
        Connect("mouse_exited", new Callable(this, nameof(OnMouseExited)));
        UpdateColor();
        OriginalColor = Color;
    }

    public override void _Process(double delta)
    {
        // Runs only in the editor, since the class is a Tool; at runtime the colour is set once in
        // _Ready.
        if (Engine.IsEditorHint())
        {
            UpdateColor();
        }
    }
}
