/*
 * Builds the list of construction sites for the map page. Each site row in the local database
 * becomes a CantiereViewModel and gets the newest position reported by any of its machines. The
 * list is then sorted by site name and published. After that, getPosition is awaited on each item
 * in turn, so positions load one site at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Zennelix.Models;
using Xamarin.Forms;

namespace Zennelix.ViewModels
{
    public class CantieriPageViewModel : GenericViewModel
    {
        ObservableCollection<CantiereViewModel> listaCantieri = new ObservableCollection<CantiereViewModel>();
        public ObservableCollection<CantiereViewModel> ListaCantieri
        {
            get
            {
                return listaCantieri;
            }
            set
            {
                if (listaCantieri != value)
                {
                    listaCantieri = value;
                }
            }
        }

        private bool loading;
        public bool Loading
        {
            get
            {
                return loading;
            }
            set
            {
                if (loading != value)
                {
                    loading = value;
                    OnPropertyChanged(nameof(Loading));
                }
            }
        }

        public CantieriPageViewModel() : base()
        {
            populatePosition();
        }

        /// <summary>
        /// The constructor starts this without awaiting it, so the list is filled after the object
        /// is built.
        /// </summary>
        async Task populatePosition()
        {
            List<CantiereViewModel> tmp = new List<CantiereViewModel>();

            foreach (CAN_Cantiere cant in App.database.Table<CAN_Cantiere>().ToList())
            {
                CantiereViewModel tmpC = new CantiereViewModel(cant);
                tmpC.Immagine = "pointMap.png";
                tmpC.Loading = true;
                try
                {
                    List<MCC_RGL_Machines> listMacc = App.database.Table<MCC_RGL_Machines>().Where(x => x.MCC_CAN_Id == cant.CAN_ID).ToList();
                    // Keeps only the locations whose serial matches one of this site's machines
                    // and takes the newest by RGL_DateTime. When nothing matches, FirstOrDefault
                    // gives null and the next line throws. The empty catch then leaves that site
                    // with no date or coordinates, but the site is still added.
                    RGL_Locations tmpRgl = DataFile.Instance.locationsLists.Where(x => listMacc.Any(a => a.MCC_Numero_Serie_MS == x.RGL_MCC_Numero_Serie_MS)).OrderByDescending(x => x.RGL_DateTime).FirstOrDefault();
                    tmpC.DateCom = tmpRgl.RGL_DateTime; 
                    tmpC.Lat = (double)tmpRgl.RGL_Latitudine;
                    tmpC.Lon = (double)tmpRgl.RGL_Longitudine;
                }
                catch
                { }
                tmp.Add(tmpC);
            }

            // The collection is replaced as a whole rather than filled item by item, so the sorted
            // order is set in one step.
            ListaCantieri = new ObservableCollection<CantiereViewModel>(tmp.OrderBy(x => x.Cantiere.CAN_Nome).ToList());

            foreach (var cant in ListaCantieri)
            {
                await cant.getPosition();
            }
        }
    }
}
