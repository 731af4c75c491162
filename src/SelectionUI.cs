/*
 * Shows a preview of the selected placement's prefab on the hex cell under the mouse, but only
 * during the preparation phase between waves. GameManager events drive the state: SelectionChanged
 * swaps the preview instance, WaveComplete opens preparation and PreparationComplete closes it.
 * Each frame in preparation the preview is moved to the hovered cell, given a hash-based rotation
 * and tinted green or red by whether the placement allows that cell. Left clicks outside UI go to
 * the placement, and right clicks clear the selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectionUI : MonoBehaviour
{
    public HexGrid grid;

    /// <summary>
    /// Cell under the mouse, refreshed each Update during preparation; null when the ray hits no
    /// cell.
    /// </summary>
    private HexCell currentCell;
    private HexUnit selectedUnit;

    Placement currentPlacement;
    /// <summary>
    /// Preview instance owned by this component; it is set whenever currentPlacement is non-null
    /// and destroyed when the selection changes.
    /// </summary>
    Transform currentPrefab;

    /// <summary>
    /// Starts false, so there is no preview or click handling until the first WaveComplete.
    /// </summary>
    bool inPreparation = false;

    void OnEnable()
    {
        GameManager.SelectionChanged += OnSelectionChanged;
        GameManager.PreparationComplete += OnPreparationComplete;
        GameManager.WaveComplete += OnWaveComplete;
    }
    
    void OnWaveComplete()
    {
        inPreparation = true;
    }
    void OnPreparationComplete()
    {
        inPreparation = false;
    }
    /// <summary>
    /// Unsubscribes the same handlers OnEnable added, so the static events stop calling into a
    /// disabled or destroyed component.
    /// </summary>
    void OnDisable()
    {
        GameManager.SelectionChanged -= OnSelectionChanged;
        GameManager.PreparationComplete -= OnPreparationComplete;
        GameManager.WaveComplete -= OnWaveComplete;
    }
    void OnSelectionChanged(Placement newPlacement)
    {
        // The old preview is destroyed before the new placement is stored, so only one preview
        // exists at a time.
        if(currentPlacement != null)
        {
            Destroy(currentPrefab.gameObject);
            currentPrefab = null;
        }

        currentPlacement = newPlacement;

        if(currentPlacement != null)
        {
            currentPrefab = Instantiate(currentPlacement.Prefab).transform;
            Tower tower = currentPrefab.gameObject.GetComponentInChildren<Tower>();
            if(tower != null)
            {
                // Marks the preview's Tower inactive, because the preview is only a visual copy.
                tower.isActive = false;
            }
        }
    }
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Outside preparation the preview is hidden and no clicks are handled.
        if (!inPreparation)
        {
            if (currentPrefab != null)
            {
                currentPrefab.gameObject.SetActive(false);
            }
            return;
        }
        UpdateCurrentCell();

        if(currentPlacement == null)
        {
            return;
        }
        if(currentCell == null)
        {
            currentPrefab.gameObject.SetActive(false);
        }
        else
        {
            currentPrefab.gameObject.SetActive(true);
            currentPrefab.position = currentCell.Position;
            currentPrefab.localPosition = HexMetrics.Perturb(currentCell.Position);
            // The cell's hash gives a yaw that is the same for the cell every frame, e.g. hash.e
            // of 0.25 yields 90 degrees.
            HexHash hash = HexMetrics.SampleHashGrid(currentCell.Position);
            currentPrefab.localRotation = Quaternion.Euler(new Vector3(0f, 360f * hash.e, 0f));

            foreach (Renderer r in currentPrefab.GetComponentsInChildren<Renderer>())
            {
                // Every renderer gets the same tint, so the whole preview shows whether CanPlace
                // accepts the cell.
                if(currentPlacement.CanPlace(currentCell))
                {   
                    r.material.color = Color.green;
                }
                else
                {
                    r.material.color = Color.red;
                }
            }
        }

        // Clicks over UI elements are ignored so buttons don't also place or cancel.
        if(!EventSystem.current.IsPointerOverGameObject())
        {
            if(Input.GetMouseButtonDown(0) && currentCell != null && currentPlacement != null)
            {
                currentPlacement.CellClick(currentCell);
            }
            else if (Input.GetMouseButtonDown(1))
            {
                // Asks GameManager to clear the selection, which comes back here as a null
                // placement.
                GameManager.OnSelectionChanged(null);
            }
        }
	}
    /// <summary>
    /// Casts a ray from the main camera through the mouse into the grid; returns true only when the
    /// hovered cell differs from the last one.
    /// </summary>
    bool UpdateCurrentCell()
    {
        HexCell cell = grid.GetCell(Camera.main.ScreenPointToRay(Input.mousePosition));
        if(cell != currentCell)
        {
            currentCell = cell;
            return true;
        }
        return false;
    }
}
