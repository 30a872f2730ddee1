/*
 * Turns one XML event file into reported events: the reader parses it into Ereignis objects, each
 * is passed to the wrapper, and what happens to the file depends on the outcome. A file that
 * cannot be read or parsed is renamed with an ".err" suffix. A file whose events were all reported
 * is deleted. If any report fails, or the wrapper's setup throws, the file is left where it is.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ALVEDOR.Logging;
using bnNETWorkflowService.Wrapper.bnNETWFlowEreignis;
using bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.DataStructs;

namespace bnNETWorkflowService.Helpers;

class AktivitaetenCreator
{
    private readonly ILogger _logger;
    private readonly XmlEreignisReader _xmlEreignisReader;
    private readonly BnNetWflowEreignisWrapper _ereignisWrapper;

    public AktivitaetenCreator(ILogger logger, XmlEreignisReader xmlEreignisReader, BnNetWflowEreignisWrapper ereignisWrapper)
    {
        _logger = logger;
        _xmlEreignisReader = xmlEreignisReader;
        _ereignisWrapper = ereignisWrapper;
    }

    public async Task EreignisAktivitaetenAusXmlErzeugenAsync(string xmlFilePath)
    {
        _logger.LogTrace($"AktivitaetenCreator.EreignisAktivitaetenAusXmlErzeugenAsync({xmlFilePath})");
        _logger.LogDebug($"Reading '{xmlFilePath}'");
        List<Ereignis> ereignisse;
        try
        {
            ereignisse = await _xmlEreignisReader.ReadXmlAsync(xmlFilePath);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Could not load file '" + xmlFilePath + "'");
            HandleConflictedFile(xmlFilePath);
            return;
        }

        // Results are combined with &= rather than &&, so a failed report does not stop later
        // events from being reported, but one failure is enough to keep the file from being
        // deleted.
        bool success = true;
        try
        {
            // Init and SilentMode are set again for every file before its events; an exception
            // here returns early, so the file is neither deleted nor renamed.
            _ereignisWrapper.Init();

            _ereignisWrapper.SilentMode = true;

            foreach (Ereignis ereignis in ereignisse)
            {
                success &= MeldeEreignis(ereignis);
            }
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, @"Fehler beim erzeugen der Ereignissaktivitaet");
            return;
        }

        if (success) DeleteFile(xmlFilePath);
    }

    private void DeleteFile(string xmlFilePath)
    {
        try
        {
            File.Delete(xmlFilePath);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, @"Fehler beim Loeschen der XML Datei '" + xmlFilePath + "'");
        }
    }

    private bool MeldeEreignis(Ereignis ereignis)
    {
        _logger.LogTrace($"{nameof(AktivitaetenCreator)}.{nameof(MeldeEreignis)}({ereignis})");
        try
        {
            _ereignisWrapper.EreignisMelden(ereignis);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Fehler beim melden des Ereignisses!");
            return false;
        }
        return true;
    }

    private void HandleConflictedFile(string xmlFilePath)
    {
        _logger.LogTrace($"AktivitaetenCreator.HandleConflictedFile({xmlFilePath})");
        try
        {
            // File.Move throws if the target exists, so an older "a.xml.err" from an earlier
            // failure is removed before "a.xml" is renamed to it.
            if (File.Exists(xmlFilePath + ".err"))
                File.Delete(xmlFilePath + ".err");
            File.Move(xmlFilePath, xmlFilePath + ".err");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Could not handle conflicted file '" + xmlFilePath + "'");
        }
    }
}
