// Stand-in for MvvmCross (ViewModels/MvxBundle): string key/value data passed with a navigation request.
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
    public class MvxBundle
    {
        public MvxBundle()
            : this(new Dictionary<string, string>())
        {
        }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; private set; }
    }
}
