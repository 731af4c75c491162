/*
 * Designer asset for one buildable item with a cost and a footprint. A click checks funds and
 * space, charges the cost and marks the cell with the item's index in GameManager.Placements plus
 * one.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Placement", menuName = "Placement/Item Placement")]
public class Placement : ScriptableObject {
    [SerializeField]
    private string Name = "New Placement";
    public int SpaceRequired = 1;
    public int Cost = 10;
    /// <summary>
    /// Set by every CellClick and CanPlace overload; the asset holds it, so everything using this
    /// asset shares it.
    /// </summary>
    private HexCell currentCell;
    public HexCell CurrentCell { get { return currentCell; } set { currentCell = value; } }

    [SerializeField]
    private GameObject objectPrefab;

    public bool CellClick(int x, int y, HexGrid grid) {
        currentCell = grid.GetCell(x, y);
        return CellClick();
    }

    public bool CellClick (HexCell cell) {
        currentCell = cell;
        return CellClick();
    }
    public bool CellClick() {
        if (!CanPlace()) {
            return false;
        }
        GameManager.Instance.Money -= Cost;
        // Only the clicked cell is marked, not the footprint around it; a placement missing from
        // the list gives index -1 and so marks 0.
        currentCell.SpecialIndex = GameManager.Instance.GetPlacementIndex(this) + 1;
        return true;
    }

    public bool CanPlace (HexCell cell) {
        currentCell = cell;
        return CanPlace();
    }

    public bool CanPlace() {
        if (GameManager.Instance.Money < Cost) {
            return false;
        }
        return CanPlace(currentCell, SpaceRequired);
    }

    /// <summary>
    /// Recursive footprint check: the cell must have SpecialIndex 0 or 3, and while remaining is
    /// above 0 every existing neighbour must pass with remaining - 1. SpaceRequired 0 checks the
    /// cell alone, 1 adds its ring of neighbours; off-map neighbours are skipped.
    /// </summary>
    private bool CanPlace(HexCell cell, int remaining) {
        if (cell.SpecialIndex != 0 && cell.SpecialIndex != 3) {
            return false;
        } else if (remaining == 0) {
            return true;
        } else {
            for (HexDirection dir = HexDirection.NE; dir <= HexDirection.NW; dir++) {
                if (cell.GetNeighbor(dir) != null) {
                    if (!CanPlace(cell.GetNeighbor(dir), remaining - 1)) {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    public GameObject Prefab { get { return objectPrefab; } }
}
