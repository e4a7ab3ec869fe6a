/*
 * Code-behind for a page whose view model is built from the string given to the constructor. Three
 * picker focus handlers stop the user from opening an empty picker by unfocusing it and showing a
 * localized warning.
 */
using Zennelix.Models;
using Zennelix.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FinderPage : ContentPage {
		public string fromClickedPublic = string.Empty;
		public string selectedMdl = string.Empty;
		public string selectedCant = string.Empty;
		public FinderPage(string FromClicked) {
			InitializeComponent();
			BindingContext = new FinderViewModel(FromClicked);
		}
		protected override void OnDisappearing() {
			base.OnDisappearing();
			// Forces a blocking full garbage collection each time the page leaves the screen.
			GC.Collect();
		}
		void Client_Focused(System.Object sender, FocusEventArgs e) {
			var p = (Picker)sender;
			if (p.ItemsSource.Count == 0) {
				// Unfocusing first closes the picker before the alert appears.
				p.Unfocus();
				// The alert task is not awaited, so the handler returns while the dialog is still
				// open.
				DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("noClientMsg"), LOC_Localizations.getLabel("OK"));
			}

		}
		void Cantiere_Focused(System.Object sender, FocusEventArgs e) {
			var p = (Picker)sender;
			if (p.ItemsSource.Count == 0) {
				p.Unfocus();
				DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("noCantiereMsg"), LOC_Localizations.getLabel("OK"));
			}
		}
		void Model_Focused(System.Object sender, FocusEventArgs e) {
			var p = (Picker)sender;
			if (p.ItemsSource.Count == 0) {
				p.Unfocus();
				DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("sicuroDiVolerUscireString"), LOC_Localizations.getLabel("OK"));
			}
		}
	}
}
