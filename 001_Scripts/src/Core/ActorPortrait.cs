/*
 * Holds one serializable portrait entry: a texture, its guid and a mood id. On first access it
 * builds a sprite from the texture, pivoted at the centre, and caches it. If no texture is
 * assigned, it creates a blank 50x50 one first.
 */
using UnityEngine;

namespace DG.Outspoken.Core
{
    [System.Serializable]
    public class ActorPortrait
    {
        public Texture2D image;
        public string guid;
        public string moodId = "";

        Sprite _fooPortraitSprite;
        public Sprite sprite
        {
            get {
                if (_fooPortraitSprite == null) {
                    if (image == null) image = new Texture2D(50, 50);
                    _fooPortraitSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
                }
                return _fooPortraitSprite;
            }
        }

        /// <summary>
        /// Copies only the three serialized fields, so the clone builds and caches its own sprite
        /// on first access.
        /// </summary>
        internal ActorPortrait Clone()
        {
            return new ActorPortrait {
                image = image,
                guid = guid,
                moodId = moodId
            };
        }
    }
}
