// Stand-in for bnNETWFlowEreignis.dll, the maker's workflow event component, which creates an
// event's activities in the workflow database. That database is not here: each reported event is
// appended as one line to bnNETWFlowEreignis.txt beside this DLL.
using System;
using System.IO;

namespace ALVEDOR.WorkFlow.bnNETWFlowEreignis
{
    public enum EnuVorgang { None = -1, Projekt, Regie, Wartung, Adresse, Bestellung, Eingangsrechnung, Sonstiges = 99 }

    public enum AnlagenArten { None = -1, Rahmen, Gruppe, Anlage }

    public class clsBnNETWFlowEreignisParams
    {
        public EnuVorgang Vorgang { get; set; }
        public string VorgangsNr { get; set; }
        public string VorgangsNr2 { get; set; }
        public AnlagenArten AnlagenArt { get; set; }
        public string Ereignis { get; set; }
        public string Adresse { get; set; }
        public string BenutzerId { get; set; }
    }

    public class clsBnNETWFlowEreignis
    {
        private static readonly object RecordLock = new();

        public string RecordFile { get; } = Path.Combine(Path.GetDirectoryName(typeof(clsBnNETWFlowEreignis).Assembly.Location), "bnNETWFlowEreignis.txt");

        /// <summary>
        /// Without a user, no dialog is ever shown here.
        /// </summary>
        public bool SilentMode { get; set; }

        public void Init()
        {
        }

        public void EreignisMelden(clsBnNETWFlowEreignisParams p, string[] platzhalter)
        {
            string line = $"Ereignis={p.Ereignis}; Vorgang={p.Vorgang}; VorgangsNr={p.VorgangsNr}; VorgangsNr2={p.VorgangsNr2}; " +
                          $"AnlagenArt={p.AnlagenArt}; Adresse={p.Adresse}; BenutzerId={p.BenutzerId}; Platzhalter={string.Join(", ", platzhalter)}";
            lock (RecordLock)
                File.AppendAllText(RecordFile, line + Environment.NewLine);
        }
    }
}
