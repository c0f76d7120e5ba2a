// Stand-in for the Godot engine's SceneTree and main loop: frames, deferred frees and scene
// changes, and a SynchronizationContext that brings await continuations back into the frame.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Godot
{
	public class SceneTree
	{
		public Node Root { get; } = new Node { Name = "root" };
		public Node CurrentScene { get; private set; }

		private readonly MainThreadContext mainThread = new();
		private readonly List<Node> toFree = new();
		private string nextScene;

		public SceneTree()
		{
			SynchronizationContext.SetSynchronizationContext(mainThread);
			Root.EnterTree(this);
		}

		/// <summary>
		/// Deferred, as in Godot: the scene changes at the end of the frame.
		/// </summary>
		public void ChangeSceneToFile(string path) => nextScene = path;

		internal void QueueFree(Node node) => toFree.Add(node);

		/// <summary>
		/// One frame: queued continuations, _Process in tree order, frees, then a scene change.
		/// </summary>
		public void Process(double delta)
		{
			mainThread.RunQueued();
			foreach (var node in Root.InTreeOrder().ToList())
			{
				if (node.GetTree() == this)
				{
					node._Process(delta);
				}
			}
			toFree.ForEach(node => node.Remove());
			toFree.Clear();
			if (nextScene != null)
			{
				CurrentScene?.Remove();
				CurrentScene = ResourceLoader.Load<PackedScene>(nextScene).Instantiate();
				nextScene = null;
				Root.AddChild(CurrentScene);
			}
		}

		private class MainThreadContext : SynchronizationContext
		{
			private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new();

			public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue((callback, state));

			public void RunQueued()
			{
				for (int count = queue.Count; count > 0 && queue.TryDequeue(out var item); count--)
				{
					item.Item1(item.Item2);
				}
			}
		}
	}
}
