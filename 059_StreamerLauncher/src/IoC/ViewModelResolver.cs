/*
 * Resolves an IViewModel type from App.Container, which must already be built.
 */
using Autofac;
using Streamer.Launcher.Interfaces;
using Streamer.Launcher.Wpf;

namespace Streamer.Launcher.IoC
{
    public class ViewModelResolver
    {
        public static T Resolve<T>() where T : IViewModel
        {
            return App.Container.Resolve<T>();
        }
    }
}
