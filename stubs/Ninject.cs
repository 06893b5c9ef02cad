// Stand-in for Ninject, the dependency injection container (not served by NuGet here).
// A small working container with only the members the library calls: modules bind a type
// to a factory method, optionally in singleton scope, and the kernel resolves it.
using Ninject.Modules;
using System;
using System.Collections.Generic;

namespace Ninject
{
    /// <summary>
    /// Ninject can also bind to types, constants and providers and has more scopes; this stub only
    /// binds a type to a factory method, transient or singleton.
    /// </summary>
    public interface IKernel
    {
        T Get<T>();
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, IBinding> Bindings = new Dictionary<Type, IBinding>();

        public StandardKernel(params NinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                foreach (var binding in module.LoadBindings())
                {
                    // A later binding for the same type replaces the earlier one here, while
                    // Ninject keeps both and its Get then throws because more than one binding
                    // matches.
                    Bindings[binding.Service] = binding;
                }
            }
        }

        public T Get<T>()
        {
            // Any unbound type throws in this stub, while Ninject's kernel resolves an unbound
            // concrete class by binding it to itself.
            if (!Bindings.TryGetValue(typeof(T), out var binding))
            {
                throw new ActivationException($"No binding is registered for {typeof(T).FullName}.");
            }
            return (T)binding.Resolve(this);
        }
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message)
        {
        }
    }

    public interface IBinding
    {
        Type Service { get; }
        object Resolve(IKernel kernel);
    }

    public class BindingSyntax<T> : IBinding
    {
        private readonly object Sync = new object();
        private Func<IKernel, T> Method;
        private bool Singleton;
        private bool Created;
        private T Instance;

        public Type Service => typeof(T);

        public BindingSyntax<T> ToMethod(Func<IKernel, T> method)
        {
            Method = method;
            return this;
        }

        public void InSingletonScope()
        {
            Singleton = true;
        }

        public object Resolve(IKernel kernel)
        {
            if (!Singleton)
            {
                return Method(kernel);
            }
            lock (Sync)
            {
                if (!Created)
                {
                    Instance = Method(kernel);
                    Created = true;
                }
                return Instance;
            }
        }
    }
}

namespace Ninject.Modules
{
    public abstract class NinjectModule : IDisposable
    {
        private readonly List<IBinding> Bindings = new List<IBinding>();

        public abstract void Load();

        protected BindingSyntax<T> Bind<T>()
        {
            var binding = new BindingSyntax<T>();
            Bindings.Add(binding);
            return binding;
        }

        internal List<IBinding> LoadBindings()
        {
            Bindings.Clear();
            Load();
            return Bindings;
        }

        public void Dispose()
        {
            Bindings.Clear();
        }
    }
}
