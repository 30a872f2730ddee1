// Stand-in for the jobs of the maker's Alvedor.bnNETServiceBasics library. The maker's service
// console and update server are not here: each control schedules one job of its own that logs what
// it would report or look for.
using System.Threading.Tasks;
using Alvedor.bnNETServiceBasics.Infrastructure.Contracts;
using Alvedor.bnNETServiceBasics.Settings.Contracts;
using ALVEDOR.Logging;
using Autofac;
using Quartz;
using Quartz.Spi;

namespace Alvedor.bnNETServiceBasics.Infrastructure.Contracts
{
    public interface IAlvedorJob : IJob
    {
        /// <summary>
        /// The lifetime scope the job was resolved in; it ends when Quartz hands the job back.
        /// </summary>
        ILifetimeScope LifetimeScope { get; set; }
    }
}

namespace Alvedor.bnNETServiceBasics.Infrastructure
{
    /// <summary>
    /// Resolves each job from the container in a lifetime scope of its own.
    /// </summary>
    internal class AlvedorJobFactory : IJobFactory
    {
        private readonly ILifetimeScope _container;

        public AlvedorJobFactory(ILifetimeScope container) => _container = container;

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            ILifetimeScope scope = _container.BeginLifetimeScope();
            var job = (IAlvedorJob)scope.Resolve(bundle.JobDetail.JobType);
            job.LifetimeScope = scope;
            return job;
        }

        public void ReturnJob(IJob job) => ((IAlvedorJob)job).LifetimeScope.Dispose();
    }

    public class ServiceConsoleDataServiceControl
    {
        public void Schedule(IScheduler scheduler, string group) =>
            StandInJob.ScheduleAsync(scheduler, group, "ServiceConsoleDataJob",
                "Keine Service-Konsole erreichbar: Status von {0} nicht gemeldet").Wait();
    }

    public class UpdateServiceControl
    {
        public Task ScheduleAsync(IScheduler scheduler, string group) =>
            StandInJob.ScheduleAsync(scheduler, group, "UpdateJob",
                "Kein Update-Server erreichbar: nicht nach neuer Version von {0} gesucht");
    }

    /// <summary>
    /// Runs once at the start and logs its message with the service's name.
    /// </summary>
    internal class StandInJob : IAlvedorJob
    {
        private readonly ILogger _logger;
        private readonly IWindowsServiceSettings _settings;

        public StandInJob(ILogger logger, IWindowsServiceSettings settings)
        {
            _logger = logger;
            _settings = settings;
        }

        public ILifetimeScope LifetimeScope { get; set; }

        internal static Task ScheduleAsync(IScheduler scheduler, string group, string name, string message) =>
            scheduler.ScheduleJob(JobBuilder.Create<StandInJob>().WithIdentity(name, group).UsingJobData("message", message).Build(),
                TriggerBuilder.Create().StartNow().Build());

        public Task Execute(IJobExecutionContext context)
        {
            _logger.LogInfo(string.Format(context.MergedJobDataMap.GetString("message"), _settings.ServiceName));
            return Task.CompletedTask;
        }
    }
}
