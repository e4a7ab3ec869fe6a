/*
 * Keeps app-wide session state in one lazily created instance reached through DataFile.Instance.
 * This state covers locations, machines, models, claims, settings and the logged user, which
 * callers read and write through public fields. Assigning the models list also rebuilds the
 * filtered customModels list.
 */
using System.Collections.Generic;
using System.Linq;
using Zennelix.Models;

namespace Zennelix
{
    public class DataFile
    {
        private static DataFile instance;
        /// <summary>
        /// Created on the first read and reused for every later read.
        /// </summary>
        public static DataFile Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataFile();
                }
                return instance;
            }
        }

        public Constants.TapsSelected selTaps;

        public List<RGL_Locations> locationsLists = new List<RGL_Locations>();

        public List<MCC_RGL_Machines> machinesLists = new List<MCC_RGL_Machines>();

        private List<MDL_Modelli> _modelliBase64Lists = new List<MDL_Modelli>();
        public List<MDL_Modelli> modelliBase64Lists
        {
            get { return _modelliBase64Lists; }
            // Recomputes customModels only when a different list reference is assigned. Adding to
            // the current list in place, or reassigning the same list, leaves customModels
            // unchanged.
            set
            {
                if (_modelliBase64Lists != value)
                {
                    _modelliBase64Lists = value;
                    // Keeps models whose macro model name equals "CUSTOM" exactly,
                    // case-sensitively, and skips entries with no macro model.
                    this.customModels = _modelliBase64Lists.Where(x => x.MCM_MacroModelli != null && x.MCM_MacroModelli.MCM_Name == "CUSTOM").ToList();
                }
            }
        }

        public List<MDL_Modelli> customModels = new List<MDL_Modelli>();

        public List<ClaimClass> listClaims = new List<ClaimClass>();

        public LOCAL_Settings settings = new LOCAL_Settings();

        public AUS_Users userLogged;


        public string BlackBoxWIFIPASSWORD;

        public bool GeoLocOn;

        public RGP_RegistrazioneParametri registrazioneParametriFrom1To500Click;

        public RGP_RegistrazioneParametri2 registrazioneParametriFrom501To700Click;
    }
}
