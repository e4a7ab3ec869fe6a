/*
 * Page whose XAML binds to a DetailPositioningUltimoIntViewModel built from the machine and model
 * records passed to its constructor.
 */
using Zennelix.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Zennelix.Views
{
    public partial class DetailPositioningUltimoIntPage : GenericPage
    {
        public DetailPositioningUltimoIntPage(Models.MCC_RGL_Machines machine, Models.MDL_Modelli modello)
        {
            InitializeComponent();
            BindingContext = new DetailPositioningUltimoIntViewModel(machine, modello);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a garbage collection each time the page leaves the screen, after the base
            // class has handled the disappearance.
            GC.Collect();
        }

        protected void AddPins(DetailPositioningUltimoIntViewModel sender)
        {
        }
    }
}
