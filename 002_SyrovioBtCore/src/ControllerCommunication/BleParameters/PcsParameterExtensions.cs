using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public static class PcsParameterExtensions
    {
        /// <summary>
        /// The parameter with its data read from the controller: read when it has not been read yet or when <paramref name="forceRead"/> is set.
        /// </summary>
        public static async Task<T> GetDataSource<T>(this T parameter, bool forceRead = false) where T : PcsParameter
        {
            if (forceRead || !parameter.IsUpdated)
            {
                await parameter.LoadAsync(forceRead);
            }

            return parameter;
        }
    }
}
