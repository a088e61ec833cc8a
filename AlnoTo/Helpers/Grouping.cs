/*
 * A keyed observable collection for grouped lists: each group carries a Key and starts filled with
 * the given items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AlnoTo.Helpers
{
    internal class Grouping<TK, T> : ObservableCollection<T>
    {
        public TK Key { get; private set; }

        public Grouping(TK key, IEnumerable<T> items)
        {
            Key = key;
            // Adding through the protected Items list skips ObservableCollection's insert hooks,
            // so building the group raises no CollectionChanged events.
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
