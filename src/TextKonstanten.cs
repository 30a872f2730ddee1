namespace bnNETWorkflowService
{
    /// <summary>
    /// Textkonstanten
    /// </summary>
    internal static class TextKonstanten
    {
        /// <summary>
        /// Name, den der Service in der Laufenden Instanz an diversen Stellen bekommt
        /// </summary>  
        public const string ProgramName = "AlvedorWorkflowService";
    }
}
