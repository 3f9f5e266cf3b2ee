// The game's extension methods (namespace ExtensionMethods).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace ExtensionMethods
{
	public static class Extensions
	{
		/// <summary>Lower-case hex MD5 of the UTF-8 text (unique room and session names).</summary>
		public static string Md5Sum(this string s)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(s ?? string.Empty));
			var sb = new StringBuilder(32);
			foreach (byte b in hash)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}

		/// <summary>"RRGGBBAA" (or "RRGGBB", opaque) to a colour.</summary>
		public static Color HexToColor(this string hex)
		{
			byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
			byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) : (byte)255;
			return new Color32(r, g, b, a);
		}

		/// <summary>"#RRGGBBAA", as a rich-text colour tag takes it ("&lt;color=" + c.ToHex() + "&gt;").</summary>
		public static string ToHex(this Color c)
		{
			return ((Color32)c).ToHex();
		}

		public static string ToHex(this Color32 c)
		{
			return "#" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
		}

		/// <summary>True when the points are no farther apart than tolerance.</summary>
		public static bool AlmostEquals(this Vector3 a, Vector3 b, float tolerance)
		{
			return (a - b).sqrMagnitude <= tolerance * tolerance;
		}

		public static bool EqualEnumerables<T>(this IEnumerable<T> a, IEnumerable<T> b)
		{
			if (a == null || b == null)
				return a == null && b == null;
			return a.SequenceEqual(b);
		}

		/// <summary>
		/// Moves m's transform under parent (if given) and eases its local position, rotation and
		/// scale (kept when null) to the targets over time seconds.
		/// </summary>
		public static IEnumerator DoMoveTransform(this MonoBehaviour m, float time, Vector3 localPosition, Quaternion localRotation, Transform parent, Vector3? scale = null)
		{
			Transform t = m.transform;
			if (parent)
				t.SetParent(parent, true);
			Vector3 fromPos = t.localPosition, fromScale = t.localScale;
			Quaternion fromRot = t.localRotation;
			Vector3 toScale = scale ?? fromScale;
			for (float elapsed = 0; elapsed < time; )
			{
				elapsed += Time.deltaTime;
				float k = Mathfx.SmoothStep(0, 1, Mathf.Clamp01(elapsed / time));
				t.localPosition = Vector3.Lerp(fromPos, localPosition, k);
				t.localRotation = Quaternion.Lerp(fromRot, localRotation, k);
				t.localScale = Vector3.Lerp(fromScale, toScale, k);
				yield return null;
			}
			t.localPosition = localPosition;
			t.localRotation = localRotation;
			t.localScale = toScale;
		}

		/// <summary>DoMoveTransform started on m itself; instant when time is 0 or m is inactive.</summary>
		public static void MoveTransform(this MonoBehaviour m, float time, Vector3 localPosition, Quaternion localRotation, Transform parent, Vector3? scale = null)
		{
			IEnumerator move = m.DoMoveTransform(time, localPosition, localRotation, parent, scale);
			if (time > 0 && m.gameObject.activeInHierarchy)
				m.StartCoroutine(move);
			else
				while (move.MoveNext()) { }
		}

		/// <summary>
		/// Runs routine on m for at most seconds; the returned coroutine ends when the routine does
		/// or when the time is up (the routine is then stopped).
		/// </summary>
		public static Coroutine StartTimedCoroutine(this MonoBehaviour m, IEnumerator routine, float seconds)
		{
			return m.StartCoroutine(Timed(m, new Tracked(routine), seconds));
		}

		static IEnumerator Timed(MonoBehaviour m, Tracked routine, float seconds)
		{
			Coroutine inner = m.StartCoroutine(routine);
			float end = Time.time + seconds;
			while (!routine.done && inner != null && Time.time < end)
				yield return null;
			if (!routine.done && inner != null)
				m.StopCoroutine(inner);
		}

		sealed class Tracked : IEnumerator
		{
			readonly IEnumerator inner;
			public bool done;
			public Tracked(IEnumerator inner) { this.inner = inner; }
			public object Current { get { return inner.Current; } }
			public bool MoveNext()
			{
				if (!done && !inner.MoveNext())
					done = true;
				return !done;
			}
			public void Reset() { }
		}
	}
}
