/*
 * Exposes an existing ObservableCollection as an indexable, countable, enumerable list that raises
 * change notifications but offers no way to add or remove items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Syrovio.Bt.Core.ViewModels;


namespace Syrovio.Bt.Core.Views.Common.Controls
{
	public class ObservableReadOnlyCollection<T> : IObservableReadOnlyCollection<T>
	{
		public readonly ObservableCollection<T> _inner;

		public ObservableReadOnlyCollection(ObservableCollection<T> inner)
		{
			_inner = inner;
		}

		public T this[int i] => _inner[i];

		public int Count => _inner.Count;

		/// <summary>
		/// Handlers attach directly to the wrapped collection, so they see its changes as they
		/// happen and receive that collection as the event sender.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged {

			add { _inner.CollectionChanged += value; }

			remove { _inner.CollectionChanged -= value; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _inner.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _inner.GetEnumerator();
		}

	}
}
