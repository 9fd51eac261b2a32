/*
 * Keeps a vertically scrolling grid showing only the items that fall inside the ScrollRect
 * viewport. It sizes the Content to hold every row, and works out the visible item indices from
 * how far the Content has scrolled. It then shifts the grid layout group down so the few live
 * items sit over those rows. Awake caches the rects and listens for scroll changes, and Init must
 * then supply the accessor and cache the cell height. On each scroll the visible range is
 * recomputed, and only a changed range makes the accessor rebuild its list before UpdateView
 * repositions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace Peppermint.DataBinding
{
    /// <summary>動態列表專用的Gird容器管理者。</summary>
    [RequireComponent(typeof(ScrollRect))]
    public class GridLayoutGroupController : MonoBehaviour, IDynamicController
    {
        public GridLayoutGroup layoutGroup;


        /// <summary>
        /// Copied from layoutGroup.cellSize.y in Init, so it stays zero until Init runs.
        /// </summary>
        private float itemHeight;

        private ScrollRect scrollRect;
        private RectTransform contentRT;
        private RectTransform layoutGroupRT;

        private IDynamicBindingAccessor accessor;

        /// <summary>最後一次可見的列舉範圍。</summary>
        private IndexRange lastRange;

        /// <summary>
        /// Scroll handling, GetDynamicItems and UpdateView all return early while this is false, so
        /// nothing happens before Init supplies a bound accessor.
        /// </summary>
        public bool IsAccessorReady
        {
            get
            {
                if (accessor == null || accessor.IsBound == false)
                    return false;

                return true;
            }
        }

        private void Awake()
        {
            //檢查重要參數
            if (layoutGroup == null)
            {
                Debug.LogError("layoutGroup is null", this.gameObject);
                return;
            }

            scrollRect = GetComponent<ScrollRect>();
            if (scrollRect == null)
            {
                Debug.LogError("Require ScrollRect component", this.gameObject);
                return;
            }


            //初始化
            this.lastRange = IndexRange.Empty;

            // If either check above failed, these fields and the scroll listener are never set up.
            this.contentRT = scrollRect.content;
            this.layoutGroupRT = layoutGroup.transform as RectTransform;

            //滾輪核心已設置成上錨，方便設置Content位置進行滾動。
            this.contentRT.pivot = new Vector2(0.5f, 1.0f);

            //變動事件監聽
            scrollRect.onValueChanged.AddListener(OnScrollRectChanged);
        }

        private void OnDestroy()
        {
            scrollRect.onValueChanged.RemoveListener(OnScrollRectChanged);
        }

        /// <summary>透過比較Content的當前Position，得知當前實際索引位。</summary>
        private int GetItemIndexV(float y)
        {
            int index = 0;

            RectOffset padding = layoutGroup.padding;
            // Worked example with padding.top 10, itemHeight 100 and spacing.y 20: y 50 is below
            // 110 and gives row 0, while y 250 gives (250-110)/120 = 1, plus 1, so row 2. A row
            // counts as scrolled past once y passes its bottom edge.
            if (y < padding.top + this.itemHeight)
            {
                index = 0;
            }
            else
            {
                index = (int)((y - (padding.top + this.itemHeight)) / (layoutGroup.spacing.y + this.itemHeight)) + 1;
            }

            return index;
        }


        private IndexRange GetVisibleRange()
        {

            //獲取容器的高度
            var contentHeight = this.scrollRect.viewport.rect.height;
            if (contentHeight == 0) //容器無高度則獲取Self的高度
            {
                contentHeight = ((RectTransform)this.transform).rect.height;

                //若Self的高度也無高度，則不返回任何物件
                if (contentHeight == 0)
                {
                    return IndexRange.Empty;
                }
            }

            // With the Content pivot at the top, anchoredPosition.y is the distance scrolled down,
            // and adding the viewport height gives the lower edge of the view.
            float minY = this.contentRT.anchoredPosition.y;
            float maxY = this.contentRT.anchoredPosition.y + contentHeight;
            int minRow = GetItemIndexV(minY);
            int maxRow = GetItemIndexV(maxY);
            int itemCount = this.accessor.ItemCount;

            //計算出來的值大於物件列表則回傳空
            if (itemCount == 0 || minRow >= itemCount)
                return IndexRange.Empty;

            int constraintCount = layoutGroup.constraintCount;
            // Rows become item indices: the first item of minRow and the last slot of maxRow. With
            // 3 per row, rows 1 to 2 and 7 items, this gives 3 and 8, and the cap below brings 8
            // down to 6.
            minRow = Mathf.Clamp(minRow, 0, itemCount - 1) * constraintCount;
            maxRow = Mathf.Clamp(maxRow, 0, itemCount - 1) * constraintCount + (constraintCount - 1);        //此行列可能會顯示1-4個物件，所以取1-4的最後一個單位。

            //修正到準確的行數，若大於 or 等於完整的項目數量，則均設為結束的行數索引。
            maxRow = (maxRow >= itemCount - 1) ? itemCount - 1 : maxRow;

            return new IndexRange(minRow, maxRow);

        }

        /// <summary>更新以 ScrollRect 當前垂直捲軸顯示的 Content 範圍。</summary>
        private void UpdateContentSize()
        {

            int itemCount = this.accessor.ItemCount;
            // Item count is turned into a row count, rounding up: 7 items at 3 per row give 3
            // rows.
            itemCount = (int)Math.Ceiling((float)itemCount / (float)this.layoutGroup.constraintCount);

            var padding = layoutGroup.padding;
            // With padding 10 and 10, spacing 20 and cell height 100, 3 rows give 20 + 2*20 +
            // 3*100 = 360. Spacing is only counted between rows.
            float height = padding.top + padding.bottom + Mathf.Max(0, itemCount - 1) * layoutGroup.spacing.y + itemHeight * itemCount;
            var newSize = new Vector2(0.0f, height);

            //Content 的寬高設定。
            if (contentRT.sizeDelta != newSize)
            {
                // A sizeDelta width of 0 leaves the width equal to the span of the Content's
                // anchors.
                contentRT.sizeDelta = newSize;
            }

        }


        private void OnScrollRectChanged(Vector2 pos)
        {
            if (IsAccessorReady == false)
                return;

            IndexRange range = GetVisibleRange();

            //範圍列舉是否改變，以由此決定是否更新顯示。
            if (range == this.lastRange)
                return;

            this.lastRange = range;
            this.accessor.UpdateDynamicList();
            this.UpdateView();
        }

        public void Init(IDynamicBindingAccessor accessor, object args)
        {

            this.accessor = accessor;

            var controllerInit = (GameObject)args;

            this.itemHeight = layoutGroup.cellSize.y;

        }


        /// <summary>獲取顯示給 ScrollRect 的動態物件。</summary>
        public void GetDynamicItems(System.Collections.Generic.List<object> dynamicList)
        {
            if (this.IsAccessorReady == false)
                return;

            // 當前 ScrollRect 的顯示範圍內的列舉
            IndexRange visibleRange = GetVisibleRange();
            if (visibleRange == IndexRange.Empty)
                return;

            // Items are appended in index order from Min to Max inclusive, and the list passed in
            // is not cleared first.
            for (int index = visibleRange.Min; index <= visibleRange.Max; index++)
            {
                object item = this.accessor.GetItem(index);
                dynamicList.Add(item);
            }
        }


        /// <summary>更新 Container、Content。</summary>
        public void UpdateView()
        {
            if (IsAccessorReady == false)
                return;

            UpdateContentSize();

            float axisY = contentRT.anchoredPosition.y;
            int minRow = GetItemIndexV(axisY);

            //底下向上位移 (0.0f) + ( row * (cellSize.y+spacing.y) )
            float offSet = 0.0f;
            // The layout group is moved down by the height of every row scrolled past, so its
            // first child lines up with the first visible row. Its own padding still applies on
            // top of this.
            if (minRow > 0)
            {
                offSet = minRow * (this.itemHeight + this.layoutGroup.spacing.y);
            }

            this.layoutGroupRT.anchoredPosition = new Vector2(0f, (-offSet));
            return;

        }

    }

}
