/*
 * Declares a Startup class whose only member is an empty public constructor, so it sets up no
 * services, middleware or bootstrappers.
 */
using Streamer.Nancy.Infrastructure;
using Autofac;
using Hangfire;
using Hangfire.MemoryStorage;
using Microsoft.AspNet.SignalR;
using Nancy;
using Nancy.Bootstrappers.Autofac;
using Nancy.Owin;
using Owin;
using Streamer.AppBootstrapper.Hangfire;
using Streamer.AppBootstrapper.SignalR;
using Streamer.CompositionRoot.IocModules;

namespace Streamer.AppBootstrapper
{
    public class Startup
    {
        /// <summary>
        /// Constructor for startup
        /// </summary>
        public Startup()
        {

        }
    }
}
