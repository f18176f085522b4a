/*
 * Lets the player reorder inventory cards by dragging. Each card's CardUIManager follows the
 * pointer in Update while dragged. OnDragStart lifts the card out of the layout and leaves a
 * translucent placeholder in its slot. OnDragEnd destroys the placeholder, raycasts under the
 * pointer and reorders against the first other card hit. InventoryUIManager shares the prefab,
 * canvas and one placeholder slot through its static I, so one card drags at a time and OnDragEnd
 * must follow OnDragStart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace FootballDrama
{
    public class CardUIManager : MonoBehaviour
    {
        [Header("Configuration")]
        public TMPro.TextMeshProUGUI CardDescription;
        public Image CardImage;
        public string CardTypeConst;

        [Header("Computed")]
        private bool beingDragged;
        public int dragStartIndex;
        private LayoutElement myLayout;
        private Image myImage;

        void Start()
        {
            myLayout = GetComponent<LayoutElement>();
            myImage = GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {
            if (beingDragged)
            {
                Vector2 localPoint;
                // Converts the mouse into the canvas's local space using its camera, then back to
                // world space, so the card tracks the pointer on camera-space canvases too.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(InventoryUIManager.I.MainCanvas.transform as RectTransform, Input.mousePosition, InventoryUIManager.I.MainCanvas.worldCamera, out localPoint);
                transform.position = InventoryUIManager.I.MainCanvas.transform.TransformPoint(localPoint);
            }
        }

        public void OnDragStart()
        {
            transform.DOScale(1.1f, 0.1f);
            beingDragged = true;
            dragStartIndex = transform.GetSiblingIndex();
            // Being the last sibling draws the card above the others, and ignoreLayout stops the
            // grid from pulling it back while it moves.
            transform.SetAsLastSibling();
            myLayout.ignoreLayout = true;
            // The placeholder is a prefab copy placed at the card's old index. Its text is
            // blanked, its picture is hidden, and it takes this card's color at 0.6 alpha, keeping
            // the gap open.
            InventoryUIManager.I.Ghost = Instantiate(InventoryUIManager.I.InventoryCardPrefab, transform.parent);

            InventoryUIManager.I.Ghost.transform.SetSiblingIndex(dragStartIndex);

            CardUIManager gui = InventoryUIManager.I.Ghost.GetComponent<CardUIManager>();
            gui.CardDescription.text = "";
            gui.CardImage.enabled = false;
            gui.GetComponent<Image>().DOColor(myImage.color, 0);
            gui.GetComponent<Image>().DOFade(0.6f, 0);
        }

        public void OnDragEnd()
        {
            Destroy(InventoryUIManager.I.Ghost.gameObject);

            beingDragged = false;
            var pointerEvent = new PointerEventData(EventSystem.current);
            pointerEvent.position = Input.mousePosition;
            var hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEvent, hits);
            foreach (var hit in hits)
            {
                GameObject HitWhat = hit.gameObject;
                // Only the first hit that is another card counts. This card takes the target's
                // index, and the target goes to index + 1 if it lay before the drag start,
                // otherwise back to index.
                if (HitWhat != gameObject
                     && HitWhat.GetComponent<CardUIManager>() != null)
                {
                    CardUIManager gui = HitWhat.GetComponent<CardUIManager>();
                    int index = gui.transform.GetSiblingIndex();
                    transform.SetSiblingIndex(index);
                    if (index < dragStartIndex)
                    {
                        gui.gameObject.transform.SetSiblingIndex(index + 1);
                    }
                    else
                    {
                        gui.gameObject.transform.SetSiblingIndex(index);
                    }
                    break;
                }
            }

            myLayout.ignoreLayout = false;

            // Drop feedback: the scale goes 0.9, then 1.1, then 1, over 0.1 s each.
            transform.DOScale(0.9f, 0.1f).OnComplete(() =>
            {
                transform.DOScale(1.1f, 0.1f).OnComplete(() =>
                {
                    transform.DOScale(1f, 0.1f);
                });
            });
        }
    }

    public class InventoryUIManager : MonoBehaviour
    {
        [Header("Configuration")]
        public RectTransform InventoryCardPrefab;
        public RectTransform CardGrid;
        public Canvas MainCanvas;

        [Header("Computed")]
        public RectTransform Ghost;

        /// <summary>
        /// Set by the first instance to wake; later instances leave it unchanged.
        /// </summary>
        public static InventoryUIManager I;

        private void Awake()
        {
            if (I == null)
            {
                I = this;
            }
        }

        /// <summary>
        /// Looks up each card under CardGrid by its CardTypeConst in hierarchy order, so the list
        /// follows the on-screen order.
        /// </summary>
        public void DeckSorted()
        {
            List<CardType> Sorted = new List<CardType>();
            CardUIManager[] cards = CardGrid.GetComponentsInChildren<CardUIManager>();
            for (int i = 0; i < cards.Length; i++)
            {
                Sorted.Add(CardType.CardTypes[cards[i].CardTypeConst]);
            }
        }
    }

}
