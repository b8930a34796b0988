namespace Syrovio.T4TFieldBackend
{
    /// <summary>
    /// Gives code that is not built by the container (views, static helpers) the app's services.
    /// </summary>
    public static class IoCProvider
    {
        private static IServiceProvider _serviceProvider;
        private static IServiceCollection _serviceCollection;

        /// <summary>
        /// Keeps the built container and the registrations it was built from.
        /// </summary>
        public static void Initialize(IServiceProvider serviceProvider, IServiceCollection serviceCollection)
        {
            _serviceProvider = serviceProvider;
            _serviceCollection = serviceCollection;
        }

        /// <summary>
        /// Gets the service of type T; throws when none is registered.
        /// </summary>
        public static T Resolve<T>()
        {
            return _serviceProvider.GetRequiredService<T>();
        }

        /// <summary>
        /// Gets the service of type T, if one is registered.
        /// </summary>
        public static bool TryResolve<T>(out T service)
        {
            service = _serviceProvider == null ? default : _serviceProvider.GetService<T>();
            return service != null;
        }
    }
}
