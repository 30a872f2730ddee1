namespace bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.Enum
{
    /// <summary>
    /// Vorgangstypen
    /// </summary>
    public enum EnuVorgang
    {
        /// <summary>
        /// Undefiniert
        /// </summary>
        None = -1,

        /// <summary>
        /// Projekt
        /// </summary>
        Projekt,

        /// <summary>
        /// Regie
        /// </summary>
        Regie,

        /// <summary>
        /// Wartung
        /// </summary>
        Wartung,

        /// <summary>
        /// Adresse
        /// </summary>
        Adresse,

        /// <summary>
        /// Bestellung
        /// </summary>
        Bestellung,

        /// <summary>
        /// Eingangsrechnung
        /// </summary>
        Eingangsrechnung,

        /// <summary>
        /// Sonstige
        /// </summary>
        Sonstiges=99
    }
}
