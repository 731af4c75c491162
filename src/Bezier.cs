/// <summary>
/// Evaluates a quadratic Bézier curve with control points a, b and c at parameter t, and its
/// derivative there.
/// </summary>
public static class Bezier {
	public static UnityEngine.Vector3 GetPoint (UnityEngine.Vector3 a, UnityEngine.Vector3 b, UnityEngine.Vector3 c, float t) {
		float r = 1f - t;
		return r * r * a + 2f * r * t * b + t * t * c;
	}

	public static UnityEngine.Vector3 GetDerivative (UnityEngine.Vector3 a, UnityEngine.Vector3 b, UnityEngine.Vector3 c, float t) {
		return 2f * ((1f - t) * (b - a) + t * (c - b));
	}
}
