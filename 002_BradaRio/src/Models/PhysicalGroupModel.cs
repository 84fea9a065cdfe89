/*
 * A physical group that is read from JSON and stored in the SQLite table physicalgroups. Its
 * selection flag notifies both ReactiveUI bindings and SelectionChanged handlers.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using ReactiveUI;
using SQLite;

namespace BradaRio.Models
{
    [Localizable(false)]
    [Table("physicalgroups")]
    public class PhysicalGroupModel : ReactiveObject
    {
        private bool _isSelected;

        [PrimaryKey]
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The user's filter choice, kept in the table; a change raises SelectionChanged.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Without this return, SelectionChanged would fire on every set, even one that
                // changes nothing.
                if (_isSelected == value) return;
                this.RaiseAndSetIfChanged(ref _isSelected, value);
                // Raised after the new value is set and its change notification is sent, so
                // handlers read the new state.
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectionChanged;
    }
}
