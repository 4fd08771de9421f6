using UnityEngine;

namespace Cynevik {
	public abstract class Destroyer : MonoBehaviour {
		
		public enum Trigger { ItemPickedUp, ItemExpired }
		
		public Trigger trigger; // each item start destroying at either ItemPickedUp or ItemExpired events
		public float delay; // each item's own delay
		public float duration; // how long does it take item to disappear in place
		
		/// <summary>
		/// One-way flag: nothing here clears it once AbortDestroying sets it.
		/// </summary>
		protected bool aborted;
		
		/// <summary>
		/// Returns the running coroutine so callers can yield on it.
		/// </summary>
		public abstract Coroutine StartDestroying();

		public void AbortDestroying() { aborted = true; }
	}
}
