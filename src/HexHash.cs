/// <summary>
/// Holds five random floats, each scaled to 0 through 0.999 so that none reaches 1.
/// </summary>
public struct HexHash {
	public static HexHash Create () {
		HexHash hash;
		hash.a = UnityEngine.Random.value * 0.999f;
		hash.b = UnityEngine.Random.value * 0.999f;
		hash.c = UnityEngine.Random.value * 0.999f;
		hash.d = UnityEngine.Random.value * 0.999f;
		hash.e = UnityEngine.Random.value * 0.999f;
		return hash;
	}

	public float a, b, c, d, e;
}
