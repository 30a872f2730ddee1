// Stand-in for the maker's Alvedor.bnNETServiceBasics library, which is not to be had here: the
// registrations and the service settings that every service of the maker shares.
using System;
using System.Configuration;
using Alvedor.bnNETServiceBasics.Infrastructure;
using Alvedor.bnNETServiceBasics.Settings.Contracts;
using ALVEDOR.Logging;
using ALVEDOR.Logging.Contracts;
using Autofac;
using Quartz.Spi;

namespace Alvedor.bnNETServiceBasics.Extensions
{
    public static class ContainerExtensions
    {
        public static void RegisterBasicAlvedorServiceInternals(this ContainerBuilder c, string serviceName)
        {
            c.Register(_ => new NLogLogger(serviceName)).As<ILogger>().SingleInstance();
            c.Register(_ => new ServiceSettings(serviceName)).As<IWindowsServiceSettings, IBasicServiceSettings>().SingleInstance();
            c.RegisterType<AlvedorJobFactory>().As<IJobFactory>().SingleInstance();
            c.RegisterType<StandInJob>();
        }

        public static void RegisterUpdaterDependencies(this ContainerBuilder c) => c.RegisterType<UpdateServiceControl>();

        public static void RegisterServiceConsoleDependencies(this ContainerBuilder c) => c.RegisterType<ServiceConsoleDataServiceControl>();

        public static IWindowsServiceSettings ResolveWindowsServiceSettings(this IContainer c) => c.Resolve<IWindowsServiceSettings>();
    }

    /// <summary>
    /// The service's name as registered; display name, description and the folder of the wrapped
    /// assemblies from App.config, that folder else the program's own.
    /// </summary>
    internal class ServiceSettings : IWindowsServiceSettings, IBasicServiceSettings
    {
        public ServiceSettings(string serviceName) => ServiceName = serviceName;

        public string ServiceName { get; }
        public string ServiceDisplayName => ConfigurationManager.AppSettings["ServiceDisplayName"];
        public string ServiceDescription => ConfigurationManager.AppSettings["ServiceDescription"];
        public string WrapperPath => ConfigurationManager.AppSettings["WrapperPath"] ?? AppContext.BaseDirectory;
    }
}

namespace Alvedor.bnNETServiceBasics.Settings.Contracts
{
    public interface IWindowsServiceSettings
    {
        string ServiceName { get; }
        string ServiceDisplayName { get; }
        string ServiceDescription { get; }
    }

    public interface IBasicServiceSettings
    {
        /// <summary>
        /// Folder that the wrapped assemblies are loaded from.
        /// </summary>
        string WrapperPath { get; }
    }
}
