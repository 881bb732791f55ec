/*
 * A vertical ListView that appears to loop. It wraps its adapter in InfiniteListAdapter, which
 * repeats the real items REPEAT_COUNT times. When scrolling reaches either end while moving toward
 * it, the list jumps back or forward by one full cycle. When scrolling comes to rest, Center snaps
 * the row nearest the middle into the centre and sets SelectedIndex to that row's real index,
 * which raises SelectedIndexChanged. Scrolls started by the code go through CustomScrollBy, which
 * detaches the scroll listeners while it runs. The first layout that has a previous bottom scrolls
 * to ScrollToIndex, or to item 0 when it is -1.
 */
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using System;
using System.Timers;

namespace SELDENOR.Mobile.Vote.Droid.Controls
{
    public class InfiniteListView : ListView
    {
        /// <summary>
        /// -1 means no index was requested; OnLayoutChange then scrolls to 0 and selects it.
        /// </summary>
        public int ScrollToIndex { get; set; } = -1;
        bool mEnableInfiniteScrolling = true;
        /// <summary>
        /// Number of copies of the real items, e.g. 5 images give 15 list rows.
        /// </summary>
        private static int REPEAT_COUNT = 3;
        public EventHandler<int> SelectedIndexChanged;

        private int selectedIndex = -1;
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                // The event is raised only when the value actually changes, so setting the same
                // index twice notifies listeners once.
                if (value != selectedIndex)
                {
                    selectedIndex = value;
                    SelectedIndexChanged?.Invoke(this, selectedIndex);
                }
            }
        }
        InfiniteListAdapter mInfiniteListAdapter;

        public int RealCount
        {
            // Casts the current Adapter, so it works only after SetAdapter has installed the
            // wrapper.
            get { return ((InfiniteListAdapter)Adapter).RealCount(); }
        }

        public InfiniteListView(Context context) : base(context) 
        {
            Scroll += OnScroll;
            ScrollStateChanged += OnScrollStateChange;
            LayoutChange += OnLayoutChange;
            this.SetClipChildren(false);
            EnableInfiniteScrolling(true);
            Divider = null;
            // Ten times the default friction makes flings stop sooner, so fewer rows pass before
            // Center snaps.
            this.SetFriction(ViewConfiguration.ScrollFriction * 10);
        }

        /// <summary>
        /// OnScroll and RealCount rely on the wrapper, so the adapter must be set through this
        /// method rather than the Adapter property.
        /// </summary>
        public void SetAdapter(BaseAdapter adapter) 
        {
            mInfiniteListAdapter = new InfiniteListAdapter(adapter);
            mInfiniteListAdapter.EnableInfiniteScrolling(mEnableInfiniteScrolling);
            base.Adapter = mInfiniteListAdapter;
        }

        public void EnableInfiniteScrolling(bool enableInfiniteScrolling) 
        {
            this.mEnableInfiniteScrolling = enableInfiniteScrolling;

            //needed in case scrolling is enabled/disabled after the adapter is set
            if (mInfiniteListAdapter != null) 
            {
                mInfiniteListAdapter.EnableInfiniteScrolling(enableInfiniteScrolling);
            }

            //disable scrollbars if infinite scrolling is on: the scroll position
            // in this mode doesn't represent a real position in the list, so
            // the scrollbars position would be unrealistic
            if (mEnableInfiniteScrolling) 
            {
                this.HorizontalScrollBarEnabled = false;
                this.VerticalScrollBarEnabled = false;
            }
        }

        /// <summary>
        /// Compares the centre of each visible row with the list's midpoint, using the first
        /// child's height for every row, so rows are expected to be the same height. With a height
        /// of 600 and rows of 100, a row whose top is 250 gives |300-250-50| = 0, the best possible
        /// match.
        /// </summary>
        public void Center()
        {
            int halfHeight = this.Height / 2;
            View firstView = this.GetChildAt(0);
            int delta = Int32.MaxValue;
            int index = 0;
            int first = FirstVisiblePosition;
            int last = LastVisiblePosition;
            for (int i = first; i <= last; i++)
            {
                View view = GetViewByPosition(i);
                int thisDelta = System.Math.Abs(halfHeight - view.Top - firstView.Height / 2);

                if (thisDelta < delta)
                {
                    delta = thisDelta;
                    index = i;
                }
            }
            // A positive distance moves the content up; for the row with top 250 above,
            // 50-(300-250) = 0, so no scroll is needed.
            CustomScrollBy(firstView.Height / 2 - (halfHeight - GetViewByPosition(index).Top));
            // Maps the repeated position back to a real item, e.g. position 12 with 5 items
            // selects 2.
            this.SelectedIndex = index % this.RealCount;
        }

        /// <summary>
        /// Rows that are on screen map to child index position - FirstVisiblePosition; any other
        /// position is built by the adapter.
        /// </summary>
        public View GetViewByPosition(int position)
        {
            int firstListItemPosition = this.FirstVisiblePosition;
            int lastListItemPosition = this.FirstVisiblePosition + this.ChildCount - 1;

            if ((position < firstListItemPosition) || (position > lastListItemPosition))
            {
                return this.Adapter.GetView(position, this.GetChildAt(position), this);
            }
            else
            {
                int childIndex = position - firstListItemPosition;
                return this.GetChildAt(childIndex);
            }
        }

        /// <summary>
        /// Assumes every row has the first visible row's height; adding RealCount rows lands the
        /// target in the second copy. Example: height 600, rows 100, first visible 0 at top 0, 5
        /// items, index 2: 50-(300-0-200)+500 = 450, which puts position 7 (5+2) at the centre.
        /// </summary>
        public void ScrollToSelectedIndex(int index)
        {
            int halfHeight = this.Height / 2;
            View firstView = GetViewByPosition(this.FirstVisiblePosition);
            int delta = this.FirstVisiblePosition - index;
            CustomScrollBy(firstView.Height / 2 - (halfHeight - firstView.Top + delta * firstView.Height) + RealCount * firstView.Height);
        }


        /// <summary>
        /// Waits 100 ms, then smooth-scrolls over 300 ms; the listeners come back 500 ms after that
        /// scroll starts, after it has finished.
        /// </summary>
        void CustomScrollBy (int distance)
        {
            var scrollEventTimer = new System.Timers.Timer();
            scrollEventTimer.Interval = 500;
            // Timer events run off the UI thread, so the listeners and SmoothScrollBy are posted to
            // it; a listener is removed before it is added, so overlapping scrolls attach it once.
            scrollEventTimer.Elapsed += (object o, ElapsedEventArgs e) => 
            {
                scrollEventTimer.Stop();
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    this.Scroll -= OnScroll;
                    this.Scroll += OnScroll;
                    this.ScrollStateChanged -= OnScrollStateChange;
                    this.ScrollStateChanged += OnScrollStateChange;
                });
            };
            var timer = new System.Timers.Timer();
            timer.Interval = 100;
            timer.Elapsed += (object o, ElapsedEventArgs e) => 
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => SmoothScrollBy(distance, 300));
                timer.Stop();
                scrollEventTimer.Start();
            };
            // Detached right away so the scroll's own movement and idle state neither trigger
            // wrapping nor call Center again, which would start another CustomScrollBy.
            this.Scroll -= OnScroll;
            this.ScrollStateChanged -= OnScrollStateChange;
            timer.Start();
        }


        public void OnScrollStateChange(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            var state = e.ScrollState;
            // Only the idle state snaps, so Center runs once when a drag or fling ends, not during
            // it.
            if (state != ScrollState.Idle)
            {
                return;
            }
            Center();
        }

        public void OnLayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            // A zero OldBottom means the list had no size before this change; the handler then
            // removes itself, so the initial scroll happens once.
            if (e.OldBottom != 0)
            {
                if (this.ScrollToIndex != -1)
                {
                    this.ScrollToSelectedIndex(this.ScrollToIndex);
                }
                else
                {
                    this.ScrollToSelectedIndex(0);
                    this.SelectedIndex = 0;
                }
                this.LayoutChange -= OnLayoutChange;
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Re-centres on ScrollToIndex when the height changes, because the centring distance
            // depends on Height / 2.
            if (oldh != h)
            {
                this.ScrollToSelectedIndex(this.ScrollToIndex);
            }
        }

        /// <summary>
        /// Wraps the real adapter: Count is multiplied by REPEAT_COUNT while infinite scrolling is
        /// on, and every position is reduced modulo the real count before it is passed on.
        /// Observers are registered on the real adapter, so changes to its data reach the list.
        /// </summary>
        public class InfiniteListAdapter : BaseAdapter<string>
        {
            bool mEnableInfiniteScrolling = true;
            BaseAdapter mCoreAdapter;

            public InfiniteListAdapter(BaseAdapter coreAdapter) 
            {
                this.mCoreAdapter = coreAdapter;
            }

            public void EnableInfiniteScrolling(bool enableInfiniteScrolling) 
            {
                this.mEnableInfiniteScrolling = enableInfiniteScrolling;
            }

            public int RealCount() 
            {
                return mCoreAdapter.Count;
            }

            public override string this[int position]
            {
                // The indexer requires the wrapped adapter to be an ImageAdapter.
                get { return ((ImageAdapter)mCoreAdapter)[position]; }
            }

            public int PositionToIndex(int position) 
            {
                int coreCount = mCoreAdapter.Count;

                // E.g. 5 real items map position 12 to 2; an empty adapter maps every position to
                // 0 and avoids a division by zero.
                return ((coreCount == 0) ? 0 : position % coreCount);
            }

            public override void RegisterDataSetObserver(DataSetObserver observer)
            {
                this.mCoreAdapter.RegisterDataSetObserver(observer);
            }

            public override void UnregisterDataSetObserver(DataSetObserver observer)
            {
                this.mCoreAdapter.UnregisterDataSetObserver(observer);
            }

            public override int Count
            {
                get
                {
                    int coreCount = mCoreAdapter.Count;

                    return (mEnableInfiniteScrolling) ? coreCount * REPEAT_COUNT : coreCount;
                }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return this.mCoreAdapter.GetItem(PositionToIndex(position));
            }

            public override long GetItemId(int position)
            {
                return mCoreAdapter.GetItemId(PositionToIndex(position));
            }

            public override bool HasStableIds
            {
                get
                {
                    return mCoreAdapter.HasStableIds;
                }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                return this.mCoreAdapter.GetView(PositionToIndex(position), convertView, parent);
            }

            public override int GetItemViewType(int position)
            {
                return mCoreAdapter.GetItemViewType(PositionToIndex(position));
            }

            public override int ViewTypeCount
            {
                get
                {
                    return mCoreAdapter.ViewTypeCount;
                }
            }

            public override bool IsEmpty
            {
                get
                {
                    return mCoreAdapter.IsEmpty;
                }
            }

            public override bool AreAllItemsEnabled()
            {
                return mCoreAdapter.AreAllItemsEnabled();
            }

            public override bool IsEnabled(int position)
            {
                return this.mCoreAdapter.IsEnabled(PositionToIndex(position));
            }
        };
        /// <summary>
        /// The previous first-child top and first visible position, kept between GetScrollDirection
        /// calls.
        /// </summary>
        int oldTop, oldFirstVisibleItem;

        /// <summary>
        /// At the top edge (row 0, its top at or above the list top, moving up) it jumps forward
        /// one cycle. At the bottom (last row visible, moving down) it jumps back one cycle,
        /// keeping the pixel offset in both cases. With 5 items, first visible 11 at the bottom
        /// becomes 6. The jumps are posted so they run after this scroll callback returns.
        /// </summary>
        public void OnScroll(object sender, AbsListView.ScrollEventArgs e)
        {
            if (!this.mEnableInfiniteScrolling)
            {
                return;
            }
            var itemView = GetChildAt(0);
            if (itemView == null)
            {
                return;
            }
            int realTotalItemCount = this.mInfiniteListAdapter.RealCount();
            if (realTotalItemCount == 0)
            {
                return;
            }
            else
            {
                // GetScrollDirection updates the stored state on every call, and the && before it
                // keeps it from being called unless the earlier conditions hold.
                if (e.FirstVisibleItem == 0 && itemView.Top <= 0 && GetScrollDirection(e.View, e.FirstVisibleItem, e.TotalItemCount, e.VisibleItemCount) == ScrollDirection.Up)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        SetSelectionFromTop(realTotalItemCount, itemView.Top);
                    });
                }
            }

            if (e.TotalItemCount == e.FirstVisibleItem + e.VisibleItemCount && GetScrollDirection(e.View, e.FirstVisibleItem, e.TotalItemCount, e.VisibleItemCount) == ScrollDirection.Down)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
               {
                   SetSelectionFromTop(e.FirstVisibleItem - realTotalItemCount, itemView.Top);
               });
            }
        }

        /// <summary>
        /// With the same first row, a larger top means the content moved down, which is Up.
        /// Otherwise the change in the first row decides. When the last row is visible, the old
        /// first row is compared with the visible end instead, e.g. old 10 against end 15 gives
        /// Down.
        /// </summary>
        private ScrollDirection GetScrollDirection(AbsListView absListView, int firstVisibleItem, int totalItemCount, int visibleItemCount)
        {
            ScrollDirection direction;
            View firstView = absListView.GetChildAt(0);
            var top = firstView == null ? 0 : firstView.Top;

            int visibleEnd = firstVisibleItem + visibleItemCount;
            if (firstVisibleItem == oldFirstVisibleItem)
            {
                if (top > oldTop)
                {
                    direction = ScrollDirection.Up;
                }
                else if (top < oldTop)
                {
                    direction = ScrollDirection.Down;
                }
                else
                {
                    direction = ScrollDirection.Stays;
                }
            }
            else if (firstVisibleItem < oldFirstVisibleItem)
            {
                direction = ScrollDirection.Up;
            }
            else if (firstVisibleItem > oldFirstVisibleItem)
            {
                direction = ScrollDirection.Down;
            }
            else
            {
                direction = ScrollDirection.Stays;
            }

            if (visibleEnd == totalItemCount)
            {
                if (oldFirstVisibleItem > visibleEnd)
                {
                    direction = ScrollDirection.Up;
                }
                else if (oldFirstVisibleItem < visibleEnd)
                {
                    direction = ScrollDirection.Down;
                }
                else
                {
                    direction = ScrollDirection.Stays;
                }
            }
            // Stored so the next call compares against this scroll event.
            oldTop = top;
            oldFirstVisibleItem = firstVisibleItem;
            return direction;
        }

    }
}
