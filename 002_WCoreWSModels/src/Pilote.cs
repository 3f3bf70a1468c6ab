using System;

namespace WCoreWS.Models
{
    public class PiloteResult
    
    {
        public string Mdp { get; set; }
        public string CallSign { get; set; }
        public string ErrorMessage { get; set; }

        public PiloteResult()
        {
        }
    }

    public class PiloteRequest
    {
        public string Email { get; set; }
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public string Mdp { get; set; }
        /// <summary>
        /// This date is not nullable, so a request without it carries DateTime.MinValue. In Pilote
        /// the same field is nullable and would be null instead.
        /// </summary>
        public DateTime DateNaissance { get; set; }
        public string Mobile { get; set; }
        public string CallSign { get; set; }

        public PiloteRequest()
        {
        }
    }
    public class AuthPilotRequest
    {
        public string Callsign { get; set; }
        /// <summary>
        /// This password is raw bytes, while PiloteRequest and Pilote hold it as a string.
        /// </summary>
        public byte[] Mdp { get; set; }
        public AuthPilotRequest()
        {
        }
    }
    /// <summary>
    /// Classe correspondant à la table pilote de Calsario
    /// </summary>
    public class Pilote
    {
        /// <summary>
        /// For the nullable members, null means no value was stored, which is not the same as false
        /// or zero. The array members can be null or of any length, and nothing here ties their
        /// lengths together. Check an array's length before indexing it.
        /// </summary>
        public int Id { get; set; }

        public string Nom { get; set; }

        public string Prenom { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Date du denier envoi des emails de validation ou de changement
        /// </summary>
        public DateTime? Lastemail { get; set; }

        public DateTime? DateNaissance { get; set; }

        public string Mdp { get; set; }

        /// <summary>
        /// Pilote donateur
        /// </summary>
        public bool? Asso { get; set; }

        /// <summary>
        /// Activer / désactiver l'affichage du pilote donateur sur l'application web
        /// </summary>
        public bool? AssoAffiche { get; set; }

        public DateTime? AssoDate { get; set; }

        /// <summary>
        /// Qualification VR
        /// </summary>
        public char? QualifVr { get; set; }

        /// <summary>
        /// Pilote actif True / Inactif False. 
        /// </summary>
        public bool[] Actif { get; set; }

        public DateTime? DateEfface { get; set; }

        public bool? Bani { get; set; }

        /// <summary>
        /// Nbre de vols EFFECTUEES
        /// </summary>
        public long[] AnbVols { get; set; }

        /// <summary>
        /// Nbre de vols ANNULEES
        /// </summary>
        public long[] AmnVols { get; set; }

        /// <summary>
        /// Dernière Connection au Site web
        /// </summary>
        public DateTime? LastConnect { get; set; }

        /// <summary>
        /// Date du dernier vol 
        /// </summary>
        public DateTime[] LastVol { get; set; }

        /// <summary>
        /// Immatriculation Dernier avion utilisé
        /// </summary>
        public string[] LastAvion { get; set; }

        /// <summary>
        /// Id de la ligne dans la table flotte de Calsario
        /// </summary>
        public int[] LastFlotteid { get; set; }

        /// <summary>
        /// CalsarioID du dernier vol
        /// </summary>
        public long[] LastRapport { get; set; }

        /// <summary>
        /// Dernier Simulateur utilisé
        /// </summary>
        public string[] LastSim { get; set; }

        /// <summary>
        /// Date dernier rapport
        /// </summary>
        public DateTime[] LastRapportDate { get; set; }

        public long? VipCdbMinute { get; set; }

        public long? VipCopiMinute { get; set; }

        public DateTime? Createdon { get; set; }

        public DateTime? Modifiedon { get; set; }

        /// <summary>
        /// ICAO du dernier avion utilisé
        /// </summary>
        public string[] LastIcao { get; set; }

        /// <summary>
        /// ID (Identifiant Airport) du dernier avion utilisé
        /// </summary>
        public string[] LastAvionid { get; set; }

        public int[] NbreCce { get; set; }

        public long[] Cid { get; set; }

        public string CallSign { get; set; }

        public long? Totalmn { get; set; }

        public long? Totalmiles { get; set; }

        public long? Totalpassengers { get; set; }

        public string Immat { get; set; }

        public DateTime? DateTotal { get; set; }

        public bool? Isverified { get; set; }

        public string Mobilephone { get; set; }

        public Guid? Piloteid { get; set; }

        public long? Totalcargo { get; set; }

        public long[] Miles { get; set; }

        public long[] Cargo { get; set; }

        public long[] Passengers { get; set; }

        public long[] Points { get; set; }

        /// <summary>
        /// Type de role de Pilote
        /// </summary>
        public AdminRoles AdminRole { get; set; }

        /// <summary>
        /// Grade de Pilote
        /// </summary>
        public int? Grade { get; set; }
    }
}
