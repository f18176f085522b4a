using System;
using System.Collections.Generic;
using DG.DeExtensions;
using DG.Outspoken.Core;
using UnityEngine;

namespace DG.Outspoken
{
    /// <summary>
    /// An actor of the project (loaded from the project's actors file)
    /// </summary>
    [Serializable]
    public class Actor
    {
        public string guid;
        public string name;
        public ActorType type;
        public ActorGender gender;
        public Color color = Color.white;
        public Color secondaryColor = Color.white;
        /// <summary>GUID of the main portrait texture inside the project's <see cref="ProjectReferences"/></summary>
        public string portraitGuid;
        /// <summary>Main portrait (assigned when the project is loaded)</summary>
        public Texture2D portrait;
        /// <summary>Other portraits, usually one for each mood</summary>
        public List<ActorPortrait> portraits = new List<ActorPortrait>();

        /// <summary>
        /// Built lazily on first read and cached; Clone resets it so a clone builds its own sprite.
        /// </summary>
        Sprite _fooPortraitSprite;
        /// <summary>Sprite created from the main portrait</summary>
        public Sprite portraitSprite
        {
            get {
                if (_fooPortraitSprite == null) {
                    // With no portrait assigned, a blank 50x50 texture is created and kept as the
                    // portrait, so this getter never returns null.
                    if (portrait == null) portrait = new Texture2D(50, 50);
                    _fooPortraitSprite = Sprite.Create(portrait, new Rect(0, 0, portrait.width, portrait.height), new Vector2(0.5f, 0.5f));
                }
                return _fooPortraitSprite;
            }
        }

        #region Public Methods

        public bool Is(ActorType actorType)
        {
            return type == actorType;
        }

        /// <summary>
        /// Returns the sprite of the portrait whose moodId is the given mood's name (or symbol),
        /// or NULL if there's no such portrait
        /// </summary>
        public Sprite GetPortraitByMood(MoodType mood)
        {
            if (portraits == null) return null;
            string moodName = mood.ToString();
            string moodSymbol;
            MoodSymbolsData.TypeToSymbol.TryGetValue(mood, out moodSymbol);
            foreach (ActorPortrait p in portraits) {
                // && binds tighter than ||, so the symbol is compared only when it is non-empty. A
                // mood with no symbol never matches a portrait whose moodId is empty.
                if (p.moodId == moodName || !moodSymbol.IsNullOrEmpty() && p.moodId == moodSymbol) return p.sprite;
            }
            return null;
        }

        public Actor Clone()
        {
            // MemberwiseClone shares every reference field, so the sprite cache is reset and each
            // portrait is cloned into a new list.
            Actor result = (Actor)MemberwiseClone();
            result._fooPortraitSprite = null;
            result.portraits = new List<ActorPortrait>();
            if (portraits != null) {
                foreach (ActorPortrait p in portraits) result.portraits.Add(p.Clone());
            }
            return result;
        }

        #endregion

        #region Static Methods

        /// <summary>Returns the actor with the given GUID, or NULL if there's none (or no project is loaded)</summary>
        public static Actor ByGuid(string guid)
        {
            // An empty or null guid is rejected here, before the dictionary lookup.
            if (guid.IsNullOrEmpty() || OutspokenData.I == null) return null;
            Actor result;
            OutspokenData.I.actorByGuid.TryGetValue(guid, out result);
            return result;
        }

        /// <summary>Returns the first actor with the given name, or NULL if there's none</summary>
        public static Actor ByName(string name)
        {
            if (OutspokenData.I == null) return null;
            foreach (Actor a in OutspokenData.I.actors) {
                if (a.name == name) return a;
            }
            return null;
        }

        /// <summary>Returns all the actors of the loaded project</summary>
        public static List<Actor> GetAll()
        {
            // This is the project's own list, not a copy, so edits to it change the loaded actors.
            return OutspokenData.I == null ? null : OutspokenData.I.actors;
        }

        #endregion
    }
}
