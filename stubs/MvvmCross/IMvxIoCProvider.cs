// Stand-in for MvvmCross (IoC/IMvxIoCProvider): the container contract the code calls.
using System;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Only part of MvvmCross' IMvxIoCProvider, which also has CanResolve, GetSingleton and more.
    /// </summary>
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        bool TryResolve<T>(out T resolved) where T : class;
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
    }
}
