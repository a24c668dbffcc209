// Stand-in for the Unity engine's value types and services, with only the members that the game
// and its host call. There is no screen, renderer or sound device: Screen is a fixed 640 x 960,
// CaptureScreenshot only logs its path, and an AudioSource only records what it was told to play.
using System;
using System.IO;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(x * x + y * y); }
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public static readonly Vector3 one = new Vector3(1, 1, 1);

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Math.Clamp(t, 0f, 1f);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static bool operator ==(Vector3 a, Vector3 b)
		{
			// Components must match exactly in this stub, unlike Unity, whose == also counts
			// vectors within a tiny distance of each other as equal.
			return a.x == b.x && a.y == b.y && a.z == b.z;
		}

		public static bool operator !=(Vector3 a, Vector3 b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return o is Vector3 v && v == this;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(x, y, z);
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double half = angle * Math.PI / 360.0;
			float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			float s = (float)Math.Sin(half) / len;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		// The angle about z, in degrees from 0 to 360.
		public float zAngle
		{
			get
			{
				double deg = 2 * Math.Atan2(z, w) * 180.0 / Math.PI;
				return (float)Math.Round((deg % 360 + 360) % 360, 3);
			}
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public static readonly Color white = new Color(1, 1, 1, 1);

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Random
	{
		static System.Random _random = new System.Random();

		public static void InitState(int seed)
		{
			_random = new System.Random(seed);
		}

		// The upper bound is excluded for whole numbers.
		public static int Range(int min, int max)
		{
			return max <= min ? min : _random.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)_random.NextDouble() * (max - min);
		}
	}

	public static class Mathf
	{
		public static float Abs(float f)
		{
			return Math.Abs(f);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Screen
	{
		public static int width = 640;
		public static int height = 960;
	}

	public static class Application
	{
		public static string dataPath
		{
			// This stub gives the current working folder, unlike Unity, which gives the game's own
			// data folder.
			get { return Directory.GetCurrentDirectory(); }
		}

		public static void CaptureScreenshot(string filename)
		{
			Debug.Log("CaptureScreenshot " + filename);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Each frame counts as 0.02 seconds in this stub, unlike Unity, where deltaTime is the
		/// time the last frame took.
		/// </summary>
		public static readonly float deltaTime = 0.02f;
		public static float time;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		// Reads Resources/PATH.txt beside the program; null when there is none.
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (!File.Exists(file))
			{
				return null;
			}
			TextAsset asset = new TextAsset();
			asset.name = Path.GetFileName(path);
			asset.text = File.ReadAllText(file);
			return asset;
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;

		// There is no sound device: the clip set is the one that plays.
		public void Play()
		{
		}
	}
}
