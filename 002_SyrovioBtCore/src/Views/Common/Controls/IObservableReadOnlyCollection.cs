/*
 * Read-only sequence with an indexer and a count that raises CollectionChanged; since it is
 * covariant, a collection of a derived type converts to one of its base type.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public interface IObservableReadOnlyCollection<out T> : IEnumerable<T>, INotifyCollectionChanged
    {
        T this[int i] { get; }

        int Count { get; }
    }
}
