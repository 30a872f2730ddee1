/*
 * Forwards workflow events to a class loaded from bnNETWFlowEreignis.dll by reflection. The
 * constructor creates one class wrapper for the event class and one for its parameter class, then
 * calls Init on the event wrapper only. EreignisMelden copies an Ereignis onto the parameter
 * instance, then invokes the loaded EreignisMelden method with it and the placeholder strings.
 * Failures are logged and rethrown. Dispose releases both class wrappers before the base wrapper.
 */
using System;
using System.Linq;
using ALVEDOR.Logging.Contracts;
using Alvedor.bnNETServiceBasics.Settings.Contracts;
using Alvedor.bnNETServiceBasics.Wrapper;
using Alvedor.bnNETServiceBasics.Wrapper.BaseClasses;
using bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.DataStructs;
using bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.Enum;

namespace bnNETWorkflowService.Wrapper.bnNETWFlowEreignis
{
    internal class BnNetWflowEreignisWrapper : AlvedorAssemblyWrapper
    {
        private readonly AlvedorClassWrapper _bnNetwFlowEreignis;
        private readonly AlvedorClassWrapper _bnNetwFlowEreignisParams;

        /// <summary>
        /// Write-only; the value goes to the SilentMode property of the wrapped event instance, so
        /// it needs the wrapper the constructor creates.
        /// </summary>
        public bool SilentMode
        {
            set => _bnNetwFlowEreignis.SetProperty("SilentMode", value);
        }

        /// <summary>
        /// Both class wrappers receive this instance and the full type names to look up, and Init
        /// runs last so the event wrapper it uses already exists.
        /// </summary>
        public BnNetWflowEreignisWrapper(ALVEDOR.Logging.ILogger logger, IBasicServiceSettings basicServiceSettings)
            : base(logger, basicServiceSettings, "bnNETWFlowEreignis.dll")
        {
            Logger.LogTrace(
                $"{nameof(BnNetWflowEreignisWrapper)}.CTOR({logger},{basicServiceSettings})");

            _bnNetwFlowEreignis = new AlvedorClassWrapper(logger, basicServiceSettings, this,
                "ALVEDOR.WorkFlow.bnNETWFlowEreignis.clsBnNETWFlowEreignis");
            _bnNetwFlowEreignisParams = new AlvedorClassWrapper(logger, basicServiceSettings, this,
                "ALVEDOR.WorkFlow.bnNETWFlowEreignis.clsBnNETWFlowEreignisParams");
            Init();
        }

        public void Init()
        {
            Logger.LogTrace(
                $"{nameof(BnNetWflowEreignisWrapper)}.{nameof(Init)}()");
            _bnNetwFlowEreignis.Init();
        }

        public void EreignisMelden(Ereignis ereignis)
        {
            Logger.LogTrace($"{nameof(BnNetWflowEreignisWrapper)}.{nameof(EreignisMelden)}({ereignis})");

            // The overload is picked by exact signature: the wrapped parameter class followed by
            // string[]; GetMethod returns null if no such overload exists.
            var parameterTypes = new[]
                {_bnNetwFlowEreignisParams.WrappedType, typeof(string[])};
            var myMethodInstance = _bnNetwFlowEreignis.WrappedType.GetMethod("EreignisMelden", parameterTypes);
            // Placeholders are turned into Kuerzel=Wert strings here, but the parameter instance
            // passed with them is filled only inside the try block, just before the invoke.
            var parameters = new[]
                { _bnNetwFlowEreignisParams.WrappedInstance, ereignis.GetPlatzhalter()};
            try
            {
                SetBnNetwFlowEreignisParams(ereignis);
                // Without that overload the call fails, so the event is not logged as created.
                (myMethodInstance ?? throw new MissingMethodException(_bnNetwFlowEreignis.WrappedType.FullName, "EreignisMelden"))
                    .Invoke(_bnNetwFlowEreignis.WrappedInstance, parameters);
            }
            catch (Exception ex)
            {
                // Reflection wraps exceptions thrown by the invoked method in a
                // TargetInvocationException, so the inner exception is logged separately to keep
                // the real cause before the original exception is rethrown.
                Logger.LogError(ex, "EreignisMelden() fehlgeschlagen");
                if (ex.InnerException != null)
                    Logger.LogError(ex.InnerException, $"Innerexception: {ex.InnerException.Message}");
                throw;
            }
            
            // Reached only when filling the parameters and the invoke both finished without an
            // exception.
            Logger.LogInfo($"Ereignis aus Xml erzeugt: {ereignis.Id}");
            Logger.LogDebug($"Ereignis Details:{Environment.NewLine}Vorgang =  {ereignis.Vorgang}" +
                            $"VorgangsNr =  {ereignis.VorgangsNummer}{Environment.NewLine}" +
                            $"VorgangsNr2 =  {ereignis.VorgangsNummer2}{Environment.NewLine}" +
                            $"Anlagenart =  {ereignis.GetAnlagenArten()}{Environment.NewLine}" +
                            $"Ereignis =  {ereignis.Id}{Environment.NewLine}" + $"BenutzerId =  {ereignis.BenutzerId}" +
                            $"{Environment.NewLine}" +
                            $"Adresse = {ereignis.Adresse}{Environment.NewLine}" +
                            $"Platzhalter = {string.Join(", ", ereignis.GetPlatzhalter())}");

        }

        /// <summary>
        /// Copies each Ereignis field onto the named properties of the parameter instance; Vorgang
        /// and AnlagenArt go in as enum values from GetVorgang and GetAnlagenArten, not as the raw
        /// strings.
        /// </summary>
        private void SetBnNetwFlowEreignisParams(Ereignis ereignis)
        {
            Logger.LogTrace(
                $"{nameof(BnNetWflowEreignisWrapper)}.{nameof(SetBnNetwFlowEreignisParams)}({ereignis})");

            _bnNetwFlowEreignisParams.SetProperty("Vorgang", ereignis.GetVorgang());
            _bnNetwFlowEreignisParams.SetProperty("VorgangsNr", ereignis.VorgangsNummer);
            _bnNetwFlowEreignisParams.SetProperty("VorgangsNr2", ereignis.VorgangsNummer2);
            var anlagenArten = ereignis.GetAnlagenArten();
            if (anlagenArten != null)
                _bnNetwFlowEreignisParams.SetProperty("AnlagenArt", anlagenArten);
            _bnNetwFlowEreignisParams.SetProperty("Ereignis", ereignis.Id);
            _bnNetwFlowEreignisParams.SetProperty("Adresse", ereignis.Adresse);
            _bnNetwFlowEreignisParams.SetProperty("BenutzerId", ereignis.BenutzerId);
        }

        public override void Dispose()
        {
            Logger.LogTrace($"{nameof(BnNetWflowEreignisWrapper)}.{nameof(Dispose)}()");
            _bnNetwFlowEreignis.Dispose();
            _bnNetwFlowEreignisParams.Dispose();
            base.Dispose();
        }
    }
}
