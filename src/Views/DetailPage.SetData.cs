/*
 * Fills the detail page's carousel with the machine's statistics cards. SetData finds the machine
 * in DataFile's list and fetches its counters, next maintenance, battery recharges and
 * per-operator interventions from the API. It then appends cards in a fixed order: use hours,
 * partial hours, disinfection times, interventions, washed surface, disinfected surface, CO2 and
 * battery state, each gated by the login claims, the commercial flag or the machine's options. It
 * also stores prossimaManutenzione, surface and kWTotali, which clickDatiUltimoIntervento passes
 * on, and it binds the carousel and hides the loading view only at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Zennelix.Calc;
using Zennelix.Models;

namespace Zennelix.Views
{
    public partial class DetailPage : GenericPage
    {
        /// <summary>
        /// Being async void, an exception thrown outside its try blocks is not returned to any
        /// caller.
        /// </summary>
        private async void SetData()
        {
            // This empty record is replaced by the lookup below; FirstOrDefault gives null when no
            // machine has that serial.
            MCC_RGL_Machines tmpMacchina = new MCC_RGL_Machines()
            {
            };
            // Machine is looked up by its Zennelix serial, and every API call below is keyed by
            // this record's MS serial converted to int.
            tmpMacchina = DataFile.Instance.machinesLists.Where(x => x.MCC_Numero_Serie_ZENNELIX == SerialNumberZennelix).FirstOrDefault();

            // Defaults used when a call fails or returns null: an empty working-time record, empty
            // MelriTra counters and no operators.
            TWT_TotalWorkingTime twt = new TWT_TotalWorkingTime();
            ContatoriMelriTra contatoriMelriTra = new ContatoriMelriTra();
            List<tmpPercentange> listUserInterventi = new List<tmpPercentange>();
            // The five calls run one after another; if one throws, the ones after it are skipped
            // and their values keep the defaults above or the fields' earlier values.
            try
            {
                twt = await API.Instance.GetMachinesCounters(Convert.ToInt32(tmpMacchina.MCC_Numero_Serie_MS));
                // ?? keeps the empty counters when the endpoint returns null; twt has no such
                // fallback here and is checked after the try.
                contatoriMelriTra = await API.Instance.GetMachinesCountersMelritra(Convert.ToInt32(tmpMacchina.MCC_Numero_Serie_MS)) ?? contatoriMelriTra;
                prossimaManutenzione = await API.Instance.GetMachinesNextMainteinance(Convert.ToInt32(tmpMacchina.MCC_Numero_Serie_MS));
                caricaBatteriaList = await API.Instance.GetBatteryRecharges(Convert.ToInt32(tmpMacchina.MCC_Numero_Serie_MS)) ?? caricaBatteriaList;
                listUserInterventi = await API.Instance.GetInterventionsUserInt(Convert.ToInt32(tmpMacchina.MCC_Numero_Serie_MS)) ?? listUserInterventi;
            }
            catch (Exception ex)
            {
                // The error is shown with the exception's message, and the page goes on building
                // its cards from whatever was loaded.
                await DisplayAlert(
                   LOC_Localizations.getLabel("attenzioneString"),
                   LOC_Localizations.getLabel("erroreDiRete") + " " + ex.Message,
                   LOC_Localizations.getLabel("OK")
                   );
            }

            if (twt == null)
            {
                twt = new TWT_TotalWorkingTime();
            }

            // With no next-maintenance date the label shows "-"; otherwise it uses the "d"
            // short-date pattern of the chosen language, for example dd/MM/yyyy for "it".
            if (prossimaManutenzione != null)
            {
                prossimaManutenzioneDateTrue.Text = prossimaManutenzione.Value.ToString("d", new CultureInfo(DataFile.Instance.settings.Language));
            }
            else
            {
                prossimaManutenzioneDateTrue.Text = "-";
            }


            // The claim is read with .value directly, and bool.Parse accepts "true" or "false" in
            // any letter case; it decides the whole block of hour and disinfection cards.
            if (bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardTempoDiUtilizzo").FirstOrDefault().value))
            {
                // Total hours are the whole TotalHours plus the TimeSpan's minutes: 125 h 7 min
                // gives "125" + ":07" + " h:m" = "125:07 h:m", so days are folded into the hour
                // count.
                CustomCellValue tmp = new CustomCellValue()
                {
                    Immagine = "clock.png",
                    Descrizione = LOC_Localizations.getLabel("oreUtilizzo"),
                    Valore = (int)twt.timeMotoreTrazione.TotalHours + twt.timeMotoreTrazione.ToString("\\:mm") + " h:m",
                };
                // MDL_Brusher above 0 picks the sweeping and suction labels, otherwise washing and
                // drying; if anything in this block throws, the card is still added with only its
                // main value.
                try
                {
                    tmp.Testo1 = ((this.modello.MDL_Brusher > 0) ? LOC_Localizations.getLabel("oreTotaliSpazzamento") : LOC_Localizations.getLabel("oreTotaliLavaggio"));
                    // The sub-values use the same hours:minutes format without the " h:m" suffix.
                    tmp.Valore1 = (int)twt.timeMotoreSpazzola.TotalHours + twt.timeMotoreSpazzola.ToString("\\:mm");
                    tmp.Testo2 = ((this.modello.MDL_Brusher > 0) ? LOC_Localizations.getLabel("oreTotaliAspirazione") : LOC_Localizations.getLabel("oreTotaliAsciugatura"));
                    tmp.Valore2 = (int)twt.timeMotoreAspirazione.TotalHours + twt.timeMotoreAspirazione.ToString("\\:mm");
                }
                catch { }

                tmp.StackLayout = false;
                // IsNotFirst false marks the hours card, the first one SetData adds, as the start
                // of the carousel.
                tmp.IsNotFirst = false;
                this.myCarousel.Add(tmp);

                // Partial counters are shown exactly as the MelriTra endpoint sends them, with no
                // h:m formatting.
                var tmp3 = new CustomCellValue()
                {
                    Immagine = "clock.png",
                    Descrizione = LOC_Localizations.getLabel("PartialHourOfUse"),
                    Valore = contatoriMelriTra.ContatoreTrazione,
                };
                try
                {
                    // The same MDL_Brusher test chooses between the sweeping and the washing
                    // labels for the partial counters.
                    tmp3.Testo1 = ((this.modello.MDL_Brusher > 0) ? LOC_Localizations.getLabel("PartialSweepingHours") : LOC_Localizations.getLabel("PartialWashingHours"));
                    tmp3.Valore1 = contatoriMelriTra.ContatoreSpazzole;
                    tmp3.Testo2 = ((this.modello.MDL_Brusher > 0) ? LOC_Localizations.getLabel("PartialAspirationHours") : LOC_Localizations.getLabel("PartialDryingHours"));
                    tmp3.Valore2 = contatoriMelriTra.ContatoreAspirazione;
                }
                catch { }
                tmp3.StackLayout = false;
                this.myCarousel.Add(tmp3);

                // Disinfection cards appear when the machine has the disinfector kit or its model
                // is a sanitizer; a null modello counts as no sanitizer through ?. and == true.
                if (tmpMacchina.MCC_KitDisinfector || this.modello?.MDL_Sanitizer == true)
                {
                    var tmp2 = new CustomCellValue()
                    {
                        Immagine = "disinfezione.png",
                        Descrizione = LOC_Localizations.getLabel("tempoDisinfezione"),
                        Valore = (int)twt.timeDisinfezione.TotalHours + twt.timeDisinfezione.ToString("\\:mm") + " h:m",
                    };
                    try
                    {
                        // Wall and floor disinfection times are the card's two sub-values, in the
                        // same format as the hours card.
                        tmp2.Testo1 = LOC_Localizations.getLabel("tempoDisinfezionePareti");
                        tmp2.Valore1 = (int)twt.timeDisinfezionePareti.TotalHours + twt.timeDisinfezionePareti.ToString("\\:mm");
                        tmp2.Testo2 = LOC_Localizations.getLabel("tempoDisinfezionePavimento");
                        tmp2.Valore2 = (int)twt.timeDisinfezionePavimento.TotalHours + twt.timeDisinfezionePavimento.ToString("\\:mm");
                    }
                    catch { }
                    tmp2.StackLayout = false;
                    this.myCarousel.Add(tmp2);

                    // The combined washing-and-disinfection card follows with the same layout and
                    // format.
                    var tmp4 = new CustomCellValue()
                    {
                        Immagine = "lavasciuga_disinfezione.png",
                        Descrizione = LOC_Localizations.getLabel("tempoLavasciugaDisinfezione"),
                        Valore = (int)twt.timeLavaggioDisinfezione.TotalHours + twt.timeLavaggioDisinfezione.ToString("\\:mm") + " h:m",
                    };
                    try
                    {
                        tmp4.Testo1 = LOC_Localizations.getLabel("tempoLavasciugaDisinfezionePareti");
                        tmp4.Valore1 = (int)twt.timeLavaggioDisinfezionePareti.TotalHours + twt.timeLavaggioDisinfezionePareti.ToString("\\:mm");
                        tmp4.Testo2 = LOC_Localizations.getLabel("tempoLavasciugaDisinfezionePavimento");
                        tmp4.Valore2 = (int)twt.timeLavaggioDisinfezionePavimento.TotalHours + twt.timeLavaggioDisinfezionePavimento.ToString("\\:mm");
                    }
                    catch { }
                    tmp4.StackLayout = false;
                    this.myCarousel.Add(tmp4);
                }
            }

            // sommaAH: the recharges' ampereOra values are summed, rounded to an int and divided
            // by 100 in integer arithmetic, so 1234.6 gives 1235 / 100 = 12; any failure while
            // reading the grid leaves 0. It feeds getBatteryStatus on the battery card.
            double sommaAH = 0;
            try
            {
                caricaBatteriaList.batteriaGrid = this.caricaBatteriaList.batteriaGrid;
                double intermedio = 0.00;
                for (int i = 0; i < this.caricaBatteriaList.batteriaGrid.Count(); i++)
                {
                    intermedio = intermedio + Convert.ToDouble(this.caricaBatteriaList.batteriaGrid[i].ampereOra);
                }
                sommaAH = Convert.ToInt32(intermedio) / 100;
            }
            catch
            {
                sommaAH = 0;
            }

            // numIntTot and userOrder are shared by the later cards: numIntTot divides the surface
            // averages, and userOrder fixes each operator's colour index, so an operator keeps one
            // colour on every card.
            int numIntTot = 0;
            List<int> userOrder = new List<int>();
            if (App.IsCommercial)
            {
                // The interventions card needs both the commercial app and the ShowCardInterventi
                // claim; otherwise numIntTot stays 0 and userOrder stays empty.
                if (bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardInterventi").FirstOrDefault().value))
                {
                    foreach (tmpPercentange item in listUserInterventi)
                    {
                        numIntTot += item.nInt;
                    }
                    var tmp = new CustomCellList()
                    {
                        Immagine = "machineRun.png",
                        Descrizione = LOC_Localizations.getLabel("numeroInterventiTotali"),
                        Valore = numIntTot.ToString(),
                    };
                    try
                    {
                        if (App.IsCommercial)
                        {
                            // Operator rows are added only with ShowCardChiavi, so userOrder is
                            // filled only then.
                            if (bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardChiavi").FirstOrDefault().value))
                            {
                                int index = 0;
                                // Operators are sorted by percentage, highest first, and colours
                                // are taken in turn from Constants.operatorColors, wrapping with
                                // the modulo: with four colours, the fifth operator gets the
                                // first.
                                foreach (var item in listUserInterventi.OrderByDescending(x => x.percentage))
                                {
                                    UserIntCell cell = new UserIntCell()
                                    {
                                        ColorRandom = Constants.operatorColors[index % Constants.operatorColors.Length],
                                        Testo = item.cardReader.ToString(),
                                        Percentuale = (double.IsNaN(item.percentage)) ? 0 : item.percentage,
                                        Valore = item.nInt.ToString(),
                                    };
                                    // The text is the number as ToString writes it plus " %", so
                                    // 37.5 becomes "37.5 %", with the current culture's decimal
                                    // separator.
                                    cell.PercentualeString = cell.Percentuale + " %";
                                    tmp.ListUserInt.Add(cell);
                                    userOrder.Add(item.cardReader);
                                    index++;
                                }
                            }
                        }
                    }
                    catch { }

                    // The card is added even when the operator loop threw, with whatever rows were
                    // added before.
                    tmp.StackLayout = true;
                    this.myCarousel.Add(tmp);
                }
            }

            double averageSurface = 0;

            try
            {
                // surface is the sum of every operator's surface from the API; on failure the map
                // is emptied and surface is 0. surface goes to the last-intervention page, and
                // userSurface is consumed by the loops below.
                this.userSurface = await API.Instance.GetMachinesUserSurface(Convert.ToInt32(tmpMacchina.MCC_Numero_Serie_MS));
                surface = 0;
                foreach (int idCard in this.userSurface.Keys)
                {
                    surface += this.userSurface[idCard];
                }
            }
            catch
            {
                this.userSurface = new Dictionary<int, double>();
                surface = 0;
            }

            // The commercial app shows a list card with the total and each operator's share; the
            // other app shows a two-value card with the total and the average.
            if (App.IsCommercial)
            {
                CustomCellList tmpaa = new CustomCellList()
                {
                    Immagine = "superficie.png",
                    Descrizione = LOC_Localizations.getLabel("superficieTotaleString"),
                    Header =
                    {
                        Testo = LOC_Localizations.getLabel("mediaPerInterventoString"),
                    }
                };

                // unitaDiMisura true shows square metres; false multiplies by
                // Constants.EnumUnitaDiMisura.SqFeet and shows ft².
                if (DataFile.Instance.settings.unitaDiMisura)
                {
                    // The average divides by the intervention count: 120 m² over 8 interventions
                    // gives 15 m². With 0 interventions the result is Infinity, or NaN when the
                    // surface is also 0, and the header shows "-". The total is rounded to a whole
                    // number.
                    averageSurface = Math.Round(surface / numIntTot, 2);
                    tmpaa.Valore = Math.Round(surface) + " m²";
                    tmpaa.Header.Valore = (double.IsInfinity(averageSurface) || double.IsNaN(averageSurface)) ? "-" : averageSurface.ToString() + " m²";
                }
                else
                {
                    averageSurface = Math.Round(surface / numIntTot * Constants.EnumUnitaDiMisura.SqFeet, 2);

                    tmpaa.Valore = Math.Round(surface * Constants.EnumUnitaDiMisura.SqFeet) + " ft²";
                    tmpaa.Header.Valore = (double.IsInfinity(averageSurface) || double.IsNaN(averageSurface)) ? "-" : averageSurface.ToString() + " ft²";


                }

                // Operators from the interventions card come first, in the same order and with the
                // same colour index. Each is removed from userSurface once shown, so the next loop
                // sees only the others and the field is left holding only those.
                foreach (var idUser in userOrder)
                {
                    if (this.userSurface.Keys.Contains(idUser))
                    {
                        // Each share is its surface over the total: 30 and 10 out of 40 give 75
                        // and 25. An entry of 0 with a total of 0 gives NaN, which is handled
                        // below.
                        UserIntCell tmpCell = new UserIntCell()
                        {
                            ColorRandom = Constants.operatorColors[userOrder.IndexOf(idUser) % Constants.operatorColors.Length],
                            Testo = idUser.ToString(),
                            Percentuale = Math.Round(this.userSurface[idUser] / surface * 100, 1),
                            Valore = this.userSurface[idUser].ToString()
                        };
                        if (DataFile.Instance.settings.unitaDiMisura)
                        {
                            tmpCell.Valore = (double.IsInfinity(this.userSurface[idUser]) || double.IsNaN(this.userSurface[idUser])) ? "-" : Math.Round(this.userSurface[idUser], 2) + " m²";
                        }
                        else
                        {
                            tmpCell.Valore = (double.IsInfinity(this.userSurface[idUser]) || double.IsNaN(this.userSurface[idUser])) ? "-" : Math.Round(this.userSurface[idUser] * Constants.EnumUnitaDiMisura.SqFeet, 2) + " ft²";
                        }

                        if (double.IsNaN(tmpCell.Percentuale))
                        {
                            tmpCell.Percentuale = 0;
                            tmpCell.PercentualeString = "-";
                        }
                        else
                        {
                            tmpCell.PercentualeString = tmpCell.Percentuale.ToString() + " %";
                        }
                        // Without ShowCardChiavi the card keeps only its total and average, yet
                        // operators are still removed from the map.
                        if (bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardChiavi").FirstOrDefault().value))
                        {
                            tmpaa.ListUserInt.Add(tmpCell);
                        }
                        this.userSurface.Remove(idUser);
                    }
                }

                // Operators with a surface but no interventions row take the next colour index,
                // userOrder.Count, and are appended to userOrder, so the disinfected-surface card
                // gives them the same colour.
                foreach (var idUser in this.userSurface.Keys)
                {
                    UserIntCell tmpCell = new UserIntCell()
                    {
                        ColorRandom = Constants.operatorColors[userOrder.Count() % Constants.operatorColors.Length],
                        Testo = idUser.ToString(),
                        Percentuale = Math.Round(this.userSurface[idUser] / surface * 100, 1)
                    };
                    userOrder.Add(idUser);
                    tmpCell.Valore = this.userSurface[idUser].ToString();
                    if (DataFile.Instance.settings.unitaDiMisura)
                    {
                        tmpCell.Valore = (double.IsInfinity(this.userSurface[idUser]) || double.IsNaN(this.userSurface[idUser])) ? "-" : Math.Round(this.userSurface[idUser], 2) + " m²";
                    }
                    else
                    {
                        tmpCell.Valore = (double.IsInfinity(this.userSurface[idUser]) || double.IsNaN(this.userSurface[idUser])) ? "-" : Math.Round(this.userSurface[idUser] * Constants.EnumUnitaDiMisura.SqFeet, 2) + " ft²";
                    }

                    if (double.IsNaN(tmpCell.Percentuale))
                    {
                        tmpCell.Percentuale = 0;
                        tmpCell.PercentualeString = "-";
                    }
                    else
                    {
                        tmpCell.PercentualeString = tmpCell.Percentuale.ToString() + " %";
                    }
                    if (bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardChiavi").FirstOrDefault().value))
                    {
                        tmpaa.ListUserInt.Add(tmpCell);
                    }
                }

                // The list card is added only with ShowCardSuperficieLavata; without it the
                // commercial app shows no washed-surface card.
                if (bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardSuperficieLavata").FirstOrDefault().value))
                {
                    this.myCarousel.Add(tmpaa);
                    tmpaa.StackLayout = true;
                }
            }
            else
            {
                // Outside the commercial app the total keeps two decimals (one in ft²), and the
                // average goes in the card's first sub-value.
                var tmpa = new CustomCellValue()
                {
                    Immagine = "superficie.png",
                    Descrizione = LOC_Localizations.getLabel("superficieTotaleString"),
                    Testo1 = LOC_Localizations.getLabel("mediaPerInterventoString"),


                };
                if (DataFile.Instance.settings.unitaDiMisura)
                {
                    averageSurface = Math.Round(surface / numIntTot, 2);
                    tmpa.Valore = Math.Round(surface, 2) + " m²";
                    tmpa.Valore1 = (double.IsInfinity(averageSurface) || double.IsNaN(averageSurface)) ? "-" : averageSurface.ToString() + " m²";
                }
                else
                {
                    averageSurface = Math.Round(surface / numIntTot * Constants.EnumUnitaDiMisura.SqFeet, 2);
                    tmpa.Valore = Math.Round(surface * Constants.EnumUnitaDiMisura.SqFeet, 1) + " ft²";
                    tmpa.Valore1 = (double.IsInfinity(averageSurface) || double.IsNaN(averageSurface)) ? "-" : Math.Round(surface / numIntTot * Constants.EnumUnitaDiMisura.SqFeet, 2) + " ft²";

                }
                tmpa.StackLayout = false;
                this.myCarousel.Add(tmpa);
            }

            // The disinfected-surface card repeats the washed-surface card with the disinfection
            // map and total, under the same kit or sanitizer condition as the disinfection time
            // cards.
            if (tmpMacchina.MCC_KitDisinfector || this.modello?.MDL_Sanitizer == true)
            {
                try
                {
                    // On failure the map is empty and the total is 0.
                    this.userSurfaceDisinfection = await API.Instance.GetMachinesUserSurfaceDisinfection(Convert.ToInt32(tmpMacchina.MCC_Numero_Serie_MS));
                    this.surfaceDisinfected = 0;
                    foreach (int idCard in this.userSurfaceDisinfection.Keys)
                    {
                        this.surfaceDisinfected += this.userSurfaceDisinfection[idCard];
                    }
                }
                catch
                {
                    this.userSurfaceDisinfection = new Dictionary<int, double>();
                    this.surfaceDisinfected = 0;
                }

                if (App.IsCommercial)
                {
                    CustomCellList tmpaa = new CustomCellList()
                    {
                        Immagine = "superficie_disinfettata.png",
                        Descrizione = LOC_Localizations.getLabel("superficieTotaleDisinfettata"),
                        Header =
                        {
                            Testo = LOC_Localizations.getLabel("mediaPerInterventoString"),
                        }
                    };

                    if (DataFile.Instance.settings.unitaDiMisura)
                    {
                        // The average divides by the same intervention count as the washed-surface
                        // card.
                        averageSurface = Math.Round(surfaceDisinfected / numIntTot, 2);
                        tmpaa.Valore = Math.Round(surfaceDisinfected) + " m²";
                        tmpaa.Header.Valore = (double.IsInfinity(averageSurface) || double.IsNaN(averageSurface)) ? "-" : averageSurface.ToString() + " m²";
                    }
                    else
                    {
                        averageSurface = Math.Round(surfaceDisinfected / numIntTot * Constants.EnumUnitaDiMisura.SqFeet, 2);
                        tmpaa.Valore = Math.Round(surfaceDisinfected * Constants.EnumUnitaDiMisura.SqFeet) + " ft²"; ;
                        tmpaa.Header.Valore = (double.IsInfinity(averageSurface) || double.IsNaN(averageSurface)) ? "-" : averageSurface.ToString() + " ft²";

                    }

                    // userOrder now also holds the operators appended by the washed-surface loop,
                    // so each operator keeps the colour it had on the earlier cards.
                    foreach (var idUser in userOrder)
                    {
                        if (this.userSurfaceDisinfection.Keys.Contains(idUser))
                        {
                            UserIntCell tmpCell = new UserIntCell()
                            {
                                ColorRandom = Constants.operatorColors[userOrder.IndexOf(idUser) % Constants.operatorColors.Length],
                                Testo = idUser.ToString(),
                                Percentuale = Math.Round(this.userSurfaceDisinfection[idUser] / surfaceDisinfected * 100, 1),
                                Valore = this.userSurfaceDisinfection[idUser].ToString()
                            };
                            if (DataFile.Instance.settings.unitaDiMisura)
                            {
                                tmpCell.Valore = (double.IsInfinity(this.userSurfaceDisinfection[idUser]) || double.IsNaN(this.userSurfaceDisinfection[idUser])) ? "-" : Math.Round(this.userSurfaceDisinfection[idUser], 2) + " m²";
                            }
                            else
                            {
                                tmpCell.Valore = (double.IsInfinity(this.userSurfaceDisinfection[idUser]) || double.IsNaN(this.userSurfaceDisinfection[idUser])) ? "-" : Math.Round(this.userSurfaceDisinfection[idUser] * Constants.EnumUnitaDiMisura.SqFeet, 2) + " ft²";
                            }
                            if (double.IsNaN(tmpCell.Percentuale))
                            {
                                tmpCell.Percentuale = 0;
                                tmpCell.PercentualeString = "-";
                            }
                            else
                            {
                                tmpCell.PercentualeString = tmpCell.Percentuale.ToString() + " %";
                            }
                            if (bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardChiavi").FirstOrDefault().value))
                            {
                                tmpaa.ListUserInt.Add(tmpCell);
                            }
                            this.userSurfaceDisinfection.Remove(idUser);
                        }
                    }

                    foreach (var idUser in this.userSurfaceDisinfection.Keys)
                    {
                        UserIntCell tmpCell = new UserIntCell()
                        {
                            ColorRandom = Constants.operatorColors[userOrder.Count() % Constants.operatorColors.Length],
                            Testo = idUser.ToString(),
                            Percentuale = Math.Round(this.userSurfaceDisinfection[idUser] / surfaceDisinfected * 100, 1)
                        };
                        userOrder.Add(idUser);
                        tmpCell.Valore = this.userSurfaceDisinfection[idUser].ToString();
                        if (DataFile.Instance.settings.unitaDiMisura)
                        {
                            tmpCell.Valore = (double.IsInfinity(this.userSurfaceDisinfection[idUser]) || double.IsNaN(this.userSurfaceDisinfection[idUser])) ? "-" : Math.Round(this.userSurfaceDisinfection[idUser], 2) + " m²";
                        }
                        else
                        {
                            tmpCell.Valore = (double.IsInfinity(this.userSurfaceDisinfection[idUser]) || double.IsNaN(this.userSurfaceDisinfection[idUser])) ? "-" : Math.Round(this.userSurfaceDisinfection[idUser] * Constants.EnumUnitaDiMisura.SqFeet, 2) + " ft²";
                        }
                        if (double.IsNaN(tmpCell.Percentuale))
                        {
                            tmpCell.Percentuale = 0;
                            tmpCell.PercentualeString = "-";
                        }
                        else
                        {
                            tmpCell.PercentualeString = tmpCell.Percentuale.ToString() + " %";
                        }
                        if (bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardChiavi").FirstOrDefault().value))
                        {
                            tmpaa.ListUserInt.Add(tmpCell);
                        }
                    }
                    // This card is gated by the same ShowCardSuperficieLavata claim as the
                    // washed-surface card.
                    if (bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardSuperficieLavata").FirstOrDefault().value))
                    {
                        this.myCarousel.Add(tmpaa);
                        tmpaa.StackLayout = true;
                    }
                }
                else
                {
                    // Outside the commercial app this is a two-value card, as for the washed
                    // surface.
                    var tmpb = new CustomCellValue()
                    {
                        Immagine = "superficie_disinfettata.png",
                        Descrizione = LOC_Localizations.getLabel("superficieTotaleDisinfettata"),
                        Testo1 = LOC_Localizations.getLabel("mediaPerInterventoString"),
                    };
                    if (DataFile.Instance.settings.unitaDiMisura)
                    {
                        averageSurface = Math.Round(surfaceDisinfected / numIntTot, 2);
                        tmpb.Valore = Math.Round(surfaceDisinfected, 2) + " m²";
                        tmpb.Valore1 = (double.IsInfinity(averageSurface) || double.IsNaN(averageSurface)) ? "-" : averageSurface.ToString() + " m²";
                    }
                    else
                    {
                        averageSurface = Math.Round(surfaceDisinfected / numIntTot * Constants.EnumUnitaDiMisura.SqFeet, 2);
                        tmpb.Valore = Math.Round(surfaceDisinfected * Constants.EnumUnitaDiMisura.SqFeet, 1) + " ft²";
                        tmpb.Valore1 = (double.IsInfinity(averageSurface) || double.IsNaN(averageSurface)) ? "-" : averageSurface.ToString() + " ft²";
                    }
                    tmpb.StackLayout = false;
                    this.myCarousel.Add(tmpb);
                }
            }

            if (App.IsCommercial)
            {
                // Total kWh. On failure it is NaN, so the CO2 figures here and on the last
                // intervention page show "-".
                try
                {
                    kWTotali = await API.Instance.GetMachinesTotalKw(Convert.ToInt32(tmpMacchina.MCC_Numero_Serie_MS));
                }
                catch
                {
                    kWTotali = double.NaN;
                }

                // This claim is compared with the exact string "true", so a value such as "True",
                // which bool.Parse accepts above, hides the card.
                if (DataFile.Instance.listClaims.Where(x => x.type == "ShowCardCO2").FirstOrDefault().value == "true")
                {
                    double co2Prodotta = 0;
                    try
                    {
                        // Produced CO2 is the total kWh times the machine's CO2 coefficient; a NaN
                        // kWh carries through and is shown as "-".
                        co2Prodotta = kWTotali * tmpMacchina.CoefficienteCO2;
                    }
                    catch
                    {
                        co2Prodotta = 0;
                    }
                    double co2Stimata = 0;
                    // The estimate comes from GenericCalc, using the model, the washed surface and
                    // the same coefficient.
                    co2Stimata = GenericCalc.getC02Stimata(this.modello, surface, tmpMacchina.CoefficienteCO2);

                    // Relative difference of produced from estimated: produced 800 and estimated
                    // 1000 give -20, and produced 1200 gives +20; an estimate of 0 gives Infinity
                    // or NaN.
                    double percentualeCO2Risparmiata = 100 * (co2Prodotta - co2Stimata) / co2Stimata;

                    string tmpPercentauleCO2 = string.Empty;
                    if (double.IsInfinity(percentualeCO2Risparmiata) || double.IsNaN(percentualeCO2Risparmiata))
                    {
                        percentualeCO2Risparmiata = 0;
                        tmpPercentauleCO2 = "-";

                    }
                    else
                    {
                        // Only the magnitude is shown, rounded to one decimal; the sign is carried
                        // by the label and the colour set below.
                        tmpPercentauleCO2 = Math.Round(Math.Abs(percentualeCO2Risparmiata), 1).ToString();
                    }

                    CustomCellValue tmp = new CustomCellValue()
                    {
                        Immagine = "coDue.png",
                        Testo1 = LOC_Localizations.getLabel("codueStimata"),
                        Valore1 = (double.IsInfinity(co2Stimata) || double.IsNaN(co2Stimata)) ? "-" : (DataFile.Instance.settings.unitaDiMisura ? Math.Round(co2Stimata / 1000, 2) + " Kg" : Math.Round(co2Stimata / 1000 * Constants.EnumUnitaDiMisura.Libbre, 2) + " lb"),
                        Testo2 = LOC_Localizations.getLabel("codueProdotta"),
                        Valore2 = (double.IsInfinity(co2Prodotta) || double.IsNaN(co2Prodotta)) ? "-" : (DataFile.Instance.settings.unitaDiMisura ? Math.Round(co2Prodotta / 1000, 2) + " Kg" : Math.Round(co2Prodotta / 1000 * Constants.EnumUnitaDiMisura.Libbre, 2) + " lb"),
                        Descrizione = LOC_Localizations.getLabel("co2risparmiata"),
                    };
                    // By now tmpPercentauleCO2 holds "-" or a number. Zero or below keeps the
                    // saved label in green, and above zero switches to the excess label in red.
                    // -20 gives a saved "20 %", +20 gives "20 %" in excess, and an unusable value,
                    // set to 0 above, gives "- %" in green.
                    if (tmpPercentauleCO2 != string.Empty)
                    {
                        if (percentualeCO2Risparmiata <= 0)
                        {
                            tmp.ColorFont = "#5BE565";
                        }
                        else
                        {
                            tmp.Descrizione = LOC_Localizations.getLabel("co2ineccesso");
                            tmp.ColorFont = "#E9574F";
                        }
                        tmp.Valore = tmpPercentauleCO2 + " %";
                    }
                    else
                    {
                        tmp.Valore = "-";
                    }
                    tmp.StackLayout = false;
                    this.myCarousel.Add(tmp);
                }
            }

            // This claim uses the same exact "true" comparison as the CO2 claim.
            if (DataFile.Instance.listClaims.Where(x => x.type == "ShowCardParcoBatterie").FirstOrDefault().value == "true")
            {
                string chargesHealtd = string.Empty;
                string emoticon = string.Empty;
                var tmpa = new CustomCellValue()
                {
                    Descrizione = LOC_Localizations.getLabel("statoDellaBatteriaString"),
                };

                // Without estimated battery cycles (null or 0) or a C5 capacity there is no health
                // figure: the card shows "-" and its value is shifted left.
                if (tmpMacchina.MCC_Cicli_Stimati_Batteria == null || tmpMacchina.MCC_Cicli_Stimati_Batteria == 0 || tmpMacchina.MCC_Battery_Capacity_C5 == null)
                {
                    tmpa.Margine = new Thickness(-40, 0, 0, 0);
                    chargesHealtd = "-";

                }
                else
                {
                    try
                    {
                        double partialCharge = Convert.ToDouble(this.caricaBatteriaList.ricaricheTotali);
                        double fullCharge = Convert.ToDouble(this.caricaBatteriaList.ricaricheComplete);
                        // getBatteryStatus works from the total and complete recharges, the
                        // estimated cycles, sommaAH and the C5 capacity; its result is turned into
                        // a string and parsed back for the bands below.
                        chargesHealtd = GenericCalc.getBatteryStatus(partialCharge, fullCharge, (double)tmpMacchina.MCC_Cicli_Stimati_Batteria, sommaAH, (double)tmpMacchina.MCC_Battery_Capacity_C5).ToString();

                        // Bands: up to 20 is red, above 20 up to 42 orange, above 42 up to 100
                        // green, so 30 gives orange. A value above 100, or NaN, matches no band
                        // and leaves no icon.
                        if (Convert.ToDouble(chargesHealtd) <= 4)
                        {
                            emoticon = "red.png";
                        }
                        if (Convert.ToDouble(chargesHealtd) > 4 && Convert.ToDouble(chargesHealtd) <= 20)
                        {
                            emoticon = "red.png";
                        }
                        if (Convert.ToDouble(chargesHealtd) > 20 && Convert.ToDouble(chargesHealtd) <= 42)
                        {
                            emoticon = "orange.png";
                        }
                        if (Convert.ToDouble(chargesHealtd) > 42 && Convert.ToDouble(chargesHealtd) <= 100)
                        {
                            emoticon = "green.png";
                        }
                    }
                    catch
                    {
                    }
                }

                // A "-" is shown as text; otherwise the icon takes the place of the text. If the
                // calculation threw, chargesHealtd and emoticon are still empty, so this branch
                // gives neither text nor icon.
                if (chargesHealtd == "-")
                {
                    tmpa.Valore = chargesHealtd;
                    tmpa.ImmagineBatteriaEmoticon = string.Empty;
                }
                else
                {
                    tmpa.Valore = string.Empty;
                    tmpa.ImmagineBatteriaEmoticon = emoticon;
                    tmpa.MargineImmagine = new Thickness(0, 30, 0, 0);
                    tmpa.Margine = new Thickness(-5, 0, 0, 10);
                }

                tmpa.Testo1 = LOC_Localizations.getLabel("ricaricheTotali");
                // The recharge counts are shown whatever the health result.
                tmpa.Valore1 = this.caricaBatteriaList.ricaricheTotali.ToString();
                tmpa.Testo2 = LOC_Localizations.getLabel("ricaricheComplete");
                tmpa.Valore2 = this.caricaBatteriaList.ricaricheComplete.ToString();

                tmpa.StackLayout = false;
                // IsNotLast false marks the battery card as the end of the carousel.
                tmpa.IsNotLast = false;
                this.myCarousel.Add(tmpa);
            }

            // The carousel is bound only once every card has been added.
            this.carouselView.ItemsSource = this.myCarousel;

            // Hiding the loading view is what lets clickDatiUltimoIntervento open the
            // last-intervention page instead of showing the warning.
            this.loading.IsVisible = false;
        }
    }
}
