using System.Collections.ObjectModel;
using Zennelix.Models;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// Fleet of the technician app: the same filtered machines and timers as the grouped list,
    /// shown as a carousel of two pages, the commands (position 0) and the clients (position 1).
    /// </summary>
    public class FlottaViewModelTech : FlottaViewModelGroup
    {
        int positionCar = 0;
        public int PositionCar
        {
            get => positionCar;
            set
            {
                if (positionCar != value)
                {
                    positionCar = value;
                    OnPropertyChanged(nameof(PositionCar));
                }
            }
        }

        public ObservableCollection<FlottaViewModelTechCell> FlottaCarousel { get; set; }

        /// <summary>
        /// One carousel page; FlottaTechTemplateSelector picks its template by position.
        /// </summary>
        public class FlottaViewModelTechCell
        {
            public int position { get; set; }
            public FlottaViewModelTech flottaVM { get; set; }
        }

        public FlottaViewModelTech(string serial, string alias, CAN_Cantiere c, int idUsr) : base(serial, alias, c, idUsr)
        {
            FlottaCarousel = new ObservableCollection<FlottaViewModelTechCell>()
            {
                new FlottaViewModelTechCell() { position = 0, flottaVM = this },
                new FlottaViewModelTechCell() { position = 1, flottaVM = this }
            };
        }
    }
}
