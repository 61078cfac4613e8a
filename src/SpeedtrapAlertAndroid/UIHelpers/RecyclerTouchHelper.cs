/*
 * This callback handles drag-to-reorder for a RecyclerView backed by an ObservableCollection. Rows
 * can be dragged up or down but not swiped, and each drag step is applied to the collection at
 * once. When the drag ends, a single Reorder event carries the last target position. Reordered
 * links OnMove to ClearView by holding that target until the touch helper clears the dragged view.
 */
using System;
using System.Collections.ObjectModel;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;

namespace SpeedtrapAlertAndroid.UIHelpers
{
    public class RecyclerTouchHelper<T> : ItemTouchHelper.Callback
    {
        public event EventHandler<int> Reorder;
        public ObservableCollection<T> ViewModel { get; set; }
        public bool EnableMove { get; set; } = true;

        /// <summary>
        /// A value of -1 means no move has happened in the current drag.
        /// </summary>
        private int Reordered = -1;


        public RecyclerTouchHelper(ObservableCollection<T> viewModel)
        {
            ViewModel = viewModel;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // With EnableMove false no drag direction is allowed, so rows cannot be picked up.
            // Swiping is never allowed.
            var dragFlags = EnableMove ? (ItemTouchHelper.Up | ItemTouchHelper.Down) : 0;
            var swipeFlags = 0;
            return MakeMovementFlags(dragFlags, swipeFlags);
        }

        public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            base.ClearView(recyclerView, viewHolder);
            // The event is raised here rather than in OnMove so listeners hear once per drag, not
            // once per row crossed, and the reset readies the next drag.
            if (Reordered >= 0)
            {
                RaiseReorderEvent(Reordered);
                Reordered = -1;
            }
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            var fromPosition = viewHolder.AdapterPosition;
            var toPosition = target.AdapterPosition;

            if (fromPosition != toPosition)
                Reordered = toPosition;

            // Items move one position at a time. For example, a move from 1 to 3 runs Move(1,2)
            // then Move(2,3), which carries the item to 3 and shifts the two items between it up
            // by one.
            if (fromPosition < toPosition)
                for (int i = fromPosition; i < toPosition; i++)
                    ViewModel.Move(i, i + 1);
            else
                for (int i = fromPosition; i > toPosition; i--)
                    ViewModel.Move(i, i - 1);
            // Returning true tells ItemTouchHelper the move was accepted, so it keeps dragging
            // from the new position.
            return true;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
        }

        private void RaiseReorderEvent(int index)
        {
            if (Reorder != null)
                foreach (var item in Reorder.GetInvocationList())
                    (item as EventHandler<int>)(this, index);
        }
    }
}
