using System.Reactive.Subjects;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// Every display property is overridden so the base list can read the fields and alert type
    /// this list shows.
    /// </summary>
    public class YoungCowListViewModel :
        BaseAnimalListViewModel
    {
        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }
        public override AnimalListFieldType FirstField { get; protected set; }
        public override AnimalListFieldType SecondField { get; protected set; }
        public override AnimalListFieldType ThirdField { get; protected set; }
        public override AnimalListFieldType FourthField { get; protected set; }
        public override AlertType AlertType { get; protected set; }
    }
}
