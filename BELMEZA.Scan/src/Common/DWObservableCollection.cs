using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace BELMEZA.Scan
{
	/// <summary>
	/// An observable list that can take a range at once and keep a sort order.
	/// </summary>
	public class DWObservableCollection<T> : ObservableCollection<T>
	{
		private readonly IComparer<T> _comparer;

		public DWObservableCollection() : this(false)
		{
		}

		/// <param name="sorted">InsertSorted keeps the order of the comparer, by default the items' own order.</param>
		public DWObservableCollection(bool sorted, IComparer<T> comparer = null)
		{
			_comparer = sorted ? comparer ?? Comparer<T>.Default : null;
		}

		/// <param name="notify">true: one notification per item; false: a single reset at the end.</param>
		public void AddRange(IEnumerable<T> items, bool notify = true)
		{
			if (notify)
			{
				foreach (var item in items)
					Add(item);
				return;
			}
			foreach (var item in items)
				Items.Add(item);
			RaiseOnCollectionChanged();
		}

		public void InsertSorted(T item)
		{
			int index = Count;
			if (_comparer != null)
			{
				index = 0;
				while (index < Count && _comparer.Compare(this[index], item) <= 0)
					index++;
			}
			Insert(index, item);
		}

		/// <summary>
		/// Tells the views to reread the whole list, e.g. after its items changed in place.
		/// </summary>
		public void RaiseOnCollectionChanged()
		{
			OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Count)));
			OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
