/*
 * An observable collection of items that carries a group key, filled once from the supplied items
 * when it is constructed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;

namespace CalreRo.Common
{
	public class ListViewGrouping<K, T> : ObservableCollection<T>
	{
		private K _key;

		public ListViewGrouping(K key, IEnumerable<T> items)
		{
			Key = key;
			// Adding to the inner Items list raises no CollectionChanged events during
			// construction.
			foreach (var item in items)
				this.Items.Add(item);
		}

		public K Key
		{
			get { return _key; }
			private set
			{
				// Setting an equal key raises no change notification.
				if (Equals(_key, value))
					return;

				_key = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Key"));
			}
		}
	}
}
