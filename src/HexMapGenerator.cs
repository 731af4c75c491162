using System.Collections.Generic;
using UnityEngine;

public class HexMapGenerator : MonoBehaviour {
	public enum HemisphereMode {
		Both,
		North,
		South
	}

	public HexGrid grid;

	public bool useFixedSeed;
	public int seed;

	public float jitterProbability = 0.25f;
	public int chunkSizeMin = 30;
	public int chunkSizeMax = 100;
	public float highRiseProbability = 0.25f;
	public float sinkProbability = 0.2f;
	public int landPercentage = 50;
	public int waterLevel = 3;
	public int elevationMinimum = -2;
	public int elevationMaximum = 8;
	public int erosionPercentage = 50;
	public int mapBorderX = 5;
	public int mapBorderZ = 5;
	public int regionBorder = 5;
	public int regionCount = 1;

	public float startingMoisture = 0.1f;
	public float evaporationFactor = 0.5f;
	public float precipitationFactor = 0.25f;
	public float runoffFactor = 0.25f;
	public float seepageFactor = 0.125f;
	public float windStrength = 4f;
	// Where the wind comes from: a north-west wind drives the clouds south-east.
	public HexDirection windDirection = HexDirection.NW;
	public int riverPercentage = 10;
	public float extraLakeProbability = 0.25f;
	public HemisphereMode hemisphere = HemisphereMode.Both;
	public float lowTemperature = 0f;
	public float highTemperature = 1f;
	public float temperatureJitter = 0.1f;

	struct Region {
		public int xMin, xMax, zMin, zMax;
	}

	const int climateCycles = 40;
	const int chunkAttempts = 1000;

	List<HexCell> cells = new List<HexCell>();
	List<Region> regions = new List<Region>();
	HexCellPriorityQueue frontier = new HexCellPriorityQueue();
	int landBudget;
	float[] moisture;

	public void GenerateMap (int x, int z, bool wrapping) {
		if (!useFixedSeed) {
			seed = Random.Range(0, int.MaxValue) ^ (int)System.DateTime.Now.Ticks & int.MaxValue;
		}
		HexMetrics.InitializeHashGrid(seed);
		grid.CreateMap(x, z);
		cells.Clear();
		for (int i = 0; i < x * z; i++) {
			HexCell cell = grid.GetCell(i % x, i / x);
			cell.WaterLevel = waterLevel;
			cell.Elevation = Mathf.Clamp(0, elevationMinimum, elevationMaximum);
			cells.Add(cell);
		}
		CreateRegions(x, z);
		CreateLand();
		ErodeLand();
		CreateClimate();
		CreateRivers();
		SetTerrainTypes(z);
	}

	// Regions are columns inside the map border, regionBorder cells apart.
	void CreateRegions (int x, int z) {
		regions.Clear();
		int count = Mathf.Max(1, regionCount);
		int width = (x - 2 * mapBorderX - (count - 1) * regionBorder) / count;
		for (int i = 0; i < count; i++) {
			Region region;
			region.xMin = mapBorderX + i * (width + regionBorder);
			region.xMax = region.xMin + width;
			region.zMin = mapBorderZ;
			region.zMax = z - mapBorderZ;
			if (region.xMax > region.xMin && region.zMax > region.zMin) {
				regions.Add(region);
			}
		}
	}

	void CreateLand () {
		int regionCells = 0;
		foreach (Region region in regions) {
			regionCells += (region.xMax - region.xMin) * (region.zMax - region.zMin);
		}
		landBudget = Mathf.Min(Mathf.RoundToInt(cells.Count * landPercentage * 0.01f), regionCells);
		foreach (HexCell cell in cells) {
			if (!cell.IsUnderwater) {
				landBudget--;
			}
		}
		for (int attempt = 0; landBudget > 0 && attempt < chunkAttempts; attempt++) {
			foreach (Region region in regions) {
				int chunkSize = Random.Range(chunkSizeMin, chunkSizeMax + 1);
				if (Random.value < sinkProbability) {
					ShapeChunk(region, chunkSize, -1);
				} else {
					ShapeChunk(region, chunkSize, Random.value < highRiseProbability ? 2 : 1);
				}
				if (landBudget <= 0) {
					break;
				}
			}
		}
	}

