/// <summary>
/// Bucket priority queue of hex cells. The list index is the priority, and each slot heads a singly
/// linked chain through NextWithSamePriority. Dequeue scans upward from the lowest priority seen,
/// so priorities must be non-negative. Change unlinks the cell from its old bucket and re-enqueues
/// it, undoing Enqueue's count increment. Clear empties the buckets and resets the minimum.
/// </summary>
public class HexCellPriorityQueue {
	public int Count {
		get {
			return count;
		}
	}

	public void Enqueue (HexCell cell) {
		count += 1;
		int priority = cell.SearchPriority;
		if (priority < minimum) {
			minimum = priority;
		}

		while (priority >= list.Count) {
			list.Add(null);
		}

		cell.NextWithSamePriority = list[priority];
		list[priority] = cell;
	}

	public HexCell Dequeue () {
		count -= 1;
		for (; minimum < list.Count; minimum++) {
			HexCell cell = list[minimum];
			if (cell != null) {
				list[minimum] = cell.NextWithSamePriority;
				return cell;
			}
		}
		return null;
	}

	public void Change (HexCell cell, int oldPriority) {
		HexCell current = list[oldPriority];
		HexCell next = current.NextWithSamePriority;
		if (current == cell) {
			list[oldPriority] = next;
		}
        else {
			for (; next != cell; current = next, next = current.NextWithSamePriority) { }
			current.NextWithSamePriority = cell.NextWithSamePriority;
		}
		Enqueue(cell);
		count -= 1;
	}

	public void Clear () {
		list.Clear();
		count = 0;
		minimum = int.MaxValue;
	}

	int count;
	int minimum = int.MaxValue;

	System.Collections.Generic.List<HexCell> list = new System.Collections.Generic.List<HexCell>();
}
