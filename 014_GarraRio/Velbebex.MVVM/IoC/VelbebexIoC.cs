/*
 * Keeps one lazily created instance per registered type for the whole application. Register and
 * Register<TInterface, TImplementation> store a fresh IoCRegistrationOptions under a key type.
 * Factory and PreCreateInstance then tune that registration in a chain. Resolve looks the key up
 * and asks the registration for its instance, which is built on first use and kept from then on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Velbebex.MVVM.IoC
{
    /// <summary>
    ///     The application's container: each registered type is created once (by its factory or its
    ///     parameterless constructor) and the same instance is handed to every caller.
    ///     The label of <see cref="Resolve{T}" /> names the caller for the trace.
    /// </summary>
    public sealed class VelbebexIoC
    {
        /// <summary>
        /// Keyed by the type asked for, not the implementation, so one class registered under two
        /// interfaces gets two separate instances.
        /// </summary>
        private readonly Dictionary<Type, IoCRegistrationOptions> registrations = new Dictionary<Type, IoCRegistrationOptions>();
        private readonly object syncRoot = new object();

        public static VelbebexIoC Default { get; } = new VelbebexIoC();

        public IoCRegistrationOptions Register<TInterface, TImplementation>() where TImplementation : TInterface
        {
            return Add(typeof(TInterface), typeof(TImplementation));
        }

        public IoCRegistrationOptions Register<T>()
        {
            return Add(typeof(T), typeof(T));
        }

        public bool IsRegistered<T>()
        {
            lock (syncRoot)
                return registrations.ContainsKey(typeof(T));
        }

        public T Resolve<T>(string label = null)
        {
            IoCRegistrationOptions registration;
            lock (syncRoot)
                registrations.TryGetValue(typeof(T), out registration);

            // An unregistered type is not an error: it yields default (null for reference types)
            // and leaves a trace naming the label.
            if (registration == null)
            {
                Trace.WriteLine($"VelbebexIoC: {typeof(T).Name} is not registered (asked for by {label})");
                return default;
            }

            return (T)registration.Instance;
        }

        /// <summary>
        /// Registering a key again replaces its registration, so an instance already made under the
        /// old one is no longer handed out.
        /// </summary>
        private IoCRegistrationOptions Add(Type key, Type implementation)
        {
            var registration = new IoCRegistrationOptions(implementation);
            lock (syncRoot)
                registrations[key] = registration;
            return registration;
        }
    }

    public sealed class IoCRegistrationOptions
    {
        private readonly Type implementation;
        private readonly object syncRoot = new object();
        private Func<Type, object> factory;
        private object instance;

        internal IoCRegistrationOptions(Type implementation)
        {
            this.implementation = implementation;
        }

        internal object Instance
        {
            get
            {
                // The lock makes creation happen at most once per registration; the true argument
                // lets Activator use a non-public parameterless constructor.
                lock (syncRoot)
                    return instance ??= factory != null ? factory(implementation) : Activator.CreateInstance(implementation, true);
            }
        }

        /// <summary>
        /// Only takes effect if no instance exists yet, because Instance keeps the first object it
        /// built.
        /// </summary>
        public IoCRegistrationOptions Factory(Func<Type, object> create)
        {
            factory = create;
            return this;
        }

        /// <summary>
        /// Forces creation now, at registration time, instead of at the first Resolve.
        /// </summary>
        public IoCRegistrationOptions PreCreateInstance()
        {
            _ = Instance;
            return this;
        }
    }
}
