// Stand-in for MvvmCross (Base/IMvxResourceLoader): reads resources the app ships.
using System;
using System.IO;

namespace MvvmCross.Base
{
    public interface IMvxResourceLoader
    {
        bool ResourceExists(string resourcePath);

        void GetResourceStream(string resourcePath, Action<Stream> streamAction);
    }
}
