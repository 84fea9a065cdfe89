/*
 * A company list page whose taps run the view model's selection command and whose back button runs
 * logout.
 */
using BradaRio.ViewModels;
using ObservableExtensions = System.ObservableExtensions;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BradaRio.Models;
using System;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;
using System.Diagnostics.CodeAnalysis;
using BradaRio.Translations;
using System.Reactive;

namespace BradaRio.Views
{
	public partial class CompanySelectionListPage : ContentPage
	{
		public CompanySelectionListViewModel ViewModel { get; set; }

		public CompanySelectionListPage ()
		{
			ViewModel = new CompanySelectionListViewModel ();
			BindingContext = ViewModel;
			InitializeComponent ();

			// CompaniesList exists only after InitializeComponent, so the handler must be attached
			// here.
			CompaniesList.ItemTapped += CompaniesList_ItemTapped;
		}

		void CompaniesList_ItemTapped (object sender, ItemTappedEventArgs e)
		{
			var model = e.Item as CompanyModel;
			// The empty error handler discards any failure from the command.
			ViewModel.CompanySelectionCommand.Execute (model).Subscribe (_ => { }, _ => { });

			// Clearing the selection removes the highlight the tap leaves on the row.
			CompaniesList.SelectedItem = null;
		}

		protected override bool OnBackButtonPressed ()
		{
			ViewModel.LogoutCommand.Execute ().Subscribe (_ => { }, _ => { });

			// Returning true cancels the default back navigation.
			return true;
		}
	}
}
