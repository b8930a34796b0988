// Stand-in for MethodTimer.Fody ([Time]): marks a method whose duration the weaver would log through
// MethodTimeLogger; no weaver runs here, so the mark alone stays.
using System;

namespace MethodTimer
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Class | AttributeTargets.Assembly)]
    public class TimeAttribute : Attribute
    {
    }
}
