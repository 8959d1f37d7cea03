using System;

namespace Velbebex.MVVM.IoC
{
    /// <summary>
    /// Registration front of the view-model layer; it registers into <see cref="SimpleIoC"/>.
    /// </summary>
    public sealed class VelbebexIoC
    {
        /// <summary>The application's container.</summary>
        public static VelbebexIoC Default { get; } = new VelbebexIoC();

        private VelbebexIoC()
        {
        }

        /// <summary>Registers <typeparamref name="TImplementation"/>; each resolve gives a new instance.</summary>
        public Registration<TInterface, TImplementation> Register<TInterface, TImplementation>()
            where TImplementation : class, TInterface
        {
            SimpleIoC.Register(typeof(TInterface), () => Activator.CreateInstance(typeof(TImplementation)));
            return new Registration<TInterface, TImplementation>(this);
        }

        /// <summary>
        /// A registration whose instances can be made by a factory.
        /// </summary>
        public sealed class Registration<TInterface, TImplementation>
            where TImplementation : class, TInterface
        {
            private readonly VelbebexIoC container;

            internal Registration(VelbebexIoC container)
            {
                this.container = container;
            }

            /// <summary>Makes each instance with <paramref name="factory"/>.</summary>
            public VelbebexIoC Factory(Func<VelbebexIoC, TImplementation> factory)
            {
                if (factory == null)
                {
                    throw new ArgumentNullException(nameof(factory));
                }

                SimpleIoC.Register(typeof(TInterface), () => factory(container));
                return container;
            }
        }
    }
}
