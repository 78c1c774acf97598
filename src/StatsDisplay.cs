/*
 * Draws one heart image per point of maximum health and switches each between full and empty
 * sprites to show current health. Awake must run before SetMaxHealth or SetHealth, since it
 * creates the image list both use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Transfer
{
    public class StatsDisplay : MonoBehaviour
    {
        private Transform transform;
        private List<Image> images;

        public Sprite fullHeart;
        public Sprite emptyHeart;

        public StatsDisplay()
        {

        }

        public void Awake()
        {
            transform = GetComponent<Transform>();
            images = new List<Image>();
        }

        public void SetMaxHealth(int maxHealth)
        {
            // destroy all current images
            for (int i = 0; i < images.Count; i++)
            {
                // Destroy takes effect later in the frame, but the list is cleared at once, so
                // SetHealth works only on the new hearts.
                Destroy(images[i].gameObject);
            }
            images.Clear();

            // spawn new images
            for (int i = 0; i < maxHealth; i++)
            {
                // create new image
                GameObject heart = new GameObject("heart");
                heart.transform.parent = transform;
                heart.transform.localPosition = Vector3.zero;
                RectTransform rect = heart.AddComponent<RectTransform>();
                rect.anchorMin = Vector2.up;
                rect.anchorMax = Vector2.up;
                rect.sizeDelta = new Vector2(emptyHeart.rect.width, emptyHeart.rect.height);
                rect.pivot = Vector2.up;
                // Hearts run left to right from the top-left anchor with 5-unit gaps: for a
                // 16-wide sprite, heart 0 starts at x 5 and heart 1 at x 26, all 5 below the top.
                rect.anchoredPosition = new Vector2(emptyHeart.rect.width * i + 5 * (i + 1), -5);
                heart.AddComponent<CanvasRenderer>();
                Image image = heart.AddComponent<Image>();
                image.sprite = emptyHeart;
                images.Add(image);
            }
        }

        public void SetHealth(int health)
        {
            for (int i = 0; i < images.Count; i++)
            {
                images[i].sprite = i < health ? fullHeart : emptyHeart;
            }
        }
    }
}
