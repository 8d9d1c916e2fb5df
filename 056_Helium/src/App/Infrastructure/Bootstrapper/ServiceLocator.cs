using Autofac;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.App.Classes.BassHelpers;
using ZalreLia.Abstractions.Interfaces;
using System;

namespace Helium.App.Infrastructure.Bootstrapper
{
    /// <summary>
    /// Static access to the Autofac container, shared by all instances. SetContainer must run
    /// before any Resolve call or service property.
    /// </summary>
    public class ServiceLocator
    {
        private static IContainer _container;
        private static ServiceLocator _instance;

        public static void SetContainer(IContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public static ServiceLocator Instance => _instance ??= new ServiceLocator();

        public T Resolve<T>() where T : class
        {
            return _container.Resolve<T>();
        }

        public object Resolve(Type type)
        {
            return _container.Resolve(type);
        }

        /// <summary>
        /// Each property resolves again on every access, so whether callers share one object
        /// depends on how the type is registered.
        /// </summary>
        public IImLog Log => Resolve<IImLog>();

        public IEncoderSettings EncoderSettings => Resolve<IEncoderSettings>();

        public ISupportedFileExtensions SupportedFileExtensions => Resolve<ISupportedFileExtensions>();

        public IWordReplacerCapitalizer WordReplacerCapitalizer => Resolve<IWordReplacerCapitalizer>();

        public IBassPlayer BassPlayer => Resolve<IBassPlayer>();
    }
}
