/*
 * Holds one aircraft for the web service, converts it to and from SPlane by copying fields one at
 * a time, and flattens it into one semicolon-separated line. Title is stored upper-case through
 * its setter, so FromSPlane normalises it too.
 */
using System.Collections.Generic;

namespace WCoreWS.Models
{
    /// <summary>
    /// SCPlane DTO pour le web service
    /// </summary>
    public class SCPlane
    {

        /// <summary>
        /// Backing field for Title, written only through the Title setter.
        /// </summary>
        private string _title;
        public string Icao { get; set; }

        public string Title
        {
            get => _title;
            // Upper-cases with the invariant culture, so the result does not depend on the
            // machine's locale, e.g. "Cessna 172" becomes "CESSNA 172". A null value stays null.
            set => _title = value?.ToUpperInvariant();
        }

        public int Speed { get; set; }
        public int Range { get; set; }
        public Simulator Simu { get; set; }
        public int CalsarioId { get; set; }
        public List<Activity> Activities { get; set; }
        public char Categorie { get; set; }
        public int Passengers { get; set; }
        public bool StartOverride { get; set; }
        public bool Isretractablegear { get; set; }
        public decimal Coefminparnm { get; set; } = 0;

        public SCPlane()
        {
            // Starts with an empty list so Add works on a new instance. The converters' object
            // initializers replace it with the source's list.
            this.Activities = new List<Activity>();
        }

        public override string ToString()
        {
            // Activities is left out of the line. Coefminparnm is printed with four decimals, e.g.
            // 0.5 gives "0.5000", using the current culture's decimal separator.
            return string.Format(
                "{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10:0.0000}",
                Icao, Title, Speed, Range, Simu, CalsarioId,
                Categorie, Passengers, StartOverride,
                Isretractablegear, Coefminparnm
            );
        }

        /// <summary>
        /// A null argument throws NullReferenceException. The Activities list is shared, not
        /// copied, so a change made through either object shows in both.
        /// </summary>
        public static SCPlane FromSPlane(SPlane splane)
        {
            return new SCPlane
            {
                Icao = splane.Icao,
                Title = splane.Title,
                Speed = splane.Speed,
                Range = splane.Range,
                Simu = splane.Simu,
                CalsarioId = splane.CalsarioId,
                Activities =  splane.Activities,
                Categorie = splane.Categorie,
                Passengers = splane.Passengers,
                StartOverride = splane.StartOverride,
                Isretractablegear = splane.Isretractablegear
            };
        }
        /// <summary>
        /// Maps the same fields in the other direction, with the same shared Activities list and
        /// the same behaviour on null.
        /// </summary>
        public static SPlane ToSPlane(SCPlane scplane)
        {
            return new SPlane
            {
                Icao = scplane.Icao,
                Title = scplane.Title,
                Speed = scplane.Speed,
                Range = scplane.Range,
                Simu = scplane.Simu,
                CalsarioId = scplane.CalsarioId,
                Activities = scplane.Activities,
                Categorie = scplane.Categorie,
                Passengers = scplane.Passengers,
                StartOverride = scplane.StartOverride,
                Isretractablegear = scplane.Isretractablegear
            };
        }

    }
}
