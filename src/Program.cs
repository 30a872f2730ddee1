/*
 * Builds the Autofac container and reads the service name, display name and description from its
 * settings. It hands both to Topshelf, which runs ServiceControl as a Windows service under the
 * local system account, with a delayed automatic start and a restart two minutes after a failure.
 */
using Autofac;
using bnNETWorkflowService.Helpers;
using bnNETWorkflowService.Infrastructure;
using bnNETWorkflowService.Services;
using bnNETWorkflowService.Settings;
using Alvedor.bnNETServiceBasics.Extensions;
using Alvedor.bnNETServiceBasics.Settings.Contracts;
using Topshelf;
using Topshelf.Autofac;
using ServiceControl = bnNETWorkflowService.Infrastructure.ServiceControl;

namespace bnNETWorkflowService;

internal class Program
{
    private const int RestartDelayInMinutes = 2;

    private static void Main(string[] args)
    {
        var container = BuildContainer();
        var ser = container.ResolveWindowsServiceSettings();

        HostFactory.Run(cfg =>
        {
            cfg.UseNLog(container.Resolve<ALVEDOR.Logging.ILogger>().GetLogFactory());
            cfg.UseAutofacContainer(container);

            cfg.Service<ServiceControl>(srv =>
            {
                srv.ConstructUsingAutofacContainer();
                srv.WhenStarted((s, c) => s.Start(c));
                srv.WhenStopped((s, c) => s.Stop(c));
            });

            cfg.RunAsLocalSystem();
            cfg.StartAutomaticallyDelayed();

            cfg.EnableServiceRecovery(opt => opt.RestartService(RestartDelayInMinutes));
            cfg.SetDescription(ser.ServiceDescription);
            cfg.SetDisplayName(ser.ServiceDisplayName);
            cfg.SetServiceName(ser.ServiceName);
            cfg.EnableShutdown();
        });
    }

    private static IContainer BuildContainer()
    {
        ContainerBuilder c = new();
        c.RegisterType<ServiceControl>().SingleInstance();
        c.RegisterType<AktivitaetenCreator>();
        c.RegisterType<XmlEreignisReader>();
        // FileSystemWatcherService is a single instance, so the watcher it holds survives between
        // health-check runs even though each FilewatcherCareJob is resolved anew. As a result, the
        // AktivitaetenCreator and wrapper it receives are also held once for the service's
        // lifetime.
        c.RegisterType<FileSystemWatcherService>().SingleInstance();
        // A single instance, so the configuration is read only once, in the EDiSettings
        // constructor.
        c.RegisterType<EDiSettings>().SingleInstance();
        c.RegisterType<FilewatcherCareJob>();
        c.RegisterType<Wrapper.bnNETWFlowEreignis.BnNetWflowEreignisWrapper>().InstancePerLifetimeScope();
        c.RegisterBasicAlvedorServiceInternals(TextKonstanten.ProgramName);
        c.RegisterUpdaterDependencies();
        c.RegisterServiceConsoleDependencies();

        return c.Build();
    }
}
