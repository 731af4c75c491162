using UnityEngine;

public class HexCell : MonoBehaviour {
	// Column and row on the grid.
	public int X, Z;
	public int WaterLevel;
	public int TerrainTypeIndex;
	public bool HasRiver;

	// Path search and chunk growth.
	public int Distance, SearchHeuristic, SearchPhase;
	public HexCell PathFrom, NextWithSamePriority;

	HexCell[] neighbors = new HexCell[6];
	int elevation;
	int specialIndex;
	GameObject placed;

	public int Elevation {
		get {
			return elevation;
		}
		set {
			elevation = value;
			Vector3 position = transform.localPosition;
			position.y = value * HexMetrics.elevationStep;
			transform.localPosition = position;
		}
	}

	public Vector3 Position {
		get {
			return transform.localPosition;
		}
	}

	public bool IsUnderwater {
		get {
			return WaterLevel > elevation;
		}
	}

	public int SearchPriority {
		get {
			return Distance + SearchHeuristic;
		}
	}

	// 0 is an empty cell; n > 0 shows placement n - 1 of the game's placements here.
	public int SpecialIndex {
		get {
			return specialIndex;
		}
		set {
			if (value == specialIndex) {
				return;
			}
			specialIndex = value;
			Destroy(placed);
			placed = null;
			if (value > 0) {
				Placement placement = GameManager.Instance.Placements[value - 1];
				Quaternion rotation = Quaternion.Euler(0f, 360f * HexMetrics.SampleHashGrid(Position).e, 0f);
				placed = Instantiate(placement.Prefab, HexMetrics.Perturb(Position), rotation, transform);
				Tower tower = placed.GetComponentInChildren<Tower>();
				if (tower != null) {
					tower.cell = this;
				}
			}
		}
	}

	public HexCell GetNeighbor (HexDirection direction) {
		return neighbors[(int)direction];
	}

	public void SetNeighbor (HexDirection direction, HexCell cell) {
		neighbors[(int)direction] = cell;
	}

	public int DistanceTo (HexCell other) {
		// Rows are shifted by half a cell; axial columns undo the shift.
		int dq = (X - Z / 2) - (other.X - other.Z / 2);
		int dr = Z - other.Z;
		return (Mathf.Abs(dq) + Mathf.Abs(dr) + Mathf.Abs(dq + dr)) / 2;
	}
}
