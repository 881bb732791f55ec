using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using System;
using System.Timers;
using SELDENOR.Mobile.Vote.Droid.Controls;
using Xamarin.Forms.Platform.Android;

namespace SELDENOR.Mobile.Vote.Droid.Controls
{
    /// <summary>
    /// List that repeats its items and wraps the scroll position to look endless, then snaps the
    /// row nearest the middle into the centre.
    /// </summary>
    public class InfiniteListView : ListView
    {
        /// <summary>
        /// The wrapper reports the real count times this. With 5 items there are positions 0 to 14,
        /// and position 7 shows item 7 % 5 = 2.
        /// </summary>
        private static int REPEAT_COUNT = 3;

        private InfiniteListAdapter mInfiniteListAdapter;
        private bool mEnableInfiniteScrolling = true;
        private int selectedIndex = -1;
        private int oldTop, oldFirstVisibleItem;

        public InfiniteListView(Context context) : base(context)
        {
            Scroll += OnScroll;
            ScrollStateChanged += OnScrollStateChange;
            LayoutChange += OnLayoutChange;
            // Rows may draw outside their own bounds.
            SetClipChildren(false);
            EnableInfiniteScrolling(true);
            Divider = null;
            // Ten times the normal friction stops flings sooner, so the idle state that triggers
            // Center comes quickly.
            SetFriction(ViewConfiguration.ScrollFriction * 10f);
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // The event fires only when the index actually changes.
                if (value != selectedIndex) {
                    selectedIndex = value;
                    SelectedIndexChanged?.Invoke(this, selectedIndex);
                }
            }
        }
        public EventHandler<int> SelectedIndexChanged;
        /// <summary>
        /// Valid only after SetAdapter, since Adapter must be the wrapper.
        /// </summary>
        public int RealCount => ((InfiniteListAdapter)Adapter).RealCount();
        public int ScrollToIndex { get; set; } = -1;

        public void SetAdapter(BaseAdapter adapter)
        {
            mInfiniteListAdapter = new InfiniteListAdapter(adapter);
            // Carries over the current flag, so EnableInfiniteScrolling works before or after
            // SetAdapter.
            mInfiniteListAdapter.EnableInfiniteScrolling(mEnableInfiniteScrolling);
            Adapter = mInfiniteListAdapter;
        }

        public void EnableInfiniteScrolling(bool enableInfiniteScrolling)
        {
            mEnableInfiniteScrolling = enableInfiniteScrolling;
            if (mInfiniteListAdapter != null)
            {
                mInfiniteListAdapter.EnableInfiniteScrolling(enableInfiniteScrolling);
            }

            if (mEnableInfiniteScrolling)
            {
                HorizontalScrollBarEnabled = false;
                VerticalScrollBarEnabled = false;
            }
        }

        /// <summary>
        /// Picks the visible position whose middle is nearest the list's middle, scrolls it there,
        /// and selects it. Every row is taken to have the first child's height.
        /// </summary>
        public void Center()
        {
            var centerY = Height / 2;

            var firstChild = GetChildAt(0);

            var minDistanceFromCenter = Int32.MaxValue;
            var centerItem = 0;
            for (var i = FirstVisiblePosition; i <= LastVisiblePosition; i++)
            {
                var view = GetViewByPosition(i);
                // Example: Height 600 gives centerY 300. With rows of 100, a row with top 250 is
                // |300 - 250 - 50| = 0 from the centre.
                var distanceFromCenter = Math.Abs(centerY - view.Top - firstChild.Height / 2);

                if (distanceFromCenter < minDistanceFromCenter)
                {
                    minDistanceFromCenter = distanceFromCenter;
                    centerItem = i;
                }
            }

            var centerView = GetViewByPosition(centerItem);

            CustomScrollBy(firstChild.Height / 2 - (centerY - centerView.Top));

            // Modulo turns the repeated position back into a real item index, e.g. position 7 of 5
            // items gives 2.
            SelectedIndex = centerItem % RealCount;
        }

        public View GetViewByPosition(int position)
        {
            var firstListItemPosition = FirstVisiblePosition;
            var lastListItemPosition = FirstVisiblePosition + ChildCount - 1;

            if (position < firstListItemPosition || position > lastListItemPosition)
            {
                return Adapter.GetView(position, GetChildAt(position), this);
            }
            else
            {
                // Visible positions map to child indexes counted from the first visible row.
                var index = position - firstListItemPosition;
                return GetChildAt(index);
            }
        }

