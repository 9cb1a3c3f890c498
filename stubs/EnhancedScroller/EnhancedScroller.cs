// Stand-in for EnhancedUI.EnhancedScroller (asset-store package, not on this machine): a scroller of recycled cell views, no drawing.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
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
            // Every cell is made and kept live at once, whereas EnhancedScroller makes only the
            // cells in view and recycles the rest.
            for (int i = 0; i < count; i++)
            {
                EnhancedScrollerCellView cellView = scrollerDelegate.GetCellView(this, i, i);
                cellView.cellIndex = i;
                cellView.dataIndex = i;
                activeCellViews.Add(cellView);
            }
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView cellView = recycledCellViews.Find(v => prefabOf[v] == cellPrefab);
            if (cellView != null)
            {
                recycledCellViews.Remove(cellView);
                cellView.gameObject.SetActive(true);
                return cellView;
            }
            cellView = Instantiate(cellPrefab, transform, false);
            prefabOf[cellView] = cellPrefab;
            return cellView;
        }

        // Every cell is live and nothing is drawn, so there is no scroll position to move.
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f)
        {
        }

        // The host's swipe command: the scroller settles on that cell, if there is one.
        public bool Swipe(int dataIndex)
        {
            EnhancedScrollerCellView cellView = activeCellViews.Find(v => v.dataIndex == dataIndex);
            if (cellView == null)
            {
                return false;
            }
            scrollerSnapped?.Invoke(this, cellView.cellIndex, dataIndex, cellView);
            return true;
        }
    }
}
