/*
 * Checks the rules that the map, the path search and the placements rest on. Path search must go
 * around cliffs and fail when they close the goal in. The priority queue must move a cell when its
 * priority changes, and a ray must pick the right cell or nothing. Placing needs money and a free
 * spot, setting a cell's special index swaps the object on it, and a unit must die at zero health.
 * The grid tests start from a fresh menu whose map is replaced by a flat one.
 */
using UnityEngine;
using Xunit;

// The rules the map, the path search and the placements rest on.
public class HexTests {
    /// <summary>
    /// CreateMap replaces the generated map on the menu's grid with a fresh x by z one, and the
    /// first test relies on its cells starting at elevation 0.
    /// </summary>
    static HexGrid FlatGrid(int x, int z) {
        Play.Menu();
        HexGrid grid = Play.Grid;
        grid.CreateMap(x, z);
        return grid;
    }

    [Fact]
    public void PathSearchWalksAroundCliffsAndFailsWhenTheyWallTheGoalIn() {
        HexGrid grid = FlatGrid(5, 5);
        // Raising rows 0 to 3 of column 2 by two levels builds a wall of cliffs with a gap at row
        // 4, so the path has to go through that gap and stays on level 0.
        for (int z = 0; z < 4; z++) {
            grid.GetCell(2, z).Elevation = 2;
        }
        grid.FindPath(grid.GetCell(0, 0), grid.GetCell(4, 0), null);
        Assert.True(grid.HasPath);
        foreach (HexCell cell in grid.GetPath()) {
            Assert.Equal(0, cell.Elevation);
        }

        // Raising the last cell closes the gap, so no path exists and GetPath gives null.
        grid.GetCell(2, 4).Elevation = 2;
        grid.FindPath(grid.GetCell(0, 0), grid.GetCell(4, 0), null);
        Assert.False(grid.HasPath);
        Assert.Null(grid.GetPath());

        // Water is never in the way.
        grid.GetCell(2, 4).WaterLevel = 3;
        grid.FindPath(grid.GetCell(0, 0), grid.GetCell(4, 0), null);
        Assert.True(grid.HasPath);
    }

    [Fact]
    public void PriorityQueueChangeMovesACellToItsNewPriority() {
        HexCellPriorityQueue queue = new HexCellPriorityQueue();
        HexGrid grid = FlatGrid(3, 1);
        HexCell a = grid.GetCell(0, 0), b = grid.GetCell(1, 0), c = grid.GetCell(2, 0);
        a.Distance = 5;
        b.Distance = 5;
        c.Distance = 3;
        queue.Enqueue(a);
        queue.Enqueue(b);
        queue.Enqueue(c);
        // The distance is lowered before Change, and the old priority of 5 is passed so the queue
        // can find where the cell was filed.
        a.Distance = 1;
        queue.Change(a, 5);
        Assert.Equal(3, queue.Count);
        // The count must still be 3, so the cell was moved and not added twice; the new order is a
        // at 1, then c at 3, then b at 5.
        Assert.Equal(a, queue.Dequeue());
        Assert.Equal(c, queue.Dequeue());
        Assert.Equal(b, queue.Dequeue());
    }

    [Fact]
    public void CellUnderARayAndOffTheMap() {
        HexGrid grid = FlatGrid(4, 4);
        HexCell cell = grid.GetCell(1, 3);
        // The point lies just inside the cell's inner radius east of its centre and 100 units up,
        // so a ray straight down lands in that cell.
        Vector3 above = cell.Position + new Vector3(HexMetrics.innerRadius - 0.5f, 100f, 0f);
        Assert.Equal(cell, grid.GetCell(new Ray(above, Vector3.down)));
        // These rays start west of the first column and beyond the last row, so they fall outside
        // the map.
        Assert.Null(grid.GetCell(new Ray(new Vector3(-HexMetrics.innerRadius - 1f, 100f, 0f), Vector3.down)));
        Assert.Null(grid.GetCell(new Ray(new Vector3(0f, 100f, 4 * 1.5f * HexMetrics.outerRadius), Vector3.down)));
        // A ray pointing up from above the map never reaches the ground.
        Assert.Null(grid.GetCell(new Ray(above, Vector3.up)));
    }

    [Fact]
    public void PlacementNeedsMoneyAndAFreeCellAndNeighbours() {
        GameManager manager = Play.Game();
        // Placement 0 is the laser, and the money checks show it needs 50: 49 is too little.
        Placement laser = manager.Placements[0];
        manager.Money = 100f;
        HexGrid grid = Play.Grid;
        Assert.True(laser.CanPlace(grid.GetCell(0, 0)));
        // A special index of 3 next door still allows placing, a 2 next door blocks it, and (7, 5)
        // is two columns away from (5, 5) and so stays free.
        grid.GetCell(5, 5).SpecialIndex = 3;
        Assert.True(laser.CanPlace(grid.GetCell(6, 5)));
        grid.GetCell(5, 5).SpecialIndex = 2;
        Assert.False(laser.CanPlace(grid.GetCell(6, 5)));
        Assert.True(laser.CanPlace(grid.GetCell(7, 5)));
        manager.Money = 49f;
        Assert.False(laser.CanPlace(grid.GetCell(7, 5)));
    }

    [Fact]
    public void SpecialIndexReplacesThePlacedObject() {
        Play.Game();
        HexCell cell = Play.Grid.GetCell(5, 5);
        // Setting the index creates the matching object under the cell and links it back to that
        // cell.
        cell.SpecialIndex = 1;
        LaserTower laser = cell.GetComponentInChildren<LaserTower>();
        Assert.Equal(cell, laser.cell);
        cell.SpecialIndex = 2;
        // Changing the index destroys the old object, which then compares as false the way
        // destroyed Unity objects do.
        Assert.False(laser);
        Assert.NotNull(cell.GetComponentInChildren<MissileTower>());
        cell.SpecialIndex = 0;
        Assert.Null(cell.GetComponentInChildren<Tower>());
    }

    [Fact]
    public void UnitDiesAtNoHealth() {
        Play.Game();
        Play.Do("wait 0.05");
        HexUnit unit = Play.EnemyAt(3, 3);
        // A new enemy from this prefab has 10 health, so 9 damage leaves it alive and one more
        // destroys it and removes it from the Enemy tag.
        unit.Damage(9);
        Assert.True(unit);
        unit.Damage(1);
        Assert.False(unit);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
    }
}