	// Grows a chunk from a random cell of the region outward, nearest first, and changes its
	// elevation; jitter makes the growth take odd turns.
	void ShapeChunk (Region region, int chunkSize, int change) {
		HexCell first = grid.GetCell(Random.Range(region.xMin, region.xMax), Random.Range(region.zMin, region.zMax));
		HashSet<HexCell> reached = new HashSet<HexCell> { first };
		frontier.Clear();
		first.Distance = 0;
		first.SearchHeuristic = 0;
		frontier.Enqueue(first);
		int size = 0;
		while (size < chunkSize && frontier.Count > 0) {
			HexCell cell = frontier.Dequeue();
			int elevation = cell.Elevation + change;
			if (elevation < elevationMinimum || elevation > elevationMaximum) {
				continue;
			}
			bool wasLand = !cell.IsUnderwater;
			cell.Elevation = elevation;
			size++;
			if (wasLand && cell.IsUnderwater) {
				landBudget++;
			} else if (!wasLand && !cell.IsUnderwater && --landBudget == 0) {
				break;
			}
			for (HexDirection d = HexDirection.NE; d <= HexDirection.NW; d++) {
				HexCell neighbor = cell.GetNeighbor(d);
				if (neighbor != null && InRegion(neighbor, region) && reached.Add(neighbor)) {
					neighbor.Distance = neighbor.DistanceTo(first);
					neighbor.SearchHeuristic = Random.value < jitterProbability ? 1 : 0;
					frontier.Enqueue(neighbor);
				}
			}
		}
	}

	static bool InRegion (HexCell cell, Region region) {
		return cell.X >= region.xMin && cell.X < region.xMax && cell.Z >= region.zMin && cell.Z < region.zMax;
	}

	// Wears cliffs down into slopes: the higher cell gives one level to a cell below it.
	void ErodeLand () {
		List<HexCell> erodible = ListPool<HexCell>.Get();
		List<HexCell> lower = ListPool<HexCell>.Get();
		CollectErodible(erodible);
		int target = (int)(erodible.Count * (100 - erosionPercentage) * 0.01f);
		while (erodible.Count > target) {
			HexCell cell = erodible[Random.Range(0, erodible.Count)];
			lower.Clear();
			for (HexDirection d = HexDirection.NE; d <= HexDirection.NW; d++) {
				HexCell neighbor = cell.GetNeighbor(d);
				if (neighbor != null && cell.Elevation - neighbor.Elevation >= 2) {
					lower.Add(neighbor);
				}
			}
			cell.Elevation -= 1;
			lower[Random.Range(0, lower.Count)].Elevation += 1;
			CollectErodible(erodible);
		}
		ListPool<HexCell>.Add(erodible);
		ListPool<HexCell>.Add(lower);
	}

	void CollectErodible (List<HexCell> erodible) {
		erodible.Clear();
		foreach (HexCell cell in cells) {
			for (HexDirection d = HexDirection.NE; d <= HexDirection.NW; d++) {
				HexCell neighbor = cell.GetNeighbor(d);
				if (neighbor != null && cell.Elevation - neighbor.Elevation >= 2) {
					erodible.Add(cell);
					break;
				}
			}
		}
	}

	// Water evaporates into clouds, clouds rain and drift, and land water runs off and seeps.
	void CreateClimate () {
		moisture = new float[cells.Count];
		float[] clouds = new float[cells.Count];
		float[] nextMoisture = new float[cells.Count];
		float[] nextClouds = new float[cells.Count];
		for (int i = 0; i < cells.Count; i++) {
			moisture[i] = startingMoisture;
		}
		HexDirection downwind = (HexDirection)(((int)windDirection + 3) % 6);
		for (int cycle = 0; cycle < climateCycles; cycle++) {
			System.Array.Clear(nextMoisture);
			System.Array.Clear(nextClouds);
			for (int i = 0; i < cells.Count; i++) {
				HexCell cell = cells[i];
				float water = moisture[i], cloud = clouds[i];
				if (cell.IsUnderwater) {
					water = 1f;
					cloud += evaporationFactor;
				} else {
					float evaporation = water * evaporationFactor;
					water -= evaporation;
					cloud += evaporation;
				}
				float rain = cloud * precipitationFactor;
				cloud -= rain;
				water += rain;
				float drift = cloud / (5f + windStrength);
				float runoff = water * runoffFactor / 6f, seepage = water * seepageFactor / 6f;
				for (HexDirection d = HexDirection.NE; d <= HexDirection.NW; d++) {
					HexCell neighbor = cell.GetNeighbor(d);
					if (neighbor == null) {
						continue;
					}
					int j = neighbor.X + neighbor.Z * grid.cellCountX;
					nextClouds[j] += d == downwind ? drift * windStrength : drift;
					if (cell.IsUnderwater) {
						continue;
					}
					if (neighbor.Elevation < cell.Elevation) {
						water -= runoff;
						nextMoisture[j] += runoff;
					} else if (neighbor.Elevation == cell.Elevation) {
						water -= seepage;
						nextMoisture[j] += seepage;
					}
				}
				nextMoisture[i] += water;
			}
			for (int i = 0; i < cells.Count; i++) {
				moisture[i] = Mathf.Min(nextMoisture[i], 1f);
				clouds[i] = nextClouds[i];
			}
		}
	}

