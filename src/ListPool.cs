/*
 * Static per-type stack of reusable lists; Add clears a list and keeps it for a later Get.
 */
using System.Collections.Generic;

public static class ListPool<T> {
	public static List<T> Get () {
		if (stack.Count > 0) {
			return stack.Pop();
		}
		return new List<T>();
	}

	public static void Add (List<T> list) {
		list.Clear();
		stack.Push(list);
	}

	static Stack<List<T>> stack = new Stack<List<T>>();
}
