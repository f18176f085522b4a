/*
 * Fits SafeAreaRect to the device safe area by turning Screen.safeArea pixel bounds into anchor
 * fractions of the canvas. It is applied in Start, and in the editor it is reapplied whenever the
 * safe area changes.
 */
using UnityEngine;

namespace FootballDrama
{
	[RequireComponent(typeof(Canvas))]
	public class SafeAreaHelper : MonoBehaviour
	{
		public RectTransform SafeAreaRect;

		private Canvas canvas;

		private Rect lastSafeArea = Rect.zero;

		private void Awake()
		{
			this.canvas = base.GetComponent<Canvas>();
		}

		private void Update()
		{
			if (Application.isEditor && this.lastSafeArea != Screen.safeArea)
			{
				this.lastSafeArea = Screen.safeArea;
				this.ApplySafeArea();
			}
		}

		private void Start()
		{
			this.lastSafeArea = Screen.safeArea;
			this.ApplySafeArea();
		}

		/// <summary>
		/// For example, a safe area at (0,100) of size 1080x2000 on a 1080x2400 canvas gives
		/// anchors (0, 0.0417) to (1, 0.875).
		/// </summary>
		private void ApplySafeArea()
		{
			if (this.SafeAreaRect == null)
			{
				return;
			}
			Rect safeArea = Screen.safeArea;
			Vector2 anchorMin = safeArea.position;
			Vector2 anchorMax = safeArea.position + safeArea.size;
			anchorMin.x /= this.canvas.pixelRect.width;
			anchorMin.y /= this.canvas.pixelRect.height;
			anchorMax.x /= this.canvas.pixelRect.width;
			anchorMax.y /= this.canvas.pixelRect.height;
			this.SafeAreaRect.anchorMin = anchorMin;
			this.SafeAreaRect.anchorMax = anchorMax;
		}
	}
}
