// A workflow event component whose EreignisMelden has no overload (params, string[]): the tests'
// own assembly, copied under the component's file name, holds it.
namespace ALVEDOR.WorkFlow.bnNETWFlowEreignis
{
    public class clsBnNETWFlowEreignis
    {
        public bool SilentMode { get; set; }

        public void Init()
        {
        }

        public void EreignisMelden(clsBnNETWFlowEreignisParams p)
        {
        }
    }

    public class clsBnNETWFlowEreignisParams
    {
        public object Vorgang { get; set; }
        public string VorgangsNr { get; set; }
        public string VorgangsNr2 { get; set; }
        public object AnlagenArt { get; set; }
        public string Ereignis { get; set; }
        public string Adresse { get; set; }
        public string BenutzerId { get; set; }
    }
}
