using UnityEngine;
using UnityEngine.UI;

namespace Jalnetro.UI
{
    /// <summary>
    /// Lays out a grid that mixes labels and toggles, from the top left: a label (a child without
    /// a Toggle) takes a whole row of its own height, toggles fill rows of cells. The content
    /// height follows the children.
    /// </summary>
    public class MixedLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;

        /// <summary>
        /// Places the active children in sibling order. The column count is what fits in the width
        /// of this RectTransform, at least one.
        /// </summary>
        public void UpdateLayout()
        {
            RectTransform content = transform as RectTransform;
            float width = content.sizeDelta.x;
            int columns = Mathf.Max(1, Mathf.FloorToInt((width + spacing.x) / (cellSize.x + spacing.x)));

            float y = 0;
            int column = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform item = transform.GetChild(i) as RectTransform;
                if (item == null || !item.gameObject.activeSelf)
                {
                    continue;
                }

                // A row of cells ends when it is full or a label follows it.
                bool isLabel = item.GetComponent<Toggle>() == null;
                if (column > 0 && (isLabel || column == columns))
                {
                    y += cellSize.y + spacing.y;
                    column = 0;
                }

                item.anchorMin = new Vector2(0, 1);
                item.anchorMax = new Vector2(0, 1);
                item.pivot = new Vector2(0, 1);
                if (isLabel)
                {
                    item.anchoredPosition = new Vector2(0, -y);
                    item.sizeDelta = new Vector2(width, item.sizeDelta.y);
                    y += item.sizeDelta.y + spacing.y;
                }
                else
                {
                    item.anchoredPosition = new Vector2(column * (cellSize.x + spacing.x), -y);
                    item.sizeDelta = cellSize;
                    column++;
                }
            }

            // The last row has no spacing below it.
            if (column > 0)
            {
                y += cellSize.y;
            }
            else if (y > 0)
            {
                y -= spacing.y;
            }
            content.sizeDelta = new Vector2(width, y);
        }
    }
}
