// Stand-in for CarouselView.Abstractions (GetCount).
using System.Collections;

namespace CarouselView.Abstractions
{
    public static class EnumerableExtensions
    {
        /// <summary>The number of items of any sequence.</summary>
        public static int GetCount(this IEnumerable source)
        {
            if (source is ICollection collection)
            {
                return collection.Count;
            }

            int count = 0;
            foreach (var item in source)
            {
                count++;
            }

            return count;
        }
    }
}
