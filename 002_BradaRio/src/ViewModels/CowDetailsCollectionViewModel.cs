/*
 * Lets the user page back and forth through a list of animals, one at a time, with Position as the
 * index of the animal being shown. SetAnimals copies the list, signals that it changed, then moves
 * Position to the chosen animal. Position changes raise change notices for CurrentAnimal and
 * Title, which are computed from List. The enabled state of the Previous and Next commands is
 * recalculated from Position and, for Next, from each list change.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BradaRio.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
    public class CowDetailsCollectionViewModel : ReactiveObject
    {
        /// <summary>
        /// List is a plain property that raises no notices, so this subject tells NextCowCommand
        /// that the list count may have changed.
        /// </summary>
        private Subject<Unit> _collectionChanged;

        /// <summary>
        /// Previous and next are enabled only while a cow lies that way in the list; a new
        /// position also announces the new current animal and title.
        /// </summary>
        public CowDetailsCollectionViewModel()
        {
            List = new List<AnimalModel>();
            _collectionChanged = new Subject<Unit>();
            PreviousCowCommand = ReactiveCommand.Create(Previous, this.WhenAnyValue(x => x.Position, i => i > 0));
            NextCowCommand = ReactiveCommand.Create(Next, this.WhenAnyValue(x => x.Position)
                .CombineLatest(_collectionChanged.StartWith(Unit.Default), CanMoveToNextAnimal));
            this.WhenAnyValue(x => x.Position).Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(CurrentAnimal));
                this.RaisePropertyChanged(nameof(Title));
            });
        }
        
        public List<AnimalModel> List { get; private set; }

        [Reactive]
        public int Position { get; set; }

        [Reactive]
        public string Icon { get; set; }
        
        public string Title
        {
            get
            {
                if (CurrentAnimal?.AnimalNr == null)
                {
                    return Translations.Translations.Error;
                }

                return CurrentAnimal.AnimalNr.ToString();
            }
        }

        public AnimalModel CurrentAnimal
        {
            get
            {
                // Any out-of-range Position, including -1 when the initial animal is not in the
                // list, gives a fresh empty AnimalModel instead of throwing.
                if (Position >= 0 && Position < List.Count)
                {
                    return List[Position];
                }

                return new AnimalModel();
            }
        }

        [Reactive] public bool HasFertility { get; set; }

        [Reactive] public bool HasHealth { get; set; }

        [Reactive] public bool HasNutrition { get; set; }

        public ReactiveCommand<Unit, Unit> PreviousCowCommand { get; }
        public ReactiveCommand<Unit, Unit> NextCowCommand { get; }

        public void SetAnimals(IReadOnlyList<AnimalModel> list, AnimalModel intialAnimal)
        {
            // The list is copied, so later changes to the caller's list do not move or shift the
            // animals shown here.
            List = new List<AnimalModel>(list);
            // Signalled before Position is set, so Next's enabled state is already based on the
            // new count when the position changes.
            _collectionChanged.OnNext(Unit.Default);
            Position = List.IndexOf(intialAnimal);
        }

        private void Previous()
        {
            if (Position > 0)
            {
                Position--;
            }
        }
        
        private void Next()
        {
            if (Position < List.Count - 1)
            {
                Position++;
            }
        }

        /// <summary>
        /// With 3 animals, Position 1 gives 1 &lt; 2, so Next is enabled; Position 2 gives 2 &lt;
        /// 2, so Next is disabled.
        /// </summary>
        private bool CanMoveToNextAnimal(int i, Unit a)
        {
            return i < List.Count - 1;
        }
    }
}
