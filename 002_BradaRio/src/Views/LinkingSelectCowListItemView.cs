/*
 * Lays out one row as a grid of three labels and renders each value through
 * StringToHighlightedFormattedTextConverter. A change to any of the four bindable strings reruns
 * Update, which rebuilds all three labels, so a new SearchTerm re-highlights every column. The
 * cell passes itself as the converter's parameter and exposes the term through HighlightSelector.
 */
using System;
using BradaRio.Helpers;
using Xamarin.Forms;

namespace BradaRio.Views
{
    /// <summary>
    /// One cow row of the linking list: number or name, registration number and sensor, each
    /// with the search term in bold.
    /// </summary>
    public class LinkingSelectCowListItemView : ViewCell, StringToHighlightedFormattedTextConverter.IProvidesHighlightSelector
    {
        /// <summary>
        /// All four are made by the same Create helper: typed string, null by default, with the
        /// same change handler.
        /// </summary>
        public static readonly BindableProperty SearchTermProperty = Create(nameof(SearchTerm));
        public static readonly BindableProperty AnimalNrProperty = Create(nameof(AnimalNr));
        public static readonly BindableProperty RegNrProperty = Create(nameof(RegNr));
        public static readonly BindableProperty MacAddressProperty = Create(nameof(MacAddress));

        private readonly Label _animalNr = new Label { LineBreakMode = LineBreakMode.NoWrap };
        /// <summary>
        /// Register number and sensor are cut from the front, keeping their ends visible; the
        /// animal number never wraps.
        /// </summary>
        private readonly Label _regNr = new Label { HorizontalOptions = LayoutOptions.End, LineBreakMode = LineBreakMode.HeadTruncation };
        private readonly Label _macAddress = new Label { HorizontalOptions = LayoutOptions.End, LineBreakMode = LineBreakMode.HeadTruncation };

        public string SearchTerm { get => (string)GetValue(SearchTermProperty); set => SetValue(SearchTermProperty, value); }
        public string AnimalNr { get => (string)GetValue(AnimalNrProperty); set => SetValue(AnimalNrProperty, value); }
        public string RegNr { get => (string)GetValue(RegNrProperty); set => SetValue(RegNrProperty, value); }
        public string MacAddress { get => (string)GetValue(MacAddressProperty); set => SetValue(MacAddressProperty, value); }

        public Func<string> HighlightSelector { get; }

        public LinkingSelectCowListItemView()
        {
            // Reads SearchTerm at call time, so the converter gets the current term, not the one
            // at construction.
            HighlightSelector = () => SearchTerm;
            // The columns split the width inside the margin 2:3:5, so 500 points give 100, 150 and
            // 250.
            var grid = new Grid
            {
                Margin = 8,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                }
            };
            grid.Children.Add(_animalNr, 0, 0);
            grid.Children.Add(_regNr, 1, 0);
            grid.Children.Add(_macAddress, 2, 0);
            // Update is not called here; the labels stay empty until a property is first set.
            View = grid;
        }

        private static BindableProperty Create(string name) =>
            BindableProperty.Create(name, typeof(string), typeof(LinkingSelectCowListItemView), null,
                propertyChanged: (b, o, n) => ((LinkingSelectCowListItemView)b).Update());

        private void Update()
        {
            _animalNr.FormattedText = Highlight(AnimalNr);
            _regNr.FormattedText = Highlight(RegNr);
            _macAddress.FormattedText = Highlight(MacAddress);
        }

        private FormattedString Highlight(string text) =>
            (FormattedString)StringToHighlightedFormattedTextConverter.Instance.Convert(text, typeof(FormattedString), this, null);
    }
}
