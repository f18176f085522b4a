// Stand-in for DG.DeExtensions' Unity extensions (Demigiant DeExtensions): setters for single values of
// transforms, colours and alphas, and colour helpers, as the project calls them.
using UnityEngine;
using UnityEngine.UI;

namespace DG.DeExtensions
{
    public static class UnityExtensions
    {
        #region Transform

        public static void SetLocalScale(this Transform t, float scale)
        {
            t.localScale = new Vector3(scale, scale, scale);
        }

        public static void SetLocalScaleY(this Transform t, float value)
        {
            Vector3 scale = t.localScale;
            t.localScale = new Vector3(scale.x, value, scale.z);
        }

        /// <summary>Sets the world position's y</summary>
        public static void SetY(this Transform t, float value)
        {
            Vector3 position = t.position;
            t.position = new Vector3(position.x, value, position.z);
        }

        public static void SetLocalZ(this Transform t, float value)
        {
            Vector3 position = t.localPosition;
            t.localPosition = new Vector3(position.x, position.y, value);
        }

        public static void SetAnchoredPosY(this RectTransform t, float value)
        {
            t.anchoredPosition = new Vector2(t.anchoredPosition.x, value);
        }

        #endregion

        #region Colours and alphas

        /// <summary>Sets the alpha of an Image, a Text or a TextMesh Pro text</summary>
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            Color c = graphic.color;
            c.a = alpha;
            graphic.color = c;
        }

        public static void SetAlpha(this SpriteRenderer renderer, float alpha)
        {
            Color c = renderer.color;
            c.a = alpha;
            renderer.color = c;
        }

        /// <summary>Sets the colour with the given alpha instead of its own</summary>
        public static void SetColor(this Graphic graphic, Color color, float alpha)
        {
            color.a = alpha;
            graphic.color = color;
        }

        /// <summary>Returns the colour with its red, green and blue multiplied by the factor (clamped), alpha unchanged</summary>
        public static Color ChangeBrightness(this Color color, float factor)
        {
            return new Color(Mathf.Clamp01(color.r * factor), Mathf.Clamp01(color.g * factor), Mathf.Clamp01(color.b * factor), color.a);
        }

        /// <summary>Returns the colour as RRGGBBAA hex (no #)</summary>
        public static string ToHex(this Color color)
        {
            return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2") + ToByte(color.a).ToString("X2");
        }

        static int ToByte(float channel)
        {
            return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255);
        }

        #endregion
    }
}
