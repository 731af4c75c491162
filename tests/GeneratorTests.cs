/*
 * Checks that the map generator's public settings reach the next map it makes. Repeat runs on the
 * fixed seed must match, a larger land percentage must give more land, and the border must stay
 * under water with elevations inside their bounds. Full erosion must leave no cliffs. Each test
 * gets the generator from a fresh main menu, and two helpers turn a grid into a comparable
 * fingerprint and a land count.
 */
using System.Text;
using Xunit;

// What the generator's settings do to the map.
public class GeneratorTests {
    static HexMapGenerator Generator() {
        Play.Menu();
        return Play.Find<HexMapGenerator>("HexGrid");
    }

    /// <summary>
    /// The values are appended with no separators, so the string is only good for testing two maps
    /// for equality.
    /// </summary>
    static string Map(HexGrid grid) {
        StringBuilder map = new StringBuilder();
        for (int z = 0; z < grid.cellCountZ; z++) {
            for (int x = 0; x < grid.cellCountX; x++) {
                HexCell cell = grid.GetCell(x, z);
                map.Append(cell.Elevation).Append(cell.WaterLevel).Append(cell.TerrainTypeIndex).Append(cell.HasRiver ? 'r' : ' ');
                // Adding the hash sample of each cell's position also catches changes in the
                // per-cell random values, not just in the terrain.
                map.Append(HexMetrics.SampleHashGrid(cell.Position).e);
            }
        }
        return map.ToString();
    }

    static int Land(HexGrid grid) {
        int land = 0;
        for (int i = 0; i < grid.cellCountX * grid.cellCountZ; i++) {
            // The flat index is split into a column and a row; with a width of 25, i = 27 gives
            // cell (2, 1).
            land += grid.GetCell(i % grid.cellCountX, i / grid.cellCountX).IsUnderwater ? 0 : 1;
        }
        return land;
    }

    [Fact]
    public void SettingsReachTheNextMap() {
        HexMapGenerator generator = Generator();
        generator.GenerateMap(25, 25, false);
        string first = Map(generator.grid);
        generator.GenerateMap(25, 25, false);
        // Play fixed the seed to 7, so generating again must rebuild exactly the same map.
        Assert.Equal(first, Map(generator.grid));

        generator.landPercentage = 20;
        generator.GenerateMap(25, 25, false);
        int less = Land(generator.grid);
        generator.landPercentage = 30;
        generator.GenerateMap(25, 25, false);
        // 20% of the 625 cells is 125, and the range leaves 25 cells of slack either way.
        Assert.InRange(less, 100, 150);
        Assert.True(Land(generator.grid) > less + 40);

        generator.useFixedSeed = false;
        generator.GenerateMap(25, 25, false);
        // With the fixed seed off, the generator must choose its own seed and replace the 7 that
        // Play set.
        Assert.NotEqual(7, generator.seed);
    }

    [Fact]
    public void ElevationsStayInBoundsAndLandOutOfTheBorder() {
        HexMapGenerator generator = Generator();
        generator.erosionPercentage = 0;
        generator.elevationMinimum = -1;
        generator.elevationMaximum = 5;
        generator.sinkProbability = 0.4f;
        generator.mapBorderX = 3;
        generator.mapBorderZ = 6;
        generator.GenerateMap(25, 25, false);
        for (int z = 0; z < 25; z++) {
            for (int x = 0; x < 25; x++) {
                HexCell cell = generator.grid.GetCell(x, z);
                Assert.InRange(cell.Elevation, -1, 5);
                // A border of 3 in x covers columns 0 to 2 and 22 to 24, and a border of 6 in z
                // covers rows 0 to 5 and 19 to 24.
                if (x < 3 || x >= 22 || z < 6 || z >= 19) {
                    Assert.True(cell.IsUnderwater);
                }
            }
        }
    }

    [Fact]
    public void FullErosionLeavesNoCliffs() {
        HexMapGenerator generator = Generator();
        foreach (int erosion in new[] { 0, 100 }) {
            generator.erosionPercentage = erosion;
            generator.GenerateMap(25, 25, false);
            int cliffs = 0;
            for (int i = 0; i < 625; i++) {
                HexCell cell = generator.grid.GetCell(i % 25, i / 25);
                // This runs through all six directions, and cells on the map's edge get null for
                // the neighbours they lack.
                for (HexDirection d = HexDirection.NE; d <= HexDirection.NW; d++) {
                    HexCell neighbor = cell.GetNeighbor(d);
                    if (neighbor != null && HexMetrics.GetEdgeType(cell.Elevation, neighbor.Elevation) == HexEdgeType.Cliff) {
                        cliffs++;
                    }
                }
            }
            // The comparison holds both ways: with no erosion at least one cliff must exist, and
            // with full erosion none may.
            Assert.Equal(erosion == 100, cliffs == 0);
        }
    }
}
