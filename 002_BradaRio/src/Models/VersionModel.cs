/*
 * Stores key-value rows in the sqlite-net table version, mapping a unique string Key to an integer
 * Value.
 */
using System.ComponentModel;
using SQLite;

namespace BradaRio.Models
{
    [Localizable(false)]
    [Table( "version" )]
    public class VersionModel
    {
        [PrimaryKey]
        public string Key { get; set; }
        public int Value { get; set; }
    }
}
