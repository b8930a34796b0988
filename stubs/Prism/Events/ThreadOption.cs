// Stand-in for Prism.Core (Events/ThreadOption): where a subscriber is called.
namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }
}
