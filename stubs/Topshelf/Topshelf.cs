// Stand-in for Topshelf, the Windows service host, which is not served here. There is no service
// control manager on this machine, so the service runs as a console program: it is started, runs
// until Ctrl+C or SIGTERM, and is stopped. The account, delayed start, recovery and shutdown
// settings have nothing here to act on.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Autofac;
using NLog;

namespace Topshelf
{
    public interface HostControl
    {
    }

    public interface ServiceControl
    {
        bool Start(HostControl hostControl);
        bool Stop(HostControl hostControl);
    }

    public static class HostFactory
    {
        /// <summary>
        /// Returns nothing in this stub, unlike Topshelf's Run, which returns an exit code; here a
        /// failure only sets Environment.ExitCode.
        /// </summary>
        public static void Run(Action<HostConfigurator> configure)
        {
            var cfg = new HostConfigurator();
            configure(cfg);
            cfg.Run();
        }
    }

    public class HostConfigurator : HostControl
    {
        private LogFactory _logFactory;
        private string _name, _displayName, _description;
        private Action _run;

        internal IContainer Container { get; set; }

        public void UseNLog(LogFactory logFactory) => _logFactory = logFactory;
        /// <summary>
        /// This and the delayed start, shutdown and recovery settings have empty bodies in this
        /// stub, while Topshelf applies them to the installed Windows service.
        /// </summary>
        public void RunAsLocalSystem() { }
        public void StartAutomaticallyDelayed() { }
        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configure) => configure(new ServiceRecoveryConfigurator());
        public void EnableShutdown() { }
        public void SetServiceName(string name) => _name = name;
        public void SetDisplayName(string displayName) => _displayName = displayName;
        public void SetDescription(string description) => _description = description;

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var srv = new ServiceConfigurator<T>(this);
            configure(srv);
            _run = () => Run(srv.Factory(), srv.Started, srv.Stopped);
        }

        internal void Run()
        {
            var log = _logFactory.GetLogger("Topshelf");
            log.Info($"Dienst {_name} ({_displayName}): {_description}");
            try
            {
                _run();
            }
            catch (Exception e)
            {
                log.Error(e, $"Dienst {_name} konnte nicht laufen");
                Environment.ExitCode = 1;
            }
        }

        private void Run<T>(T service, Func<T, HostControl, bool> started, Func<T, HostControl, bool> stopped)
        {
            using var stop = new ManualResetEventSlim();
            using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
            if (!started(service, this))
                throw new InvalidOperationException("Start meldet einen Fehler");
            stop.Wait();
            stopped(service, this);
        }
    }

    public class ServiceConfigurator<T> where T : class
    {
        internal ServiceConfigurator(HostConfigurator host) => Host = host;

        internal HostConfigurator Host { get; }
        internal Func<T> Factory { get; set; }
        internal Func<T, HostControl, bool> Started { get; private set; }
        internal Func<T, HostControl, bool> Stopped { get; private set; }

        public void WhenStarted(Func<T, HostControl, bool> start) => Started = start;
        public void WhenStopped(Func<T, HostControl, bool> stop) => Stopped = stop;
    }

    public class ServiceRecoveryConfigurator
    {
        public void RestartService(int delayInMinutes) { }
    }
}

namespace Topshelf.Autofac
{
    public static class AutofacExtensions
    {
        public static void UseAutofacContainer(this HostConfigurator cfg, IContainer container) => cfg.Container = container;

        public static void ConstructUsingAutofacContainer<T>(this ServiceConfigurator<T> srv) where T : class
            => srv.Factory = () => srv.Host.Container.Resolve<T>();
    }
}
