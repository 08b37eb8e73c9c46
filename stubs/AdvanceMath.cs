// Stand-in for the AdvanceMath maths library, which no registry here serves: only the members that
// this project calls, written from its callers.
using System;

namespace AdvanceMath
{
	public struct Vector2D
	{
		public float X;
		public float Y;

		public Vector2D(float x, float y)
		{
			X = x;
			Y = y;
		}

		public float Magnitude
		{
			get { return (float)Math.Sqrt(X * X + Y * Y); }
		}

		public static Vector2D FromLengthAndAngle(float length, float angle)
		{
			return new Vector2D(length * MathHelper.Cos(angle), length * MathHelper.Sin(angle));
		}

		public static Vector2D operator +(Vector2D a, Vector2D b)
		{
			return new Vector2D(a.X + b.X, a.Y + b.Y);
		}

		public static Vector2D operator -(Vector2D a, Vector2D b)
		{
			return new Vector2D(a.X - b.X, a.Y - b.Y);
		}

		public static Vector2D operator *(Vector2D v, float scalar)
		{
			return new Vector2D(v.X * scalar, v.Y * scalar);
		}
	}

	/// <summary>
	/// A position or velocity with an angular part (radians) and a linear part.
	/// </summary>
	public struct ALVector2D
	{
		public float Angular;
		public Vector2D Linear;

		public ALVector2D(float angular, Vector2D linear)
		{
			Angular = angular;
			Linear = linear;
		}
	}

	public static class MathHelper
	{
		public const float Pi = (float)Math.PI;

		public static float Cos(float angle)
		{
			return (float)Math.Cos(angle);
		}

		public static float Sin(float angle)
		{
			return (float)Math.Sin(angle);
		}
	}
}
