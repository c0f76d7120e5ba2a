// Stand-in for the Godot engine's value types, input events, Callable, resources, GD and Engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Godot
{
	public record struct Color(float R, float G, float B, float A = 1f);

	public static class Colors
	{
		public static Color Gray => new(0.745f, 0.745f, 0.745f);
		public static Color White => new(1f, 1f, 1f);
	}

	public record struct Vector2(float X, float Y);

	public record struct Vector3(float X, float Y, float Z)
	{
		public static Vector3 Up => new(0f, 1f, 0f);

		/// <summary>
		/// Rodrigues' rotation of this vector around a unit axis.
		/// </summary>
		public Vector3 Rotated(Vector3 axis, float angle)
		{
			float cos = MathF.Cos(angle), sin = MathF.Sin(angle);
			float dot = (axis.X * X + axis.Y * Y + axis.Z * Z) * (1 - cos);
			return new(X * cos + (axis.Y * Z - axis.Z * Y) * sin + axis.X * dot,
				Y * cos + (axis.Z * X - axis.X * Z) * sin + axis.Y * dot,
				Z * cos + (axis.X * Y - axis.Y * X) * sin + axis.Z * dot);
		}
	}

	/// <summary>
	/// A basis given by its three axis columns, and an origin.
	/// </summary>
	public record struct Transform3D(Vector3 X, Vector3 Y, Vector3 Z, Vector3 Origin)
	{
		public static Transform3D Identity => new(new(1f, 0f, 0f), new(0f, 1f, 0f), new(0f, 0f, 1f), default);

		public Transform3D Rotated(Vector3 axis, float angle) =>
			new(X.Rotated(axis, angle), Y.Rotated(axis, angle), Z.Rotated(axis, angle), Origin.Rotated(axis, angle));
	}

	public enum MouseButton
	{
		None,
		Left,
		Right
	}

	public class InputEvent
	{
	}

	public class InputEventMouseButton : InputEvent
	{
		public bool Pressed { get; set; }
		public MouseButton ButtonIndex { get; set; }
	}

	/// <summary>
	/// Calls the named method of its target.
	/// </summary>
	public readonly struct Callable
	{
		private readonly Node target;
		private readonly string method;

		public Callable(Node target, string method)
		{
			this.target = target;
			this.method = method;
		}

		public void Call(params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
	}

	public class Resource
	{
	}

	public class PackedScene : Resource
	{
		private readonly Func<Node> build;

		internal PackedScene(Func<Node> build) => this.build = build;

		public Node Instantiate() => build();
	}

	public static class ResourceLoader
	{
		/// <summary>
		/// Filled by stubs/Scenes.cs, as the project's files would be on disk.
		/// </summary>
		internal static readonly Dictionary<string, Resource> Resources = new();

		public static T Load<T>(string path) where T : Resource => (T)Resources[path];
	}

	public static class GD
	{
		public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
	}

	public static class Engine
	{
		// The stand-in is never the editor.
		public static bool IsEditorHint() => false;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ToolAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
	}
}

// The scripts' using lines need these namespaces; nothing in them is called.
namespace Godot.Collections
{
}
