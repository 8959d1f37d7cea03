using System;
using System.Collections.Generic;

namespace Velbebex
{
    /// <summary>
    /// The application's service locator: types are registered once at start (see the host's Bootstrap)
    /// and resolved through <see cref="Current"/>.
    /// </summary>
    public static class SimpleIoC
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();

        /// <summary>Registers <typeparamref name="TImplementation"/> as the one shared instance of <typeparamref name="TInterface"/>.</summary>
        public static void RegisterSingleton<TInterface, TImplementation>()
            where TImplementation : TInterface, new()
        {
            RegisterSingleton<TInterface>((container, parameters) => new TImplementation());
        }

        /// <summary>Registers a factory that makes the one shared instance of <typeparamref name="TInterface"/> when first resolved.</summary>
        public static void RegisterSingleton<TInterface>(Func<Type, object[], TInterface> factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            var instance = new Lazy<TInterface>(() => factory(typeof(TInterface), Array.Empty<object>()));
            Register(typeof(TInterface), () => instance.Value);
        }

        /// <summary>Registers <typeparamref name="TImplementation"/>; each resolve gives a new instance.</summary>
        public static void RegisterMultiInstance<TInterface, TImplementation>()
            where TImplementation : TInterface, new()
        {
            Register(typeof(TInterface), () => new TImplementation());
        }

        internal static void Register(Type type, Func<object> factory)
        {
            lock (sync)
            {
                factories[type] = factory;
            }
        }

        /// <summary>
        /// Resolves the registered types.
        /// </summary>
        public static class Current
        {
            /// <summary>Returns the instance registered for <typeparamref name="T"/>.</summary>
            /// <exception cref="InvalidOperationException">Nothing is registered for <typeparamref name="T"/>.</exception>
            public static T Resolve<T>()
            {
                Func<object> factory;
                lock (sync)
                {
                    if (!factories.TryGetValue(typeof(T), out factory))
                    {
                        throw new InvalidOperationException("No type is registered for " + typeof(T).FullName + ".");
                    }
                }

                return (T)factory();
            }

            /// <summary>Returns true when a type is registered for <typeparamref name="T"/>.</summary>
            public static bool CanResolve<T>()
            {
                lock (sync)
                {
                    return factories.ContainsKey(typeof(T));
                }
            }
        }
    }
}
