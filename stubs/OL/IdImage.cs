// Stand-in for OL.IdImage and OL.IdImageThumb (the studio's framework OL): a sprite with the id it is looked up by, in config assets.
using System;
using UnityEngine;

namespace OL
{
    [Serializable]
    public class IdImage
    {
        public string Name;
        public Sprite Image;
    }

    [Serializable]
    public class IdImageThumb
    {
        public string Name;
        public Sprite Image;
        public Sprite ImageThumb;
    }
}
