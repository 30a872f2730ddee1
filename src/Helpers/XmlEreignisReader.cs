/*
 * Waits until no other process holds an event XML file, loads it, and maps each child of the root
 * element to an Ereignis with its Platzhalter list. While the file is locked it retries every 500
 * ms with no limit, but IOExceptions from loading are retried only a bounded number of times.
 * Parse errors and missing required elements propagate to the caller.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using ALVEDOR.Logging;
using bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.DataStructs;

namespace bnNETWorkflowService.Helpers;

class XmlEreignisReader
{
    public XmlEreignisReader(ILogger logger)
    {
        _logger = logger;
    }

    public async Task<List<Ereignis>> ReadXmlAsync(string xmlFile)
    {
        _logger.LogTrace($"XmlEreignisReader.ReadXmlAsync({xmlFile})");
        List<Ereignis> ereignisse = new();

        XmlDocument myXmlDocument = new();
        bool readOk = false;
        int failCount = 0;

        while (!readOk)
        {
            if (IsFileLocked(xmlFile))
            {
                await Task.Delay(500).ConfigureAwait(false);
            }
            else
            {
                try
                {
                    myXmlDocument.Load(xmlFile);
                    readOk = true;
                }
                catch (IOException ex)
                {
                    // The increment is postfix, so the first five IOExceptions (failCount 0 to 4)
                    // are logged and retried at once, and the sixth (failCount 5) is rethrown. A
                    // missing file counts here too: IsFileLocked reports it as not locked, and
                    // Load then throws FileNotFoundException.
                    if (failCount++ >= 5)
                        throw;
                    _logger.LogWarning(ex, $"Could not load file '{xmlFile}' failCount={failCount}");
                    readOk = false;
                }
            }
        }

        if (myXmlDocument.DocumentElement == null)
        {
            throw new DataException("Nothing found in '" + xmlFile + "'");
        }

        if (myXmlDocument.DocumentElement?.ChildNodes == null)
        {
            throw new DataException("No Childnodes found in '" + xmlFile + "'");
        }

        // Every child of the root is cast to XmlElement. ID, Mandant, Vorgang, Vorgangsnummer,
        // Adresse, Benutzerid and Platzhalter must be present with exactly that casing; a missing
        // one makes the indexer return null and InnerText throw.
        foreach (XmlElement xmlEreignis in myXmlDocument.DocumentElement.ChildNodes)
        {
            Ereignis ereignis = new()
            {
                Id = xmlEreignis["ID"].InnerText,
                Mandant = xmlEreignis["Mandant"].InnerText,
                Vorgang = xmlEreignis["Vorgang"].InnerText,
                VorgangsNummer = xmlEreignis["Vorgangsnummer"].InnerText,
                Adresse = xmlEreignis["Adresse"].InnerText,
                BenutzerId = xmlEreignis["Benutzerid"].InnerText
            };

            if (xmlEreignis["Vorgangsnummer2"] != null)
                ereignis.VorgangsNummer2 = xmlEreignis["Vorgangsnummer2"].InnerText;

            if (xmlEreignis["Anlagenart"] != null)
                ereignis.Anlagenart = xmlEreignis["Anlagenart"].InnerText;

            foreach (XmlElement xmlPlatzhalter in xmlEreignis["Platzhalter"].ChildNodes)
            {
                ereignis.Platzhalter.Add(new Platzhalter()
                {
                    Id = xmlPlatzhalter["PlatzhalterID"].InnerText,
                    Kuerzel = xmlPlatzhalter["Kuerzel"].InnerText,
                    Wert = xmlPlatzhalter["Wert"].InnerText
                });
            }
            ereignisse.Add(ereignis);
        }

        return ereignisse;
    }

    bool IsFileLocked(string fileName)
    {
        _logger.LogTrace($"XmlEreignisReader.IsFileLocked({fileName})");

        FileStream stream = null;

        try
        {
            // FileShare.None only succeeds when no other handle is open, so a writer still holding
            // the file makes this throw.
            stream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.None);
        }
        catch (FileNotFoundException)
        {
            _logger.LogDebug(fileName + " does not exist");
            return false;
        }
        catch (IOException)
        {
            _logger.LogDebug(fileName + " is locked by another process");
            return true;
        }
        finally
        {
            stream?.Close();
        }

        _logger.LogDebug(fileName + " is readable");
        return false;
    }

    private readonly ILogger _logger;
}
