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

		private void ApplySafeArea()
		{
			if (this.SafeAreaRect == null)
			{
				return;
			}
			Rect safeArea = Screen.safeArea;
			Vector2 position = safeArea.position;
			Vector2 vector = safeArea.position + safeArea.size;
			position.x /= this.canvas.pixelRect.width;
			position.y /= this.canvas.pixelRect.height;
			vector.x /= this.canvas.pixelRect.width;
			vector.y /= this.canvas.pixelRect.height;
			this.SafeAreaRect.anchorMin = position;
			this.SafeAreaRect.anchorMax = vector;
		}
	}
}
