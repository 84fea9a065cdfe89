/*
 * Lists groups and opens the nutrition charts for the group the user taps. The constructor creates
 * the view model and makes it the binding context before InitializeComponent, so the XAML bindings
 * resolve against it, and then hooks the list's ItemTapped event. The tap handler logs the group
 * as JSON, passes it to the view model's navigation command and clears the selection.
 */
using System;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.ViewModels;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views {
    public partial class GroupNutritionListPage : global::Xamarin.Forms.ContentPage {
        
        public GroupNutritionListPage () {
            ViewModel = new GroupNutritionListViewModel();
            BindingContext = ViewModel;

            InitializeComponent();
            GroupNutritionList.ItemTapped += GroupNutritionList_ItemTapped;

        }

        void GroupNutritionList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // If the tapped item is not a GroupModel, group is null and that null goes on to the
            // command.
            var group= e.Item as GroupModel;
            Console.WriteLine(JsonConvert.SerializeObject(group));
            
            // Execute returns an observable that only runs once subscribed, and the empty error
            // handler swallows a failed navigation.
            ViewModel.NavigateToNutritionChart.Execute(group).Subscribe(_ => { }, _ => { });
            // Clearing the selection removes the row highlight after each tap.
            GroupNutritionList.SelectedItem = null;
        }
        public GroupNutritionListViewModel ViewModel { get; set; }
    }
}
