/*
 * Downloads localized labels into the local database, then replaces the app's main page with the
 * login page. The constructor queues the download on the main thread, where populateLabels either
 * reloads the whole table or inserts and updates rows one by one, while a 3-second timer keeps
 * running until the page disappears.
 */
using Zennelix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : GenericPage
    {
        Task taskLabels;
        public bool timerActive = true;

        public LoadingPage()
        {
        	// The callback only returns timerActive, so the timer repeats every 3 seconds until
        	// OnDisappearing clears the flag.
        	Device.StartTimer(TimeSpan.FromSeconds(3), () => { return timerActive; });
            // Started after the caller has made this page MainPage, so a request that completes at once cannot open the login page first.
            Device.BeginInvokeOnMainThread(() => taskLabels = populateLabels());
            InitializeComponent();
            loading.IsVisible = true;
        }

        protected async Task populateLabels()
        {
            // The newest Updated value is the cursor for the download; an empty table (or one with no
            // dates) starts from 2000-01-01, the first sync below.
            DateTime? maxVal = App.database.Table<LOC_Localizations>().OrderByDescending(x => x.Updated).FirstOrDefault()?.Updated ?? new DateTime(2000, 1, 1);
            if (maxVal != null)
            {
                // This call is outside the try, so a failed request ends the task before the page
                // switch at the bottom.
                List<LOC_Localizations> labels = await API.Instance.GetLabels(maxVal);
                try
                {
                    // Only the default cursor reloads everything: rows with PK of 1 or more are
                    // deleted and the downloaded list is inserted in one transaction.
                    if (maxVal == new DateTime(2000, 1, 1))
                    {
                        App.database.Table<LOC_Localizations>().Delete(x => x.PK >= 1);
                        App.database.InsertAll(labels, true);
                    }
                    else
                    {
                        foreach (LOC_Localizations label in labels)
                        {
                            // Each label is looked up by PK, then inserted if absent or updated if
                            // present.
                            if (App.database.Table<LOC_Localizations>().Where(x => x.PK == label.PK).FirstOrDefault() == null)
                            {
                                App.database.Insert(label);
                            }
                            else
                            {
                                App.database.Update(label);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    string message = e.Message;
                }
                // Reached whether or not the database writes above succeeded.
                Application.Current.MainPage = new LoginUser();
            }
        }

        protected override void OnDisappearing()
        {
            timerActive = false;
            base.OnDisappearing();
        }
    }
}
