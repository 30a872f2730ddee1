/*
 * Holds one workflow event with every string property trimmed when it is set, plus a list of
 * placeholders. GetPlatzhalter, GetVorgang and GetAnlagenArten turn the raw strings into what the
 * event wrapper passes on: Kuerzel=Wert strings and the EnuVorgang and AnlagenArten enums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.Enum;

namespace bnNETWorkflowService.Wrapper.bnNETWFlowEreignis.DataStructs
{
    public class Ereignis
    {
        /// <summary>
        /// Each setter stores value.Trim(), so assigning null throws a NullReferenceException and
        /// surrounding whitespace is never kept.
        /// </summary>
        private string _id;
        public string Id
        {
            get => _id;
            set => _id = value.Trim();
        }

        private string _mandant;

        public string Mandant
        {
            get => _mandant;
            set => _mandant = value.Trim();
        }

        private string _benutzerId;

        public string BenutzerId
        {
            get => _benutzerId;
            set => _benutzerId = value.Trim();
        }

        private string _vorgang;

        public string Vorgang
        {
            get => _vorgang;
            set => _vorgang = value.Trim();
        }

        private string _vorgangsNummer;

        public string VorgangsNummer
        {
            get => _vorgangsNummer;
            set => _vorgangsNummer = value.Trim();
        }

        private string _vorgangsNummer2;

        public string VorgangsNummer2
        {
            get => _vorgangsNummer2;
            set => _vorgangsNummer2 = value.Trim();
        }

        private string _adresse;

        public string Adresse
        {
            get => _adresse;
            set => _adresse = value.Trim();
        }

        private string _anlagenart;

        public string Anlagenart
        {
            get => _anlagenart;
            set => _anlagenart = value.Trim();
        }

        public List<Platzhalter> Platzhalter = new List<Platzhalter>();
        /// <summary>
        /// Each entry becomes Kuerzel=Wert with both parts trimmed, e.g. Kuerzel " Nr " and Wert
        /// "42 " give "Nr=42"; an empty list gives an empty array, and a null Kuerzel or Wert
        /// throws.
        /// </summary>
        public string[] GetPlatzhalter()
        {
            return Platzhalter.Select(myPlatzhalter => myPlatzhalter.Kuerzel.Trim() + "=" + myPlatzhalter.Wert.Trim()).ToArray();
        }

        public EnuVorgang GetVorgang()
        {
            // Matching ignores case, e.g. "WARTUNG" gives EnuVorgang.Wartung; unknown text gives
            // None, and a Vorgang never set is null and throws here.
            switch (Vorgang.Trim().ToLower())
            {
                case "projekt":
                    return EnuVorgang.Projekt;
                case "regie":
                    return EnuVorgang.Regie;
                case "wartung":
                    return EnuVorgang.Wartung;
                case "adresse":
                    return EnuVorgang.Adresse;
                case "bestellung":
                    return EnuVorgang.Bestellung;
                case "eingangsrechnung":
                    return EnuVorgang.Eingangsrechnung;
                case "sonstiges":
                    return EnuVorgang.Sonstiges;
                default:
                    return EnuVorgang.None;
            }
        }

        public AnlagenArten? GetAnlagenArten()
        {
            // Unlike GetVorgang, a null Anlagenart passes through ?. to the default, so null, "-1"
            // and unknown text all give None; "0", "1" and "2" map to Rahmen, Gruppe and Anlage.
            switch (Anlagenart?.Trim().ToLower()) {
                case "-1":
                    return AnlagenArten.None;
                case "0":
                    return AnlagenArten.Rahmen;
                case "1":
                    return AnlagenArten.Gruppe;
                case "2":
                    return AnlagenArten.Anlage;
                default:
                    return AnlagenArten.None;
            }
        }

    }
}