        /// <summary>
        /// Scrolls item index into the middle copy of the repeated list. Example: rows 100 high,
        /// centerY 300, first visible 0 at top 0, index 2, RealCount 5. Then 50 - (300 - 0 - 200) +
        /// 500 = 450, which moves position 7 from top 700 to 250, centred at 300.
        /// </summary>
        public void ScrollToSelectedIndex(int index)
        {
            var centerY = Height / 2;
            var firstChild = GetViewByPosition(FirstVisiblePosition);
            var centerIndex = FirstVisiblePosition - index;
            CustomScrollBy((firstChild.Height / 2 - (centerY - firstChild.Top + (centerIndex * firstChild.Height))) + RealCount * firstChild.Height);
        }

        void CustomScrollBy(int distance)
        {
            // Once started, this timer repeats the scroll every 500 ms.
            var scrollEventTimer = new System.Timers.Timer();
            scrollEventTimer.Interval = 500;
            scrollEventTimer.Elapsed += delegate
            {
                SmoothScrollBy(distance, 300);
            };

            var timer = new System.Timers.Timer();
            timer.Interval = 100;
            // Fires once after 100 ms, scrolls, then hands over to the repeating timer.
            timer.Elapsed += delegate
            {
                SmoothScrollBy(distance, 300);
                timer.Stop();
                scrollEventTimer.Start();
            };
            // Removed before the programmatic scroll so it triggers neither Center nor the wrap
            // jumps.
            Scroll -= OnScroll;
            ScrollStateChanged -= OnScrollStateChange;
            timer.Start();
        }

        public void OnScrollStateChange(object sender, ScrollStateChangedEventArgs e)
        {
            ScrollState scrollState = e.ScrollState;
            // Snaps only when scrolling has come to rest.
            if (scrollState != ScrollState.Idle)
            {
                return;
            }
            this.Center();
        }

        public void OnLayoutChange(object sender, LayoutChangeEventArgs e)
        {
            // Skips the first layout, when the view had no size yet. After one real layout the
            // handler removes itself, so the initial scroll happens once.
            if (e.OldBottom != 0)
            {
                if (ScrollToIndex != -1)
                {
                    ScrollToSelectedIndex(ScrollToIndex);
                }
                else
                {
                    ScrollToSelectedIndex(0);
                    SelectedIndex = 0;
                }
                LayoutChange -= OnLayoutChange;
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (oldh != h)
            {
                ScrollToSelectedIndex(ScrollToIndex);
            }
        }

        public void OnScroll(object sender, AbsListView.ScrollEventArgs e)
        {
            if (!mEnableInfiniteScrolling)
            {
                return;
            }
            var itemView = GetChildAt(0);
            if (itemView == null)
            {
                return;
            }
            var realTotalItemCount = mInfiniteListAdapter.RealCount();

            if (realTotalItemCount == 0)
            {
                return;
            }

            // At the top while scrolling up, jump forward one full copy, keeping the pixel offset.
            // Position 0 becomes RealCount, which shows the same item.
            if (e.FirstVisibleItem == 0 && itemView.Top <= 0 && GetScrollDirection(e.View, e.FirstVisibleItem, e.TotalItemCount, e.VisibleItemCount) == ScrollDirection.Up)
            {
                // Posted so the jump runs after the current scroll callback finishes.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    SetSelectionFromTop(realTotalItemCount, itemView.Top);
                });
            }

