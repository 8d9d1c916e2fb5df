/*
 * Registers every SignalR hub in the assembly containing AddToDatabaseHub, plus one shared
 * JsonSerializer, into an existing Autofac container, then makes that container SignalR's global
 * dependency resolver. The serializer's contract resolver keeps the default property names for
 * types from SignalR's own assembly and camel-cases the property names of every other type.
 */
using System.Reflection;
using Autofac;
using Autofac.Integration.SignalR;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Infrastructure;
using Nancy.Bootstrappers.Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using Streamer.Logic.Win.Hubs;

namespace Streamer.AppBootstrapper.SignalR
{
    using AddToDatabaseHubs = AddToDatabaseHub;

    /// <summary>
    /// Bootstrapper of all SignalR hubs
    /// </summary>
    public class SignalRBootstrapper
    {
        /// <summary>
        /// Initializes the container that takes all the signalr hubs and sets defaults
        /// </summary>
        public static void InitContainer(IContainer container)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ContractResolver = new SignalRContractResolver()
            };

            // The serializer is built once here, and the registration below returns this same
            // instance on every resolve.
            var serializer = JsonSerializer.Create(settings);

            container.Update(builder =>
            {
                builder.RegisterHubs(typeof(AddToDatabaseHubs).Assembly);
                builder.Register(c => serializer).As<JsonSerializer>();
            });

            GlobalHost.DependencyResolver = new AutofacDependencyResolver(container);
        }

        public class SignalRContractResolver : IContractResolver
        {
            private readonly Assembly _assembly;
            private readonly IContractResolver _camelCaseContractResolver;
            private readonly IContractResolver _defaultContractSerializer;

            public SignalRContractResolver()
            {
                _defaultContractSerializer = new DefaultContractResolver();
                _camelCaseContractResolver = new CamelCasePropertyNamesContractResolver();
                // Any type defined in the assembly that contains Connection is treated as a
                // SignalR type.
                _assembly = typeof(Connection).Assembly;
            }

            public JsonContract ResolveContract(System.Type type)
            {
                // Example: a SignalR type keeps a property named Id as Id, while an application
                // type's UserName property is written as userName.
                if (type.Assembly.Equals(_assembly))
                    return _defaultContractSerializer.ResolveContract(type);

                return _camelCaseContractResolver.ResolveContract(type);
            }
        }
    }
}
