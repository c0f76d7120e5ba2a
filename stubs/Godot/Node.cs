// Stand-in for the Godot engine's Node: the scene-tree node that the game's scripts derive from.
// The real engine cannot run here; this keeps only what the scripts, the host and the tests call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Godot
{
	public class Node
	{
		public string Name { get; set; }

		private Node parent;
		private readonly List<Node> children = new();
		private readonly Dictionary<string, List<Callable>> connections = new();
		private SceneTree tree;
		private bool isReady;

		public virtual void _Ready()
		{
		}

		public virtual void _Process(double delta)
		{
		}

		public Node GetParent() => parent;

		public SceneTree GetTree() => tree;

		public T GetChild<T>(int index) where T : Node => (T)children[index];

		public List<Node> GetChildren() => children.ToList();

		/// <summary>
		/// Walks a relative path: ".." is the parent, any other part the child of that name.
		/// </summary>
		public T GetNode<T>(string path) where T : Node
		{
			Node node = this;
			foreach (var part in path.Split('/', System.StringSplitOptions.RemoveEmptyEntries))
			{
				node = part == ".." ? node.parent : node.children.First(child => child.Name == part);
			}
			return (T)node;
		}

		public void AddChild(Node child)
		{
			child.parent = this;
			children.Add(child);
			if (tree != null)
			{
				child.EnterTree(tree);
			}
		}

		public void QueueFree() => tree?.QueueFree(this);

		public void Free() => Remove();

		public void Connect(string signal, Callable callable)
		{
			if (!connections.TryGetValue(signal, out var callables))
			{
				connections[signal] = callables = new List<Callable>();
			}
			callables.Add(callable);
		}

		public virtual void EmitSignal(string signal, params object[] args)
		{
			if (connections.TryGetValue(signal, out var callables))
			{
				foreach (var callable in callables.ToList())
				{
					callable.Call(args);
				}
			}
		}

		/// <summary>
		/// Sets a member by name, private ones too, as a scene file sets [Export] members.
		/// </summary>
		public void Set(string name, object value)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			var field = GetType().GetField(name, flags);
			if (field != null)
			{
				field.SetValue(this, value);
			}
			else
			{
				GetType().GetProperty(name, flags).SetValue(this, value);
			}
		}

		/// <summary>
		/// This node and all below it, parents before children.
		/// </summary>
		internal IEnumerable<Node> InTreeOrder() => GetChildren().SelectMany(child => child.InTreeOrder()).Prepend(this);

		/// <summary>
		/// Joins the tree; children get _Ready before their parent, and each node only once.
		/// </summary>
		internal void EnterTree(SceneTree sceneTree)
		{
			tree = sceneTree;
			foreach (var child in children.ToList())
			{
				child.EnterTree(sceneTree);
			}
			if (!isReady)
			{
				isReady = true;
				_Ready();
			}
		}

		internal void Remove()
		{
			parent?.children.Remove(this);
			parent = null;
			foreach (var node in InTreeOrder())
			{
				node.tree = null;
			}
		}
	}
}
