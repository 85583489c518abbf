// Stand-in for Syncfusion.ListView.XForms: a list view that reports selection changes.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode { Height }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; } = new List<object>();
        public IList<object> RemovedItems { get; } = new List<object>();
    }

    public class SfListView : Xamarin.Forms.ListView
    {
        private object lastSelected;

        public SfListView()
        {
            ItemSelected += (s, e) =>
            {
                var args = new ItemSelectionChangedEventArgs();
                if (lastSelected != null) args.RemovedItems.Add(lastSelected);
                if (e.SelectedItem != null) args.AddedItems.Add(e.SelectedItem);
                lastSelected = e.SelectedItem;
                SelectionChanged?.Invoke(this, args);
            };
        }

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        public AutoFitMode AutoFitMode { get; set; }
        public Color SelectionBackgroundColor { get; set; }
    }
}
