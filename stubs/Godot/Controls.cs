// Stand-in for the Godot engine's node classes that the scripts derive from or create. Nothing is
// drawn: visibility, colours, sizes and texts are kept so that the host can print the screen.
using System;

namespace Godot
{
	public enum HorizontalAlignment
	{
		Left,
		Center
	}

	public enum VerticalAlignment
	{
		Top,
		Center
	}

	public class Control : Node
	{
		public enum LayoutPreset
		{
			FullRect
		}

		public bool Visible { get; set; } = true;
		public Color Modulate { get; set; } = Colors.White;
		public Vector2 Position { get; set; }
		public Vector2 Size { get; set; }
		public Vector2 CustomMinimumSize { get; set; }

		public void Show() => Visible = true;

		public void Hide() => Visible = false;

		// Theme overrides only change how a control is drawn, and nothing is drawn here.
		public void AddThemeFontSizeOverride(string name, int fontSize)
		{
		}

		public void AddThemeColorOverride(string name, Color color)
		{
		}

		// Anchors and offsets only place a control when it is drawn, and nothing is drawn here.
		public void SetAnchorsAndOffsetsPreset(LayoutPreset preset)
		{
		}
	}

	public class Label : Control
	{
		public string Text { get; set; } = "";
		public HorizontalAlignment HorizontalAlignment { get; set; }
		public VerticalAlignment VerticalAlignment { get; set; }
	}

	public class Button : Control
	{
		public event Action Pressed;

		public override void EmitSignal(string signal, params object[] args)
		{
			base.EmitSignal(signal, args);
			if (signal == "pressed")
			{
				Pressed?.Invoke();
			}
		}
	}

	public class TextEdit : Control
	{
		public string Text { get; set; } = "";
	}

	public class ColorRect : Control
	{
		public Color Color { get; set; } = Colors.White;
	}

	public class BoxContainer : Control
	{
	}

	public class VBoxContainer : BoxContainer
	{
	}

	public class Node3D : Node
	{
		public Transform3D Transform { get; set; } = Transform3D.Identity;
	}

	public class MeshInstance3D : Node3D
	{
	}

	public class AnimationPlayer : Node
	{
		public string CurrentAnimation { get; set; } = "";

		public void Play(string name) => CurrentAnimation = name;
	}
}
