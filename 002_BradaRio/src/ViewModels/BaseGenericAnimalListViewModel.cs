/*
 * Shared base for general animal lists: forwards the parent view model and an optional filter to
 * BaseAnimalListViewModel, and fixes the shown fields as fertility state, days in milking and
 * lactation number, with AlertType.Any.
 */
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
	public abstract class BaseGenericAnimalListViewModel : BaseAnimalListViewModel
	{
		#region Setup

		/// <summary>
		/// Callers that omit the filter pass null straight through to the base constructor.
		/// </summary>
		public BaseGenericAnimalListViewModel(ModuleCollectionCarouselViewModel parentViewModel, Func<AnimalModel, bool> expression = null)
			: base(parentViewModel, expression)
		{
		}
		#endregion

		#region Properties

		public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.FertilityState;

		public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.DaysInMilking;

		public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.LactationNumber;

		/// <summary>
		/// With no initializer, FourthField keeps the enum's default (zero) value unless a subclass
		/// assigns it.
		/// </summary>
		public override AnimalListFieldType FourthField { get; protected set; }

		public override AlertType AlertType { get; protected set; } = AlertType.Any;

		#endregion

	}
}
