/// <summary>
/// Classifies an edge between cells as Flat, Slope or Cliff.
/// </summary>
public enum HexEdgeType 
{
    Flat,
    Slope,
    Cliff
}
