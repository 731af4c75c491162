using System.Collections.Generic;
using UnityEngine;

public class HexGrid : MonoBehaviour {
	public int cellCountX, cellCountZ;

	HexCell[] cells;
	List<HexUnit> units = new List<HexUnit>();
	HexCellPriorityQueue searchFrontier = new HexCellPriorityQueue();
	int searchPhase;
	HexCell pathStart, pathEnd;

	// Column offsets of the neighbours NE to NW; odd rows sit half a cell further east.
	static int[] evenRowX = { 0, 1, 0, -1, -1, -1 };
	static int[] oddRowX = { 1, 1, 1, 0, -1, 0 };
	static int[] rowZ = { 1, 0, -1, -1, 0, 1 };

	public bool HasPath { get; private set; }

	// A new map replaces the old one with all that stood on it.
	public void CreateMap (int x, int z) {
		ClearUnits();
		if (cells != null) {
			foreach (HexCell cell in cells) {
				Destroy(cell.gameObject);
			}
		}
		cellCountX = x;
		cellCountZ = z;
		cells = new HexCell[x * z];
		for (int i = 0; i < cells.Length; i++) {
			HexCell cell = cells[i] = new GameObject("Hex Cell").AddComponent<HexCell>();
			cell.transform.SetParent(transform);
			cell.X = i % x;
			cell.Z = i / x;
			cell.transform.localPosition = Centre(cell.X, cell.Z);
		}
		foreach (HexCell cell in cells) {
			int[] offsetX = (cell.Z & 1) == 0 ? evenRowX : oddRowX;
			for (HexDirection d = HexDirection.NE; d <= HexDirection.NW; d++) {
				cell.SetNeighbor(d, GetCell(cell.X + offsetX[(int)d], cell.Z + rowZ[(int)d]));
			}
		}
	}

	static Vector3 Centre (int x, int z) {
		return new Vector3((x + (z & 1) * 0.5f) * 2f * HexMetrics.innerRadius, 0f, z * 1.5f * HexMetrics.outerRadius);
	}

	public HexCell GetCell (int x, int z) {
		if (cells == null || x < 0 || z < 0 || x >= cellCountX || z >= cellCountZ) {
			return null;
		}
		return cells[x + z * cellCountX];
	}

	// The cell under the point where the ray meets the ground.
	public HexCell GetCell (Ray ray) {
		if (ray.direction.y >= 0f) {
			return null;
		}
		Vector3 point = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
		// The nearest centre is in the nearest row or the one beside it.
		int row = Mathf.RoundToInt(point.z / (1.5f * HexMetrics.outerRadius));
		int bestX = 0, bestZ = -1;
		float bestDistance = float.MaxValue;
		for (int z = row - 1; z <= row + 1; z++) {
			int x = Mathf.RoundToInt(point.x / (2f * HexMetrics.innerRadius) - (z & 1) * 0.5f);
			Vector3 offset = point - Centre(x, z);
			float distance = offset.x * offset.x + offset.z * offset.z;
			if (distance < bestDistance) {
				bestDistance = distance;
				bestX = x;
				bestZ = z;
			}
		}
		return GetCell(bestX, bestZ);
	}

	public HexCell GetRandomEmptyEdgeCell () {
		List<HexCell> edge = ListPool<HexCell>.Get();
		foreach (HexCell cell in cells) {
			bool onEdge = cell.X == 0 || cell.Z == 0 || cell.X == cellCountX - 1 || cell.Z == cellCountZ - 1;
			if (onEdge && cell.SpecialIndex == 0) {
				edge.Add(cell);
			}
		}
		HexCell chosen = edge.Count > 0 ? edge[Random.Range(0, edge.Count)] : null;
		ListPool<HexCell>.Add(edge);
		return chosen;
	}

	public void AddUnit (HexUnit unit, HexCell location, float orientation) {
		units.Add(unit);
		unit.Grid = this;
		unit.Location = location;
		unit.transform.localRotation = Quaternion.Euler(0f, orientation, 0f);
	}

	public void RemoveUnit (HexUnit unit) {
		units.Remove(unit);
		Destroy(unit.gameObject);
	}

	public void ClearUnits () {
		foreach (HexUnit unit in units) {
			Destroy(unit.gameObject);
		}
		units.Clear();
	}

	// A flat step costs 1 and a slope 2; cliffs can't be crossed. Water is never in the way.
	public void FindPath (HexCell fromCell, HexCell toCell, HexUnit unit) {
		searchPhase += 2;
		searchFrontier.Clear();
		pathStart = fromCell;
		pathEnd = toCell;
		HasPath = false;
		fromCell.SearchPhase = searchPhase;
		fromCell.Distance = 0;
		fromCell.SearchHeuristic = fromCell.DistanceTo(toCell);
		searchFrontier.Enqueue(fromCell);
		while (searchFrontier.Count > 0) {
			HexCell current = searchFrontier.Dequeue();
			current.SearchPhase = searchPhase + 1;
			if (current == toCell) {
				HasPath = true;
				return;
			}
			for (HexDirection d = HexDirection.NE; d <= HexDirection.NW; d++) {
				HexCell neighbor = current.GetNeighbor(d);
				if (neighbor == null || neighbor.SearchPhase > searchPhase) {
					continue;
				}
				HexEdgeType edge = HexEdgeType.Flat;
				if (!current.IsUnderwater && !neighbor.IsUnderwater) {
					edge = HexMetrics.GetEdgeType(current.Elevation, neighbor.Elevation);
				}
				if (edge == HexEdgeType.Cliff) {
					continue;
				}
				int distance = current.Distance + (edge == HexEdgeType.Flat ? 1 : 2);
				if (neighbor.SearchPhase < searchPhase) {
					neighbor.SearchPhase = searchPhase;
					neighbor.Distance = distance;
					neighbor.SearchHeuristic = neighbor.DistanceTo(toCell);
					neighbor.PathFrom = current;
					searchFrontier.Enqueue(neighbor);
				} else if (distance < neighbor.Distance) {
					int oldPriority = neighbor.SearchPriority;
					neighbor.Distance = distance;
					neighbor.PathFrom = current;
					searchFrontier.Change(neighbor, oldPriority);
				}
			}
		}
	}

	public List<HexCell> GetPath () {
		if (!HasPath) {
			return null;
		}
		List<HexCell> path = ListPool<HexCell>.Get();
		for (HexCell cell = pathEnd; cell != pathStart; cell = cell.PathFrom) {
			path.Add(cell);
		}
		path.Add(pathStart);
		path.Reverse();
		return path;
	}
}
