/*
 * SQLite row for a timed command to the device at MacAddress, holding start time, duration,
 * confirmation time, error and reason text, and a Synced flag.
 */
using SQLite;
using System;

namespace BradaRio.Models
{
    [System.ComponentModel.Localizable(false)]
    [Table("findmycowcommands")]
    public class FmcCommandDatabaseModel
    {
        [PrimaryKey]
        public int CommandId { get; set; }

        public string MacAddress { get; set; }

        public DateTime StartAt { get; set; }

        public int Duration { get; set; }

        public DateTime? ConfirmedAt { get; set; }

        public string Error { get; set; }

        public string Reason { get; set; }

        public bool Synced { get; set; }
    }
}
