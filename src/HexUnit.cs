/*
 * A unit that stands on a hex cell and loses health until its grid removes it at zero. It walks a
 * list of cells given to Travel, and Update moves it travelSpeed cells a second along quadratic
 * Bezier curves, turning it to face the way it goes. On arrival it is placed on the last cell and
 * the list goes to ListPool.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexUnit : MonoBehaviour {
	public int unitHealth = 10;

	// Cells a second.
	[SerializeField]
	float travelSpeed = 1f;

	HexCell location;
	List<HexCell> pathToTravel;
	int pathStep;
	float stepProgress;

	public HexGrid Grid { get; set; }

	public HexCell Location {
		get {
			return location;
		}
		set {
			location = value;
			transform.localPosition = value.Position;
		}
	}

	public void Damage (int damage) {
		unitHealth -= damage;
		if (unitHealth <= 0) {
			Grid.RemoveUnit(this);
		}
	}

	public void Travel (List<HexCell> path) {
		pathToTravel = path;
		pathStep = 1;
		stepProgress = 0f;
	}

	// Step s curves from the edge behind cell s - 1 through its centre to the edge ahead.
	void Update () {
		if (pathToTravel == null) {
			return;
		}
		stepProgress += Time.deltaTime * travelSpeed;
		// A long frame can pass several cells: progress 2.3 moves two steps on and keeps 0.3.
		while (stepProgress >= 1f) {
			stepProgress -= 1f;
			pathStep++;
			if (pathStep > pathToTravel.Count) {
				Location = pathToTravel[pathToTravel.Count - 1];
				ListPool<HexCell>.Add(pathToTravel);
				pathToTravel = null;
				return;
			}
		}
		Vector3 b = pathToTravel[pathStep - 1].Position;
		Vector3 a = pathStep == 1 ? b : (pathToTravel[pathStep - 2].Position + b) * 0.5f;
		Vector3 c = pathStep == pathToTravel.Count ? b : (b + pathToTravel[pathStep].Position) * 0.5f;
		transform.localPosition = Bezier.GetPoint(a, b, c, stepProgress);
		Vector3 direction = Bezier.GetDerivative(a, b, c, stepProgress);
		if (direction.x != 0f || direction.z != 0f) {
			transform.localRotation = Quaternion.Euler(0f, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg, 0f);
		}
	}
}
