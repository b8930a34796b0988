/*
 * Provides named sentinel objects that converters return in place of a real value; each is one
 * shared static instance, so callers can compare them by reference.
 */
namespace Syrovio.Bt.Core.Converters
{
    public class BindingConstant
    {
        private readonly string _debug;

        private BindingConstant(string debug)
        {
            _debug = debug;
        }

        public override string ToString() => "Binding:" + _debug;

        public static readonly BindingConstant DoNothing = new BindingConstant("DoNothing");
        public static readonly BindingConstant UnsetValue = new BindingConstant("UnsetValue");
    }
}
