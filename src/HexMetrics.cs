/*
 * Holds hex-grid sizes and a seeded table of hash values. The table gives any world position a
 * repeatable x and z jitter. The class also sorts two cells' height difference into an edge type.
 * InitializeHashGrid must run first, because the table is null until then.
 */
using UnityEngine;

public static class HexMetrics {
	public const float outerRadius = 10f;
	/// <summary>
	/// 0.866025404 is √3/2, so innerRadius, the centre-to-edge distance, is about 8.66.
	/// </summary>
	public const float innerRadius = outerRadius * 0.866025404f;
	public const float elevationStep = 3f;
	// At most this far along x and along z, so a placement stays within the base's reach.
	public const float perturbStrength = 1f;
	public const int hashGridSize = 256;
	public const float hashGridScale = 0.25f;

	static HexHash[] hashGrid;

	public static void InitializeHashGrid (int seed) {
		hashGrid = new HexHash[hashGridSize * hashGridSize];
		Random.InitState(seed);
		for (int i = 0; i < hashGrid.Length; i++) {
			hashGrid[i] = HexHash.Create();
		}
	}

	public static HexHash SampleHashGrid (Vector3 position) {
		// x = 1030 gives 257.5, then 257, then 1. The cast truncates toward zero, so x = -10 gives
		// -2.5, then -2, and 254 after the wrap below.
		int x = (int)(position.x * hashGridScale) % hashGridSize;
		int z = (int)(position.z * hashGridScale) % hashGridSize;
		if (x < 0) {
			x += hashGridSize;
		}
		if (z < 0) {
			z += hashGridSize;
		}
		return hashGrid[x + z * hashGridSize];
	}

	public static Vector3 Perturb (Vector3 position) {
		HexHash hash = SampleHashGrid(position);
		position.x += (hash.a * 2f - 1f) * perturbStrength;
		position.z += (hash.b * 2f - 1f) * perturbStrength;
		return position;
	}

	public static HexEdgeType GetEdgeType (int elevation1, int elevation2) {
		int difference = Mathf.Abs(elevation1 - elevation2);
		if (difference == 0) {
			return HexEdgeType.Flat;
		}
		return difference == 1 ? HexEdgeType.Slope : HexEdgeType.Cliff;
	}
}
