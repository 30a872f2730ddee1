/*
 * Plain placeholder fields; Ereignis.GetPlatzhalter joins Kuerzel and Wert as Kuerzel=Wert.
 */
using bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.Enum;

namespace bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.DataStructs
{
    public class Platzhalter
    {
        internal string Id;
        internal string Kuerzel;
        internal string Wert;
    }
}