	// Rivers start on high, wet land and run downhill until they reach water.
	void CreateRivers () {
		List<HexCell> sources = ListPool<HexCell>.Get();
		int landCells = 0;
		for (int i = 0; i < cells.Count; i++) {
			HexCell cell = cells[i];
			if (cell.IsUnderwater) {
				continue;
			}
			landCells++;
			float height = (cell.Elevation - waterLevel) / (float)Mathf.Max(1, elevationMaximum - waterLevel);
			if (moisture[i] * height > 0.15f) {
				sources.Add(cell);
			}
		}
		int riverBudget = Mathf.RoundToInt(landCells * riverPercentage * 0.01f);
		while (riverBudget > 0 && sources.Count > 0) {
			int index = Random.Range(0, sources.Count);
			HexCell source = sources[index];
			sources.RemoveAt(index);
			if (!source.HasRiver) {
				riverBudget -= CreateRiver(source);
			}
		}
		ListPool<HexCell>.Add(sources);
	}

	int CreateRiver (HexCell cell) {
		int length = 0;
		while (!cell.IsUnderwater) {
			cell.HasRiver = true;
			length++;
			HexCell next = null;
			for (HexDirection d = HexDirection.NE; d <= HexDirection.NW; d++) {
				HexCell neighbor = cell.GetNeighbor(d);
				if (neighbor == null || neighbor.Elevation > cell.Elevation || neighbor.HasRiver && !neighbor.IsUnderwater) {
					continue;
				}
				if (next == null || neighbor.Elevation < next.Elevation) {
					next = neighbor;
				}
			}
			if (next == null) {
				// A dip with no way out.
				if (Random.value < extraLakeProbability) {
					cell.WaterLevel = cell.Elevation + 1;
				}
				break;
			}
			cell = next;
		}
		return length;
	}

	void SetTerrainTypes (int rows) {
		for (int i = 0; i < cells.Count; i++) {
			HexCell cell = cells[i];
			if (!cell.IsUnderwater) {
				cell.TerrainTypeIndex = ChooseTerrain(moisture[i], Temperature(cell, rows));
			}
		}
	}

	// Cold at the poles, warm at the equator, colder on high land.
	float Temperature (HexCell cell, int rows) {
		float latitude = rows > 1 ? cell.Z / (rows - 1f) : 0.5f;
		if (hemisphere == HemisphereMode.Both) {
			latitude = 1f - Mathf.Abs(2f * latitude - 1f);
		} else if (hemisphere == HemisphereMode.North) {
			latitude = 1f - latitude;
		}
		float temperature = Mathf.Lerp(lowTemperature, highTemperature, latitude);
		temperature *= 1f - (cell.Elevation - waterLevel) / Mathf.Max(1f, elevationMaximum - waterLevel + 1f);
		return temperature + (Random.value * 2f - 1f) * temperatureJitter;
	}

	// 0 sand, 1 grass, 2 mud, 3 stone, 4 snow.
	static int ChooseTerrain (float wetness, float temperature) {
		if (temperature < 0.2f) {
			return wetness < 0.3f ? 3 : 4;
		}
		if (wetness < 0.2f) {
			return 0;
		}
		return wetness < 0.6f ? 1 : 2;
	}
}
