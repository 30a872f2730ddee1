namespace bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.Enum
{
    /// <summary>
    /// Interne Definition der Anlagenarten
    /// </summary>
    public enum AnlagenArten
    {
        /// <summary>
        /// Undefiniert
        /// </summary>
        None = -1,

        /// <summary>
        /// Rahmen
        /// </summary>
        Rahmen,

        /// <summary>
        /// Gruppe
        /// </summary>
        Gruppe,

        /// <summary>
        /// Anlage
        /// </summary>
        Anlage
    }
}
