/*
 * Registers an exception reporting service with an Autofac container, built from the options given
 * when the module is constructed.
 */
using System;
using Autofac;
using Helium.ErrorReporting.Configuration;

namespace Helium.ErrorReporting.Autofac;

/// <summary>
/// Autofac module.
/// </summary>
public sealed class ExceptionReportingModule : Module
{
    private readonly ExceptionReportingOptions _options;

    public ExceptionReportingModule(ExceptionReportingOptions options)
    {
        // Null options fail here, when the module is constructed, not at the first resolve.
        _options = options ?? throw new ArgumentNullException(nameof(options));
    }

    protected override void Load(ContainerBuilder builder)
    {
        // The factory runs on the first resolve, and later resolves share that instance.
        builder.Register(_ =>
                ExceptionReportingServiceFactory.Create(_options, null))
            .As<IExceptionReportingService>()
            .SingleInstance();
    }
}
