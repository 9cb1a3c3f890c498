// Stand-in for EnhancedUI.EnhancedScroller (asset-store package, not on this machine): a scroller of recycled cell views, no drawing.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public int cellIndex;
        public int dataIndex;

        public virtual void RefreshCellView()
        {
        }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        private IEnhancedScrollerDelegate scrollerDelegate;
        private readonly List<EnhancedScrollerCellView> activeCellViews = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> recycledCellViews = new List<EnhancedScrollerCellView>();
        private readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> prefabOf = new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();

        public event ScrollerSnappedDelegate scrollerSnapped;

        // How far the cells are scrolled along the scroller, in pixels.
        public float ScrollPosition { get; private set; }

        public IEnhancedScrollerDelegate Delegate
        {
            get { return scrollerDelegate; }
            set
            {
                scrollerDelegate = value;
                ReloadData();
            }
        }

        public void ReloadData()
        {
            foreach (EnhancedScrollerCellView cellView in activeCellViews)
            {
                cellView.gameObject.SetActive(false);
                recycledCellViews.Add(cellView);
            }
            activeCellViews.Clear();
            if (scrollerDelegate == null)
            {
                return;
            }
            int count = scrollerDelegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                EnhancedScrollerCellView cellView = scrollerDelegate.GetCellView(this, i, i);
                cellView.cellIndex = i;
                cellView.dataIndex = i;
                cellView.transform.SetParent(transform, false);
                activeCellViews.Add(cellView);
            }
            ScrollPosition = 0f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView cellView = recycledCellViews.Find(v => v != null && prefabOf[v] == cellPrefab);
            if (cellView != null)
            {
                recycledCellViews.Remove(cellView);
                cellView.gameObject.SetActive(true);
                return cellView;
            }
            cellView = Instantiate(cellPrefab, transform, false);
            cellView.gameObject.SetActive(true);
            prefabOf[cellView] = cellPrefab;
            return cellView;
        }

        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f)
        {
            float position = 0f;
            for (int i = 0; i < dataIndex; i++)
            {
                position += scrollerDelegate.GetCellViewSize(this, i);
            }
            ScrollPosition = position + cellOffset * scrollerDelegate.GetCellViewSize(this, dataIndex)
                - scrollerOffset * ((RectTransform)transform).rect.width;
        }

        // The host's swipe command: the scroller settles on that cell.
        public void Swipe(int dataIndex)
        {
            JumpToDataIndex(dataIndex);
            EnhancedScrollerCellView cellView = activeCellViews.Find(v => v.dataIndex == dataIndex);
            scrollerSnapped?.Invoke(this, cellView.cellIndex, dataIndex, cellView);
        }
    }
}
