/*
 * Holds the sprite lists the card UI looks up by name: effect symbols, card images with their
 * thumbnails, newspaper reaction images and inventory item images. Each lookup walks its list in
 * order and returns the first entry whose name matches, or null when none does.
 */
using UnityEngine;
using DG.DeInspektor.Attributes;
using OL;
using System.Collections.Generic;

namespace FootballDrama {
    public class CardsConfig : ScriptableObject {

        /*
        Le immagini delle card devono essere state importate
        con Texture Type = Sprite (2D)
        Alpha Is Transparency = true
        Generate Mip Map = true
        */

        [DeHeader("Assets for card effects", order = 11, fontStyle = FontStyle.Bold, backgroundColor = "853629FF", textColor = "FFFFFFFF")]
        public List<IdImage> EffectSymbol;

        [DeHeader("Assets for cards", order = 11, fontStyle = FontStyle.Bold, backgroundColor = "853629FF", textColor = "FFFFFFFF")]
        public List<IdImageThumb> CardPreviewThumb;

        [DeHeader("Gazzettino images", order = 11, fontStyle = FontStyle.Bold, backgroundColor = "853629FF", textColor = "FFFFFFFF")]

        [SerializeField]
        public List<IdImage> GazzettinoReaction; // Immagini semplice per giornaleKO

        [DeHeader("Inventory", order = 11, fontStyle = FontStyle.Bold, backgroundColor = "C7B299FF", textColor = "000000FF")]
        public List<InventoryImage> InventoryItems;

        public enum InventoryItem {
            RECORDING_CALL, // Una registrazione al cellulare
            SPLATTER_BET_RECEIPT, // Una ricevuta di scommessa illegale sporca
        }

        [System.Serializable]
        public class InventoryImage {
            public InventoryItem Item;
            [DeImagePreview]
            public Sprite Image;
        }

        /// <summary>
        /// Returns the full image of the first CardPreviewThumb entry whose Name equals the given
        /// type exactly, case included. GetThumbForCard searches the same list but returns the
        /// thumbnail instead.
        /// </summary>
        public Sprite GetSpriteForCard(string cardTypeType) {
            foreach (var cei in CardPreviewThumb) {
                if (cei.Name == cardTypeType) {
                    return cei.Image;
                }
            }
            return null;
        }

        public Sprite GetThumbForCard(string cardTypeType) {
            foreach (var cei in CardPreviewThumb) {
                if (cei.Name == cardTypeType) {
                    return cei.ImageThumb;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the card lookups, this match ignores case and surrounding spaces, so "speed "
        /// finds an entry named "SPEED". A null property throws when ToUpper is called on it.
        /// </summary>
        public Sprite GetSpriteForEffectSymbol(string property) {
            foreach (var symbol in EffectSymbol) {
                if (symbol.Name.ToUpper().Trim() == property.ToUpper().Trim()) {
                    return symbol.Image;
                }
            }
            return null;
        }

    }
}