            // At the bottom while scrolling down, jump back one full copy to the same item.
            if (e.TotalItemCount == e.FirstVisibleItem + e.VisibleItemCount && GetScrollDirection(e.View, e.FirstVisibleItem, e.TotalItemCount, e.VisibleItemCount) == ScrollDirection.Down)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    SetSelectionFromTop(e.FirstVisibleItem - realTotalItemCount, itemView.Top);
                });
            }
        }

        /// <summary>
        /// Updates the stored top and first position on every call, so each call changes what the
        /// next call returns.
        /// </summary>
        private ScrollDirection GetScrollDirection(Android.Widget.AbsListView absListView, int firstVisibleItem, int totalItemCount, int visibleItemCount)
        {
            ScrollDirection scrollDirection;

            View childAt = absListView.GetChildAt(0);
            int top = childAt == null ? 0 : childAt.Top;
            int lastVisibleItem = firstVisibleItem + visibleItemCount;

            if (firstVisibleItem == oldFirstVisibleItem)
            {
                // The first row moving down on screen means the user is scrolling up.
                if (top > oldTop)
                    scrollDirection = ScrollDirection.Up;
                else if (top < oldTop)
                    scrollDirection = ScrollDirection.Down;
                else
                    scrollDirection = ScrollDirection.Stays;
            }
            else if (firstVisibleItem < oldFirstVisibleItem)
            {
                scrollDirection = ScrollDirection.Up;
            }
            else if (firstVisibleItem > oldFirstVisibleItem)
            {
                scrollDirection = ScrollDirection.Down;
            }
            else
            {
                scrollDirection = ScrollDirection.Stays;
            }

            // Once the last row is visible, the result comes from comparing the previous first
            // position with lastVisibleItem.
            if (lastVisibleItem == totalItemCount)
            {
                if (oldFirstVisibleItem > lastVisibleItem)
                    scrollDirection = ScrollDirection.Up;
                else if (oldFirstVisibleItem < lastVisibleItem)
                    scrollDirection = ScrollDirection.Down;
                else
                    scrollDirection = ScrollDirection.Stays;
            }

            this.oldTop = top;
            this.oldFirstVisibleItem = firstVisibleItem;

            return scrollDirection;
        }

        /// <summary>
        /// Presents the core adapter's items repeated REPEAT_COUNT times and maps every position
        /// back with modulo.
        /// </summary>
        public class InfiniteListAdapter : BaseAdapter<string>
        {
            private BaseAdapter mCoreAdapter;
            private bool mEnableInfiniteScrolling = true;

            public InfiniteListAdapter(BaseAdapter coreAdapter)
            {
                mCoreAdapter = coreAdapter;
            }

            public void EnableInfiniteScrolling(bool enableInfiniteScrolling)
            {
                mEnableInfiniteScrolling = enableInfiniteScrolling;
            }

            public int RealCount()
            {
                return mCoreAdapter.Count;
            }

            /// <summary>
            /// Works only when the core adapter is an ImageAdapter.
            /// </summary>
            public override string this[int position] => ((ImageAdapter)mCoreAdapter)[position];

            public int PositionToIndex(int position)
            {
                var count = mCoreAdapter.Count;

                // Guards the modulo against division by zero when the core adapter is empty.
                if (count == 0)
                {
                    return 0;
                }

                return position % count;
            }

            public override void RegisterDataSetObserver(DataSetObserver observer)
            {
                // Observers go to the core adapter, so its change notifications reach the list
                // directly.
                mCoreAdapter.RegisterDataSetObserver(observer);
            }

            public override void UnregisterDataSetObserver(DataSetObserver observer)
            {
                mCoreAdapter.UnregisterDataSetObserver(observer);
            }

            public override int Count
            {
                get
                {
                    var count = mCoreAdapter.Count;
                    if (!mEnableInfiniteScrolling)
                    {
                        return count;
                    }
                    return count * REPEAT_COUNT;
                }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return mCoreAdapter.GetItem(PositionToIndex(position));
            }

            public override long GetItemId(int position)
            {
                return mCoreAdapter.GetItemId(PositionToIndex(position));
            }

            public override bool HasStableIds
            {
                get { return mCoreAdapter.HasStableIds; }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                return mCoreAdapter.GetView(PositionToIndex(position), convertView, parent);
            }

            public override int GetItemViewType(int position)
            {
                return mCoreAdapter.GetItemViewType(PositionToIndex(position));
            }

            public override int ViewTypeCount
            {
                get { return mCoreAdapter.ViewTypeCount; }
            }

            public override bool IsEmpty
            {
                get { return mCoreAdapter.IsEmpty; }
            }

            public override bool AreAllItemsEnabled()
            {
                return mCoreAdapter.AreAllItemsEnabled();
            }

            public override bool IsEnabled(int position)
            {
                return mCoreAdapter.IsEnabled(PositionToIndex(position));
            }
        }
    }
}
