/*
 * Adds an ICurrentUser registration to an existing Autofac container, then sets Hangfire's global
 * configuration to create job objects from that container and to keep jobs in in-memory storage.
 */
using Autofac;
using Hangfire;
using Hangfire.MemoryStorage;
using Nancy.Bootstrappers.Autofac;
using Streamer.AppBootstrapper.Models;

namespace Streamer.AppBootstrapper.Hangfire
{
    /// <summary>
    /// Bootstrapper for Hangfire
    /// </summary>
    public static class HangfireBootstrapper
    {
        /// <summary>
        /// Initializes Hangfire container (Autofac)
        /// </summary>
        public static void InitContainer(IContainer container)
        {
            container.Update(builder =>
            {
                // No lifetime is given, so Autofac's default applies and each resolve builds a new
                // HeliumDefaultUser.
                builder.RegisterType<HeliumDefaultUser>().As<Helium.Abstractions.Interfaces.ICurrentUser>();
            });

            GlobalConfiguration.Configuration.UseAutofacActivator(container);
            // Jobs held in process memory are lost when the process stops.
            GlobalConfiguration.Configuration.UseMemoryStorage();
        }

        public static void InitJobs()
        {
        }
    }
}
