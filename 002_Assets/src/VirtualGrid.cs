using OL;
using UnityEngine;

namespace FootballDrama {
	/// The emulator's pitch seen as a grid of points, centred on this object:
	/// X 0..28 across (goal mouth 12..16, out below 1 and above 27), Y 0..40 along (goal line 39, inside the net 40).
	/// Positions off the grid are taken to its border, so the out and goal checks still see them.
	public class VirtualGrid : MonoBehaviour {
		public const int MaxX = 28;
		public const int MaxY = 40;

		/// world units between two next points
		public Vector2 CellSize = new Vector2(0.25f, 0.25f);

		public static VirtualGrid I;
		void Awake() {
			if (I == null) {
				I = this;
			}
		}

		public Point FindPointAtPosition(Vector3 position) {
			Vector3 centre = transform.position;
			// MaxX / 2 is integer division, so the centre is (14, 20). Example: 0.5 right of
			// centre with 0.25 cells gives x = 16.
			int x = Mathf.RoundToInt((position.x - centre.x) / CellSize.x) + MaxX / 2;
			int y = Mathf.RoundToInt((position.y - centre.y) / CellSize.y) + MaxY / 2;
			return new Point(Mathf.Clamp(x, 0, MaxX), Mathf.Clamp(y, 0, MaxY));
		}

		public Vector3 FindPositionAtPoint(int x, int y) {
			Vector3 centre = transform.position;
			// This is the inverse of FindPointAtPosition, but without clamping. Points off the
			// grid give positions outside it.
			return new Vector3(centre.x + (x - MaxX / 2) * CellSize.x, centre.y + (y - MaxY / 2) * CellSize.y, centre.z);
		}

		public Vector3 FindPositionAtPoint(Point point) {
			return FindPositionAtPoint(point.X, point.Y);
		}
	}
}
