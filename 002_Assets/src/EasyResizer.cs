/*
 * Scales UI roots, sprites and an optional camera once to suit the screen's aspect ratio. Start
 * stores width over height and two static flags. Once the game manager is ready and the setup asks
 * for it, Update applies one of two reductions. Wide screens get the desktop reduction from
 * GlobalUISettings, and screens thinner than HD get a reduction proportional to their ratio.
 */
using OL;
using DG.DeInspektor.Attributes;
using UnityEngine;
using DG.DeExtensions;
using DG.Tweening;

namespace FootballDrama
{
	public class EasyResizer : MonoBehaviour
	{
		[SerializeField][DeEmptyAlertAttribute] private GlobalUISettings Uis;
		[DeHeader("Roots to be resized")]
		[SerializeField] private Transform[] ToBeResized;
		[SerializeField] private Transform[] SpritesToBeResized;
		[SerializeField] private Transform[] SpritesToBeResizedAndMovedY;
		[SerializeField] private Camera CameraResize;

		[DeHeader("Side canvases root")]
		private Setuppable Setup;

		public enum FillUpType
		{
			NO_GAME,
			FROM_CURRENT_MATCH,
			FROM_LATEST_MATCH,
			FROM_CHAMPIONSHIP,
		}

		/// <summary>
		/// Static so other code can read the aspect results; Start sets them before this object's
		/// first Update uses them.
		/// </summary>
		public static float ScreenRatio;
		public static readonly float HD = 0.5625f;
		public static bool BackgroundCanvasesEnabled;
		public static bool ThinnerThanHd;

		public static EasyResizer I;
		private float lastPrintedLog;
		private void Awake()
		{
			if (I == null)
			{
				I = this;
				Setup = Setuppable.NewInstance();
				lastPrintedLog = SimpleGameTimeManager.GameElapsedTime;
			}
			else
			{
				Debug.Log("EasyResizer DUPLICATED!");
				Destroy(gameObject);
			}
		}

		private void Start()
		{
			ScreenRatio = (float)Screen.width / Screen.height;
			// The threshold is 1.249: a 1920x1080 screen gives 1.78 and enables it, while
			// 1080x1920 gives 0.5625 and does not.
			BackgroundCanvasesEnabled = ScreenRatio > 1.25 - 0.001;
			ThinnerThanHd = ScreenRatio < HD; // Smaller than HD but is not backcanvas applicable
		}

		private void Update()
		{
			if (SimpleGameManager.NotReadyYet())
				return;

			if (Setup.IsToBeSetupped())
			{
				Setup.SetupCompleted(false);

				if (CameraResize != null)
				{
					// Applied whenever a camera is set; the branches below may overwrite the x
					// position.
					CameraResize.transform.position = new Vector3(1.62f, CameraResize.transform.position.y, CameraResize.transform.position.z);
					CameraResize.rect = new Rect(new Vector2(CameraResize.rect.position.x, -0.3f), CameraResize.rect.size);
				}

				if (BackgroundCanvasesEnabled)
				{
					foreach (var aTransform in ToBeResized)
						if (aTransform != null)
							aTransform.DOScale(Uis.DesktopReduceBy, 0);

					ReduceSprites(Uis.DesktopReduceBy);

					if (CameraResize != null)
					{
						// E.g. DesktopReduceBy 0.8 gives 1.2, so the orthographic size grows by
						// 20%.
						var modifyBg = 1f + (1 - Uis.DesktopReduceBy);
						CameraResize.orthographicSize *= modifyBg;
						CameraResize.transform.position = new Vector3(1.80f, CameraResize.transform.position.y, CameraResize.transform.position.z); // MAGIC NUM
					}
				}
				else if (ThinnerThanHd)
				{
					// E.g. 1080x2400 gives 0.45, so vertPerc is 0.8 and the camera size is
					// multiplied by 1.2.
					float vertPerc = ScreenRatio / HD;
					ReduceSprites(vertPerc);

					if (CameraResize != null)
					{
						CameraResize.orthographicSize = CameraResize.orthographicSize * (1f + (1 - vertPerc));
						CameraResize.transform.position = new Vector3(2.1f, CameraResize.transform.position.y, CameraResize.transform.position.z);
						CameraResize.rect = new Rect(new Vector2(CameraResize.rect.position.x, -0.3f), CameraResize.rect.size);
					}
				}

				if (BackgroundCanvasesEnabled)
					MetaDebug.LogFr("Easy resizer found Background canvases applicable");

				return;
			}
		}

		private void ReduceSprites(float reduceBy)
		{
			// Every axis becomes the old x scale times the factor, with zero duration so it
			// applies at once.
			foreach (var aTransform in SpritesToBeResized)
				if (aTransform != null)
					aTransform.DOScale(aTransform.localScale.x * reduceBy, 0);

			foreach (var aTransform in SpritesToBeResizedAndMovedY)
				if (aTransform != null)
					aTransform.DOScale(aTransform.localScale.x * reduceBy, 0).OnComplete(() =>
					{
						// World y is scaled too, e.g. 2 becomes 1.6 with 0.8, moving the object
						// toward y 0.
						aTransform.DOMoveY(aTransform.transform.position.y * reduceBy, 0);
					});
		}
	}
}
