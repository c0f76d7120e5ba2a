/*
 * Gives global access to this node and its Level1 once Godot readies it.
 */
using Godot;
using NumberGame.Global;

#nullable enable
public partial class Ai : Node {
    /// <summary>
    /// Stays null until _Ready runs; a later Ai node overwrites it.
    /// </summary>
    public static Ai Instance { get; private set; } = null!;
    public Level1 Level1 { get; private set; } = new();

    public override void _Ready() {
        Instance = this;
    }
}
