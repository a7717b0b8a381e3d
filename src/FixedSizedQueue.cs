using System.Collections.Generic;

// A queue that drops its oldest items once it holds more than its size.
public class FixedSizedQueue<T> : Queue<T> {
	public int size;

	public FixedSizedQueue(int size) {
		this.size = size;
	}

	public new void Enqueue(T item) {
		base.Enqueue(item);
		while (Count > size) {
			Dequeue();
		}
	}
}
