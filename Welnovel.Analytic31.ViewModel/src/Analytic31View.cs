/*
 * Runs the calculation-of-averages mode: the user picks a set of chromatograms, a background
 * worker loads them into a special package, recalculates them, and can report on or save them. The
 * flow is: ShowMiddleExecute or ChangeCalcMiddleExecute queues a SpecialModeLoadParam, and
 * BackgroundSpecialModeFinished installs the loaded chromatograms. The recalculation and report
 * commands queue a CalcMiddleRecalc handled by BackgroundCalcMiddleRecalc through BackgroudRecalc,
 * and SaveMiddleExecute queues a SaveCalcMiddle handled by BackgroundSaveCalcMiddle. Shared state
 * is _saveChromList, the ids waiting to be saved and filled by AddToMiddleSave, plus
 * _calcMiddleDic, the saved groupings persisted through ProjectStorage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml.XPath;
using Analytic31ConsoleView;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.NIST;
using Welnovel.Analytic31.UserControls;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Analytic31.WorkThreads;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Converter.ChromatogramOpener;
using Welnovel.CommonSettingsLibrary;
using Welnovel.Globals.GlobalCollection;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.SmartReport.Process;
using Welnovel.Converter.Logger;
using Welnovel.UI.Chart3D;

using Welnovel.Analytic31.CommonClasses.CalcMiddle;
using Welnovel.Analytic31.UserControls.Controls.CalcMiddleControls;

using Path = System.IO.Path;

namespace Welnovel.Analytic31.ViewModel
{
    #region Middle
    public partial class Analytic31View
    {
        #region Middle
        /// <summary>
        /// The view types shown while in this mode, passed to EnterSpecialMode together with
        /// ViewType.ResultMiddle. The array is static, so every instance shares the same one.
        /// </summary>
        internal static Welnovel.Analytic31.CommonClasses.ViewType[] MiddleViewTypes
        {
            get
            {
                // The array is built on first access and cached in _middleViewTypes, so later
                // reads return the same instance.
                if (_middleViewTypes == null)
                {
                    _middleViewTypes = new Welnovel.Analytic31.CommonClasses.ViewType[]
					{
						Welnovel.Analytic31.CommonClasses.ViewType.Information,
						Welnovel.Analytic31.CommonClasses.ViewType.Identification,
						Welnovel.Analytic31.CommonClasses.ViewType.NistResult,
						Welnovel.Analytic31.CommonClasses.ViewType.FReportResult
					};
                }
                return _middleViewTypes;
            }
        }
        #endregion
        #region Middle
        /// <summary>
        /// Completion handler for a special-mode load. It switches the view into averaging or
        /// graduation mode, or leaves special mode on failure. It then merges the loaded
        /// chromatograms into the package and hands the package, or null on failure, to
        /// SetSpecialPackage.
        /// </summary>
        private void BackgroundSpecialModeFinished(
            SpecialModeLoadParam gradParam,
            bool isSucces
            )
        {
            // While this flag is set, the parameterless AddToMiddleSave returns early, so
            // installing the loaded chromatograms does not mark them as needing to be saved. The
            // finally block clears it even if something below throws.
            this._isSpecialModeInit = true;
            try
            {
                if (isSucces)
                {
                    // IsCalcMiddle selects the mode. Setting IsMiddleMode to true from false also
                    // starts a fresh, empty save list.
                    if (gradParam.IsCalcMiddle)
                    {
                        this.IsMiddleMode = true;
                    } //if (gradParam.IsCalcMiddle) {
                    else
                    {
                        this.IsGraduationMode = true;
                    } //} else {
                } //if(isSucces){
                else
                {
                    this.LeaveSpecialMode();
                } //} else {

                // On failure the package is forced to null, so the merge below is skipped and
                // SetSpecialPackage receives null.
                Welnovel.Chromatogram.Model.ChromatogramPackage
                    package = isSucces
                    ? gradParam.Package
                    : null;
                List<Welnovel.Chromatogram.Model.Chromatogram>
                    loadedChromatograms = gradParam.LoadedChromatograms;
                if (package != null)
                {
                    // In averaging mode every loaded chromatogram joins the package's collection,
                    // and BlockCollectionChanged stays set for the whole batch of adds.
                    if (gradParam.IsCalcMiddle)
                    {
                        package.Chromatograms.BlockCollectionChanged = true;
                        foreach (Welnovel.Chromatogram.Model.Chromatogram
                            chrom in loadedChromatograms)
                        {
                            package.AddToCollection(
                                chrom
                                , true
                                ); //package.AddToCollection(chrom, true);
                        } //foreach(Chromatogram chrom in loadedChromatograms) {
                        package.Chromatograms.BlockCollectionChanged = false;
                    }
                    else
                    {
                        // In graduation mode each loaded chromatogram is marked Calibration. The
                        // first one replaces the main chromatogram only if the main one is not yet
                        // a calibration. For example, with loaded [A, B, C] and a non-calibration
                        // main, A becomes the main and B and C are added to the collection. If the
                        // main is already a calibration, all three are added.
                        foreach (Welnovel.Chromatogram.Model.Chromatogram
                            chrom in loadedChromatograms)
                        {
                            chrom.Purpose =
                                Welnovel.Chromatogram.Model.ChromatogramPurpose.Calibration;
                            // After the first replacement the main chromatogram's Purpose is
                            // Calibration, so this branch is taken at most once per call.
                            if (package.Chromatogram.Purpose
                                != Welnovel.Chromatogram.Model
                                    .ChromatogramPurpose.Calibration
                                )
                            {
                                package.Chromatogram = chrom;
                            } //if (package.Chromatogram.Purpose != ChromatogramPurpose.Calibration) {
                            else
                            {
                                package.AddToCollection(chrom, true);
                            } //} else {
                        } //foreach(Chromatogram chrom in loadedChromatograms) {
                    } //} else {
                    package.ForgetLink(true);
                }

                // Runs on both paths, so a failed load installs a null package.
                this.SetSpecialPackage(package);
            }
            finally
            {
                // Cleared here rather than after the try block so a failing merge cannot leave
                // AddToMiddleSave disabled.
                this._isSpecialModeInit = false;
            }
        }
        #endregion
        #region Middle
        /// <summary>
        /// Copies the main chromatogram's processing setup onto every chromatogram in the package's
        /// collection. This covers the process list, the calibration, identification, integration
        /// and quantitation settings, and the markers of each integrable channel.
        /// </summary>
        private void BackgroudFillProcess(
            Welnovel.Chromatogram.Model.ChromatogramPackage chromPackage
            )
        {
            Welnovel.Analytic31.CommonClasses.UI.GuiUtils.Invoke(
                delegate()
                {
                }
                ); //GuiUtils.Invoke(delegate {
            Welnovel.Chromatogram.Model.Chromatogram chrom =
                chromPackage.Chromatogram;
            // Ensuring the default process first means the copies made below already contain it.
            chrom.Processes.EnsureDefaultProcess();
            foreach (Welnovel.Chromatogram.Model.Chromatogram
                graduation in chromPackage.Chromatograms)
            {
                // Each assignment takes a DeepClone result rather than the main chromatogram's own
                // object.
                graduation.Processes
                    = chrom.Processes.DeepClone<Welnovel.Chromatogram.Model.Processes>(
                        );
                graduation.ProcessCalibration =
                    chrom.ProcessCalibration
                        .DeepClone<
                            Welnovel.Chromatogram.Model.ProcessCalibration>(
                            );
                graduation.ProcessIdentification =
                    chrom.ProcessIdentification
                        .DeepClone<
                            Welnovel.Chromatogram.Model.ProcessIdentification>(
                            );
                graduation.ProcessIntegration =
                    chrom.ProcessIntegration
                        .DeepClone<
                            Welnovel.Chromatogram.Model.ProcessIntegration>(
                            );
                graduation.ProcessQuantitation =
                    chrom.ProcessQuantitation
                        .DeepClone<
                            Welnovel.Chromatogram.Model.ProcessQuantitation>(
                            );
                // Markers are copied only for integrable channels of the main chromatogram,
                // matched by channel name in the target chromatogram.
                foreach (Welnovel.Chromatogram.Model.Channel
                    channel in chrom.Channels.Where(
                    delegate(Welnovel.Chromatogram.Model.Channel a)
                    {
                        return a.IsIntegrable;
                    }
                    ) //chrom.Channels.Where(delegate(Welnovel.Chromatogram.Model.Channel a){return a.IsIntegrable;})
                    )
                {
                    Welnovel.Chromatogram.Model.Channel
                        grCh =
                        graduation.Channels.FirstOrDefault(
                            delegate(Welnovel.Chromatogram.Model.Channel a)
                            {
                                return a.Name == channel.Name;
                            }
                            ); //graduation.Channels.FirstOrDefault(delegate(Welnovel.Chromatogram.Model.Channel a){return a.Name == channel.Name;});
                    // A target chromatogram with no channel of that name keeps its own markers. If
                    // names repeat, FirstOrDefault picks the first match.
                    if (grCh != null)
                    {
                        grCh.Markers = channel.Markers
                            .DeepClone<Welnovel.Chromatogram.Model.Markers>(
                            );
                    } //if(null != grCh){
                } //foreach (Welnovel.Chromatogram.Model.Channel channel in ){
            } //foreach(Welnovel.Chromatogram.Model.Chromatogram graduation in chromPackage.Chromatograms) {
        }
        #endregion
        #region Middle
        /// <summary>
        /// Recalculates each chromatogram of the package in turn, replacing chromPackage through
        /// the ref parameter with each calculation's result package. The caller therefore receives
        /// the last result, or the latest one if cancel() stops the loop early. An empty package
        /// leaves chromPackage unchanged.
        /// </summary>
        private void BackgroudRecalc(
            ref Welnovel.Chromatogram.Model.ChromatogramPackage
                chromPackage, bool isCalcMiddle, Func<bool> cancel
            )
        {
            // The collection is captured before the loop. In averaging mode it is put back into
            // the final result package, so the chromatograms the caller passed in survive the
            // recalculation.
            Welnovel.Chromatogram.Model.Chromatograms
                chromatograms = chromPackage.Chromatograms;
            // Ids are taken in reverse order of AllChromatograms, so the chromatogram listed first
            // is processed last. That last step is the one marked isFull.
            string[]
                packArray = chromPackage.AllChromatograms.Reverse()
                    .Select(
                    delegate(Welnovel.Chromatogram.Model.Chromatogram a)
                    {
                        return a.GetId();
                    }
                    ) //chromPackage.AllChromatograms.Reverse().Select(delegate(Welnovel.Chromatogram.Model.Chromatogram a){return a.GetId();})
                    .ToArray(
                    );
            Welnovel.Analytic31.DataProcess.SimpleCalculation
                calc
                = new Welnovel.Analytic31.DataProcess.SimpleCalculation(); //SimpleCalculation
            // Held as a double so i / count below is a fractional division. With 4 ids the
            // progress goes 0, 0.25, 0.5, 0.75.
            double
                count
                = packArray.Length;
            bool
                isFull
                = false;
            for (
                int
                    i = 0
                    ;
                    i < packArray.Length
                    ;
                    ++i
                    ) //for(int i = 0; i < packArray.Length; ++i){
            {
                SetProgress((double)i / count);
                // True only on the final iteration. With 3 ids, i = 2 is the only full step.
                isFull = (i == packArray.Length - 1);
                // The lookup runs against the current chromPackage, which was replaced by the
                // previous iteration's result. First throws if no chromatogram with that id is
                // present. BackgroundCalcMiddleRecalc catches and logs that exception.
                Welnovel.Chromatogram.Model.Chromatogram
                    specChrom =
                    chromPackage.AllChromatograms.First(
                        delegate(Welnovel.Chromatogram.Model.Chromatogram a)
                        {
                            return a.GetId() == packArray[i];
                        }
                        ); //chromPackage.AllChromatograms.First(delegate(Welnovel.Chromatogram.Model.Chromatogram a){return a.GetId() == packArray[i];})
                // Each step calculates a PluginData whose package is built by ShufflePackage from
                // the current package and the chromatogram being processed.
                Welnovel.Chromatogram.Model.PluginData
                    pluginData
                    = new Welnovel.Chromatogram.Model.PluginData
                        {Package =
                             this.ShufflePackage(chromPackage, specChrom)};
                // In averaging mode only the final step fully reloads the main chromatogram, sets
                // up the report and takes the main chromatogram's processes. Every step ensures
                // the formula calculation process is present.
                if (isCalcMiddle)
                {
                    if (isFull)
                    {
                        this.CalcMiddleLoadAllCacheMainChromatogram(pluginData);
                        Welnovel.Analytic31.DataProcess.DataProcessing.SetupReport(
                            pluginData, false
                            ); //DataProcessing.SetupReport(pluginData, false)
                        // Replaces the PluginData process list with the main chromatogram's own
                        // Processes object, so EnsureFormulaCalcProcess below acts on that object.
                        pluginData.Processes
                            = pluginData.Package.Chromatogram.Processes;
                    }
                    pluginData.Processes.EnsureFormulaCalcProcess();
                } //if (isCalcMiddle) {
                else
                {
                    Welnovel.Analytic31.DataProcess.DataProcessing.SetupReport(
                        pluginData, false
                        ); //DataProcessing.SetupReport(pluginData, false)
                } //} else {
                Welnovel.Analytic31.DataProcess.ExecutedChromatogramPackageResult
                    returnResult =
                    Welnovel.Analytic31.DataProcess.DataProcessing.ExecuteCalc(
                        calc, pluginData
                        , Welnovel.Analytic31.CommonClasses.Storage.ProjectSettings
                        , false
                        ); //DataProcessing.ExecuteCalc(calc, pluginData, Welnovel.Analytic31.CommonClasses.Storage.ProjectSettings, false)
                // The non-short-circuit & evaluates both flags, and the result is the same as with
                // &&.
                if (isCalcMiddle & isFull
                    ) //isCalcMiddle & isFull ) {
                {
                    returnResult.ChromatogramPackage.Chromatograms
                        = chromatograms;
                }
                // This result becomes the package searched in the next iteration.
                chromPackage = returnResult.ChromatogramPackage;
                // Cancellation is checked after the result is stored, so a cancelled run still
                // returns the latest completed package.
                if (cancel())
                    return;
            } //}
        }
        #endregion

        #region Commands

        #region Init

        #region Middle
        /// <summary>
        /// Creates the averaging-mode commands and registers the persistence of _calcMiddleDic with
        /// ProjectStorage. Each command's CanExecute delegate is re-evaluated when the command is
        /// refreshed.
        /// </summary>
        private void CreateCalcMiddleCommands()
        {
            // ShowMiddleMode needs a loaded package, and it is blocked only while the view is both
            // synced with the active connection and recording. The second delegate reports
            // IsSpecialMode, the same flag ShowMiddleExecute tests to choose between leaving and
            // entering.
            this.ShowMiddleMode = Welnovel.Analytic31.CommonClasses.UI.Analytic31Command.CreateCommand(
                this.ShowMiddleExecute, delegate(object a)
                {
                    return this.HaveChromatogramPackage
                        && (!this.IsSyncWithActiveConnection
                        || !this.InRecord);
                },
                delegate()
                {
                    return this.IsSpecialMode;
                }, "CalcMiddleIcon", "CalcMiddleIcon", "CalcMiddleDisabledIcon",
                "CalcMiddleDisabledIcon",
                Welnovel.Analytic31.ViewModel.Properties.Resources
                    .Analytic31View_CreateGraduationCommands_Расчёт_средних___,
                Welnovel.Analytic31.ViewModel.Properties.Resources
                    .Analytic31View_CreateCommands_К_Аналитику
                ); //ShowMiddleMode
            this.ShowMiddleMode.ShowText = true;
            // SaveMiddle is enabled only in averaging mode with at least one id pending in
            // _saveChromList. AddToMiddleSave refreshes it after adding an id.
            this.SaveMiddle = Welnovel.Analytic31.CommonClasses.UI.Analytic31Command
                .CreateCommand(
                this.SaveMiddleExecute, delegate(object a)
                {
                    return this.IsMiddleMode && this._saveChromList != null
                        && this._saveChromList.Any();
                }, "SaveIcon", "DisabledSaveIcon",
                Welnovel.Analytic31.ViewModel.Properties.Resources
                    .Analytic31View_CreateCalcMiddleCommands_Сохранить_все_хроматограммы
                ); //SaveMiddle
            this.SaveMiddle.ShowText = true;
            // MiddleFormulaSetup, FillComponentsFormula and ChangeCalcMiddle are enabled exactly
            // when IsMiddleMode is true.
            this.MiddleFormulaSetup = Welnovel.Analytic31.CommonClasses.UI
                .Analytic31Command.CreateCommand(
                this.MiddleFormulaSetupExecute, delegate(object a)
                {
                    return this.IsMiddleMode;
                }, "FormulaIcon", "CalcMiddleDisabledIcon",
                Welnovel.Analytic31.ViewModel.Properties.Resources
                    .Analytic31View_CreateCalcMiddleCommands_Настройка_расчёта_формул
                ); //MiddleFormulaSetup
            this.FillComponentsFormula = Welnovel.Analytic31.CommonClasses.UI
                .Analytic31Command.CreateCommand(
                this.FillComponentsFormulaExecute, delegate(object a)
                {
                    return this.IsMiddleMode;
                },
                Welnovel.Analytic31.ViewModel.Properties.Resources
                    .Analytic31View_CreateCalcMiddleCommands_Объеденить_формулы
                ); //FillComponentsFormula
            this.ChangeCalcMiddle = Welnovel.Analytic31.CommonClasses.UI
                .Analytic31Command.CreateCommand(
                this.ChangeCalcMiddleExecute, delegate(object a)
                {
                    return this.IsMiddleMode;
                }, "OpenIcon", "DisabledOpenIcon",
                Welnovel.Analytic31.ViewModel.Properties.Resources
                    .Analytic31View_CreateCalcMiddleCommands_Выбрать_хроматограммы
                ); //ChangeCalcMiddle
            // Under the key "Analytic31_CalcMiddle", the project save stores the base64 string
            // from SaveMiddleDic, and loading passes that value, cast with as to string, to
            // LoadMiddleDic. A non-string value therefore arrives as null and yields an empty
            // dictionary.
            Welnovel.Analytic31.CommonClasses.Storage.ProjectStorage.Register(
                "Analytic31_CalcMiddle", delegate()
                {
                    return this.SaveMiddleDic();
                }, delegate(object a)
                {
                    this.LoadMiddleDic(a as string);
                }
                ); //ProjectStorage.Register("Analytic31_CalcMiddle", delegate {return this.SaveMiddleDic();}, delegate(object a){this.LoadMiddleDic(a as string );})
        }
        #endregion
        #region Middle
        public Welnovel.Analytic31.CommonClasses.UI.IAnalytic31Command
            ShowMiddleMode
        {
            get;
            set;
        }
        #endregion

        #endregion

        #endregion
        #region Middle
        /// <summary>
        /// Turning the mode on discards any previously pending save ids by starting a new list.
        /// Turning it off keeps the list, which the SaveMiddle command ignores while the mode is
        /// off.
        /// </summary>
        public bool IsMiddleMode
        {
            get
            {
                return this._isMiddleMode;
            }
            set
            {
                // Setting the current value again does nothing, so OnSpecialModeChanged fires only
                // on a real change.
                if (this._isMiddleMode == value)
                    return;

                if (value)
                {
                    this._saveChromList = new List<string>();
                }
                this._isMiddleMode = value;
                // Raised after the field is updated, so handlers reading IsMiddleMode see the new
                // value.
                this.OnSpecialModeChanged();
            }
        }
        #endregion
        #region Middle
        public Welnovel.Analytic31.CommonClasses.UI.IAnalytic31Command SaveMiddle
        {
            get;
            set;
        }
        #endregion
        #region Middle
        public Welnovel.Analytic31.CommonClasses.UI.IAnalytic31Command
            MiddleFormulaSetup
        {
            get;
            set;
        }
        #endregion
        #region Middle
        /// <summary>
        /// Opens a modal options dialog for the averaging settings. The dialog edits a DeepClone of
        /// ProjectSettings.CalcMiddleSettings, so the stored settings change only when the user
        /// confirms.
        /// </summary>
        private void MiddleFormulaSetupExecute(object param)
        {
            Welnovel.Analytic31.CommonClasses.CalcMiddle.CalcMiddleSettings
                saveUi =
                Welnovel.Analytic31.CommonClasses.Storage.ProjectSettings
                    .CalcMiddleSettings; //ProjectSettings.CalcMiddleSettings
            // The stored settings object is not replaced. On OK it is reloaded from the edited
            // copy's string form, so any holder of the same CalcMiddleSettings reference sees the
            // new values.
            CalculationMiddleOptions
                wnd = new CalculationMiddleOptions
                          {CalcMiddleSettings =
                               saveUi.DeepClone(
                               )}; //CalculationMiddleOptions
            Welnovel.Analytic31.UserControls.Windows.ContentToolWindow
                mdlWnd
                = new Welnovel.Analytic31.UserControls.Windows.ContentToolWindow
                      {ContentToShow = wnd, Width = 800.0, Height = 600.0,
                       Title = this.ShowServiceInfo.Text,
                       WindowStyle = WindowStyle.SingleBorderWindow,
                       OkType = true}
                ;
            // Registered under a fixed key in UniversalStorage, then centred and checked before
            // being shown.
            GuiUtils.RegisterInStorage(
                mdlWnd, Storage.UniversalStorage
                , "Analytic31CalculationMiddleOptions"
                ); //GuiUtils.RegisterInStorage(mdlWnd, Storage.UniversalStorage, "Analytic31CalculationMiddleOptions")
            GuiUtils.CenterWindow(mdlWnd); //GuiUtils.CenterWindow(mdlWnd)
            GuiUtils.CheckWindow(mdlWnd); //GuiUtils.CheckWindow(mdlWnd)
            bool?
                result = GuiUtils.ShowDialog(
                mdlWnd, true
                );
            // ShowDialog returns bool?, and only an explicit true counts as OK. False and null
            // both leave the settings untouched.
            if (result == true)
            {
                saveUi.LoadFromString( //saveUi.LoadFromString(
                    wnd.CalcMiddleSettings.SaveToString(
                    ) //wnd.CalcMiddleSettings.SaveToString() 
                    );//);
            } //if(result == true) {
            // Detaches the content control from the window after the dialog closes.
            mdlWnd.ContentToShow = null;
        }
        #endregion
        #region Middle
        public Welnovel.Analytic31.CommonClasses.UI.IAnalytic31Command
            FillComponentsFormula
        {
            get;
            private set;
        }
        #endregion
        #region Middle
        /// <summary>
        /// Copies peak formulas from the main chromatogram of SpecialPackage onto every
        /// chromatogram in its collection, then marks each of those chromatograms for saving.
        /// </summary>
        private void FillComponentsFormulaExecute(object param)
        {
            // The source channels are the main chromatogram's integrable channels, snapshotted
            // into an array before the loops run.
            Welnovel.Chromatogram.Model.Channel[]
                savedChannels = SpecialPackage.Chromatogram.Channels.Where(
                    delegate(Welnovel.Chromatogram.Model.Channel a)
                    {
                        return a.IsIntegrable;
                    }
                    ) //SpecialPackage.Chromatogram.Channels.Where(delegate(Welnovel.Chromatogram.Model.Channel a){return a.IsIntegrable;})
                    .ToArray(
                    );
            // Channels are matched by name and peaks by TableId. For example, peak TableId 7 in
            // channel "X" of a collection chromatogram receives the formulas of peak 7 in the main
            // chromatogram's channel "X".
            foreach (Welnovel.Chromatogram.Model.Chromatogram
                chrom in
                this.SpecialPackage.Chromatograms
                )
            {
                foreach (Welnovel.Chromatogram.Model.Channel
                    chCh in chrom.Channels.Where(
                    delegate(Welnovel.Chromatogram.Model.Channel a)
                    {
                        return a.IsIntegrable;
                    }
                    ) //chrom.Channels.Where(delegate(Welnovel.Chromatogram.Model.Channel a){return a.IsIntegrable;})
                    )
                {
                    Welnovel.Chromatogram.Model.Channel
                        formulaChannel =
                        savedChannels.FirstOrDefault(
                            delegate(Welnovel.Chromatogram.Model.Channel a)
                            {
                                return a.Name == chCh.Name;
                            }
                            ); //savedChannels.FirstOrDefault(delegate(Welnovel.Chromatogram.Model.Channel a){return a.Name == chCh.Name;})
                    // A channel or peak with no counterpart in the main chromatogram keeps its
                    // existing formulas.
                    if (formulaChannel != null
                        ) //if(null != formulaChannel ){
                    {
                        foreach (Welnovel.Chromatogram.Model.Peak
                            chPeak in chCh.Peaks
                            ) //foreach(Welnovel.Chromatogram.Model.Peak chPeak in chCh.Peaks){
                        {
                            Welnovel.Chromatogram.Model.Peak
                                saveChPeak =
                                formulaChannel.Peaks.FirstOrDefault(
                                    delegate(Welnovel.Chromatogram.Model.Peak a)
                                    {
                                        return a.TableId == chPeak.TableId;
                                    }
                                    ); //formulaChannel.Peaks.FirstOrDefault(delegate(Welnovel.Chromatogram.Model.Peak a){return a.TableId == chPeak.TableId;})
                            if (saveChPeak != null
                                ) //if(null != saveChPeak){
                            {
                                // Exactly the first ten Formula entries are copied, indices 0 to
                                // 9, so both peaks' Formula must hold at least ten entries.
                                for (
                                    int
                                        i = 0
                                        ;
                                        i < 10
                                        ;
                                        ++i
                                        ) //for(int i = 0; i < 10; ++i){
                                {
                                    chPeak.Formula[i]
                                        = saveChPeak.Formula[i];
                                } //}
                            } //}
                        } //}
                    } //}
                } //foreach (Welnovel.Chromatogram.Model.Channel chCh in chrom.Channels.Where(delegate(Welnovel.Chromatogram.Model.Channel a){return a.IsIntegrable;})){
                // Every chromatogram in the collection is queued, including those where no peak
                // matched. The id overload adds to _saveChromList without the mode and init checks
                // made by the parameterless overload.
                AddToMiddleSave(chrom.GetId());
            } //foreach (Welnovel.Chromatogram.Model.Chromatogram chrom in this.SpecialPackage.Chromatograms){
        }
        #endregion
        #region Middle
        #region Middle
        /// <summary>
        /// Queues a report run. IsReport = true makes BackgroundCalcMiddleRecalc build the report
        /// on a copy and leave SpecialPackage as it is.
        /// </summary>
        private void CalcMiddleReportExecute()
        {
            this._backgroundWorkerEx.RunWorkerAsync(
                new CalcMiddleRecalc(SpecialPackage)
                    {IsReport = true}
                ); //backgroundWorkerEx.RunWorkerAsync(new CalcMiddleRecalc(SpecialPackage){IsReport = true})
        }
        #endregion
        #region Middle
        /// <summary>
        /// Queues a full recalculation. Without IsReport, BackgroundCalcMiddleRecalc installs the
        /// recalculated package through SetSpecialPackage when it finishes.
        /// </summary>
        private void FullCalcMiddleRecalcExecute()
        {
            this._backgroundWorkerEx.RunWorkerAsync(
                new CalcMiddleRecalc(SpecialPackage)
                ); //backgroundWorkerEx.RunWorkerAsync(new CalcMiddleRecalc(SpecialPackage))
        }
        #endregion
        #endregion
        #region Middle
        /// <summary>
        /// Flattens each dictionary entry to [key, values...] and serialises the resulting
        /// string[][] to base64. An entry "a" mapped to ["b", "c"] becomes ["a", "b", "c"].
        /// LoadMiddleDic reverses this.
        /// </summary>
        private string SaveMiddleDic()
        {
            return this._calcMiddleDic
                .Select(
                this.ToStringArray
                ).ToArray(
                ).SerializeToBase64String(
                );
        }
        #endregion
        #region Middle
        /// <summary>
        /// Rebuilds _calcMiddleDic from the string produced by SaveMiddleDic. Null or empty input,
        /// or any error during reading, leaves an empty dictionary rather than the previous
        /// contents.
        /// </summary>
        private void LoadMiddleDic(
            string value
            )
        {
            if (string.IsNullOrEmpty(
                value))
            {
                this._calcMiddleDic
                    = new Dictionary<string, string[]>();

                return;
            }
            try
            {
                this._calcMiddleDic
                    = new Dictionary<string, string[]>();
                // Rows of length 1 or less are skipped, so a key stored with no values is not
                // restored. ["a", "b", "c"] restores key "a" with ["b", "c"].
                foreach (string[]
                    savedMiddleDic in
                    (
                        value.DeserializeFromBase64String<string[][]>(
                            )
                        )
                        .Where(
                        delegate(string[] a)
                        {
                            return a.Length > 1;
                        }
                        ) //(value.DeserializeFromBase64String<string[][]>()).Where(delegate(string[] a){return a.Length > 1;})
                    )
                {
                    // Loaded entries fill a fresh dictionary, and later duplicates of a key win.
                    // If a deserialisation error occurs, all of it is dropped, including entries
                    // added before the error.
                    this._calcMiddleDic[
                        savedMiddleDic[0]
                        ] =
                        savedMiddleDic.Skip(1).ToArray(); //_calcMiddleDic[savedMiddleDic[0]] = savedMiddleDic.Skip(1).ToArray()
                }
            }
            catch (Exception err)
            {
                // The error is logged and not rethrown, so a damaged stored value does not stop
                // the project from loading.
                StaticLog.Log(err, true);
                _calcMiddleDic = new Dictionary<string, string[]>();
            }
        }
        #endregion
        #region Middle
        /// <summary>
        /// Builds one serialised row: the key followed by its values. Key "a" with ["b", "c"] gives
        /// ["a", "b", "c"].
        /// </summary>
        private string[] ToStringArray(
            KeyValuePair<string, string[]> key
            )
        {
            List<string>
                mas = new List<string>
                          {
                              key.Key
                          };
            mas.AddRange(key.Value);
            return mas.ToArray();
        }
        #endregion
        #region Middle
        /// <summary>
        /// Returns the ids of the chromatograms grouped with curChrom for averaging. Without a
        /// package, it searches the saved _calcMiddleDic groupings. With a package, the ids come
        /// from the saved provider strings of SpecialPackage's chromatograms.
        /// </summary>
        private IEnumerable<string> GetMiddleChromatograms(
            string curChrom
            , Welnovel.Chromatogram.Model.ChromatogramPackage package
            )
        {
            // An empty or null current chromatogram yields an empty sequence.
            if (string.IsNullOrEmpty(curChrom))
            {
                return Enumerable.Empty<string>();
            } //if(string.IsNullOrEmpty(curChrom)) {
            if (package == null
                ) //if(null == package ) {
            {
                string[]
                    refs;
                // When curChrom is a key, its stored ids plus curChrom itself are returned without
                // duplicates. Refs ["b", "c"] with curChrom "a" gives ["b", "c", "a"].
                if (this._calcMiddleDic.TryGetValue(
                    curChrom, out refs))
                {
                    List<string>
                        retVal = refs.ToList();
                    retVal.Add(
                        curChrom
                        );
                    return retVal.Distinct(
                        ).ToArray(
                        );
                } //if(this._calcMiddleDic.TryGetValue(curChrom, out refs)){
                // Otherwise the first stored group, in dictionary enumeration order, whose values
                // contain curChrom is returned as is, without its key.
                foreach (KeyValuePair<string, string[]>
                    valPair in
                    this._calcMiddleDic
                    )
                {
                    string[]
                        valPairs = valPair.Value;
                    if (valPairs.Contains(
                        curChrom
                        ) //if(valPairs.Contains(curChrom) 
                        )
                    {
                        return valPairs;
                    } //}
                } //foreach(KeyValuePair<string, string[]> valPair in this._calcMiddleDic) {
                // A chromatogram that appears in no stored group forms a group of one.
                return new string[]
                {
                    curChrom
                }; //return new string[]{curChrom};
            } //}
            // The provider strings are produced lazily as the caller enumerates the sequence.
            return SpecialPackage.AllChromatograms.Select(
                delegate(Welnovel.Chromatogram.Model.Chromatogram a)
                {
                    return a.GetSavedProviderString();
                }
                ); //SpecialPackage.AllChromatograms.Select(delegate(Welnovel.Chromatogram.Model.Chromatogram a){return a.GetSavedProviderString();})
        }
        #endregion
        #region Middle
        /// <summary>
        /// Toggles averaging mode. When already in special mode it leaves that mode. Otherwise it
        /// asks the user for chromatograms, enters special mode and loads them on the background
        /// worker. BackgroundSpecialModeFinished then installs the result.
        /// </summary>
        public void ShowMiddleExecute(
            object param
            )
        {
            if (this.IsSpecialMode)
            {
                this.LeaveSpecialMode();

                return;
            }//if (this.IsSpecialMode) {
            // Remembers the chromatogram that was active before entering special mode.
            this._lastChrom = this.ChromatogramName;
            SpecialModeLoadParam
                param_ = this.ShowSelectChromatogramWindow(
                    true
                    );
            if (param_ != null)
            {
                // Special mode is entered before the background load starts. A cancelled
                // selection, where param_ is null, leaves the view as it was.
                this.EnterSpecialMode(
                    MiddleViewTypes
                    , Welnovel.Analytic31.CommonClasses.ViewType.ResultMiddle
                    ); //EnterSpecialMode(MiddleViewTypes, ViewType.ResultMiddle)
                this._backgroundWorkerEx.RunWorkerAsync(param_
                    ); //_backgroundWorkerEx.RunWorkerAsync(param_)
            } //if(param_ != null){
        }
        #endregion
        #region Middle
        public Welnovel.Analytic31.CommonClasses.UI.IAnalytic31Command
            ChangeCalcMiddle
        {
            get;
            private set;
        }
        #endregion
        #region Middle
        /// <summary>
        /// Reselects the chromatograms while already in averaging mode, which is the only state in
        /// which this command is enabled. It queues the load without entering special mode again.
        /// </summary>
        public void ChangeCalcMiddleExecute(
            object param
            )
        {
            SpecialModeLoadParam
                param_ = this.ShowSelectChromatogramWindow(
                    true
                    );
            if (param_ != null)
            {
                this._backgroundWorkerEx.RunWorkerAsync(param_
                    ); //_backgroundWorkerEx.RunWorkerAsync(param_)
            } //if(param_ != null){
        }
        #endregion
        #region Middle
        /// <summary>
        /// Marks the current main chromatogram of SpecialPackage as needing to be saved and
        /// refreshes SaveMiddle so its enabled state is re-evaluated.
        /// </summary>
        private void AddToMiddleSave(
            )
        {
            // Does nothing outside averaging mode, and does nothing while
            // BackgroundSpecialModeFinished is installing a package, so freshly loaded data is not
            // queued.
            if (!this.IsMiddleMode
                || this._isSpecialModeInit
                ) //if(!this.IsMiddleMode || this._isSpecialModeInit) {
            {
                return;
            }
            // The list is created here if it does not exist yet, because the id overload below
            // needs it to be non-null.
            if (this._saveChromList == null
                ) //if( null == this._saveChromList) {
            {
                this._saveChromList = new List<string>();
            } //}
            this.AddToMiddleSave(
                this.SpecialPackage.Chromatogram.GetId()
                ); //this.AddToMiddleSave(this.SpecialPackage.Chromatogram.GetId())
            this.SaveMiddle.Refresh();
        }
        #endregion
        #region Middle
        /// <summary>
        /// Queues a save of all pending chromatograms of SpecialPackage, which
        /// BackgroundSaveCalcMiddle performs.
        /// </summary>
        private void SaveMiddleExecute(
            object param
            )
        {
            this._backgroundWorkerEx.RunWorkerAsync(
                new SaveCalcMiddle(
                    SpecialPackage
                ) //new SaveCalcMiddle(SpecialPackage)
                ); //this._backgroundWorkerEx.RunWorkerAsync(new SaveCalcMiddle(SpecialPackage))
        }
        #endregion
        #region Middle
        /// <summary>
        /// Adds the id only if it is not already pending, keeping each id at most once. Callers
        /// must ensure _saveChromList is not null.
        /// </summary>
        private void AddToMiddleSave(
            string id
            )
        {
            if (!this._saveChromList.Contains(
                id
                ) //if(!this._saveChromList.Contains(id)) {
                )
            {
                this._saveChromList.Add(
                    id
                    ); //this._saveChromList.Add(id)
            } //}
        }
        #endregion
        #region Middle
        /// <summary>
        /// Writes each pending chromatogram back to its data source. For each one it loads the
        /// stored data in full, puts the in-memory chromatogram in place of the loaded main
        /// chromatogram, and saves under the same provider string.
        /// </summary>
        private void BackgroundSaveCalcMiddle(
            object calcMid, Func<bool> cancel
            )
        {
            SaveCalcMiddle
                cMid = calcMid as SaveCalcMiddle;
            // Returns without touching progress or the list when the work item is of another type
            // or there is no pending list.
            if (cMid == null || this._saveChromList == null
                ) //if( null == cMid || null == this._saveChromList) {
            {
                return;
            }
            bool
                isFailed = false;
            try
            {
                // Works on a snapshot, so ids added to _saveChromList during the save are not
                // enumerated here.
                string[]
                    saveChromArray = this._saveChromList.ToArray(
                        ); //this._saveChromList.ToArray()
                GuiUtils.Invoke(
                    delegate()
                    {
                    }
                    ); //GuiUtils.Invoke(delegate {})
                // count is a double so the division below is fractional. With 3 ids the progress
                // shows 0, 1/3 and 2/3.
                double
                    count = saveChromArray.Length;
                int
                    k = 0;
                object
                    dataReadParam = new object();
                foreach (string
                    id in
                    saveChromArray
                    )
                {
                    // A return here still runs the finally block, which hides the progress
                    // display.
                    if (cancel())
                    {
                        return;
                    } //if(cancel()) {
                    this.SetProgress(
                        (k++) / count
                        ); //SetProgress((k++) / count)
                    Welnovel.Chromatogram.Model.Chromatogram
                        thisChromatogram =
                        cMid.SavePackage.AllChromatograms.FirstOrDefault(
                            delegate(Welnovel.Chromatogram.Model.Chromatogram a)
                            {
                                return a.GetId() == id;
                            }
                            ); //cMid.SavePackage.AllChromatograms.FirstOrDefault(delegate(Welnovel.Chromatogram.Model.Chromatogram a){return a.GetId() == id;})
                    // An id whose chromatogram is no longer in the package is skipped and counts
                    // toward progress.
                    if (null == thisChromatogram
                        ) //if( null == thisChromatogram ) {
                    {
                        continue;
                    } //if(null == thisChromatogram ){
                    string
                        findString =
                        thisChromatogram.GetSavedProviderString(
                            ); //thisChromatogram.GetSavedProviderString()
                    // Loading with LoadOptions.Full brings back the complete stored package, so
                    // the save writes all of its other contents along with the updated
                    // chromatogram.
                    FinishedDataProviderArgs
                        loadResult =
                        DataProvider.Load(
                            findString
                            , new DataProviderArgsEx(
                                dataReadParam
                                , LoadOptions.Full
                                ) //new DataProviderArgsEx(dataReadParam, LoadOptions.Full)
                            ); //DataProvider.Load(findString, new DataProviderArgsEx(dataReadParam, LoadOptions.Full))
                    if (loadResult.IsSuccessful)
                    {
                        // The in-memory chromatogram, carrying the averaging edits, replaces the
                        // freshly loaded one before saving.
                        loadResult.ChromatogramPackage.Chromatogram = thisChromatogram;
                        DataProvider.Save(
                            loadResult.ChromatogramPackage, null, new SaveParam(true)
                                                    {Name =findString}
                            ); //DataProvider.Save(loadResult.ChromatogramPackage, null, new SaveParam(true){Name = findString})
                    } //if(loadResult.IsSuccessful){
                    // Called whether or not the load succeeded.
                    thisChromatogram.ForgetLink(
                        );
                } //foreach(string id in saveChromArray){
            }
            catch (Exception error)
            {
                // Logged and swallowed. isFailed keeps the pending ids in place.
                StaticLog.Log(error, false);
                isFailed = true;
            }
            finally
            {
                // The list is cleared even after cancellation, so ids that were not saved are no
                // longer pending. After an error it is kept so the save can be retried.
                if (!isFailed)
                {
                    this._saveChromList.Clear();
                }
                GuiUtils.BeginInvoke(
                    HideProgress
                    ); //GuiUtils.BeginInvoke(HideProgress)
            }
        }
        #endregion //BackgroundSaveCalcMiddle
        #region Middle
        /// <summary>
        /// Replaces pluginData.Package with a fully loaded copy of the main chromatogram's stored
        /// package, whose main chromatogram is set to the in-memory one. On a failed load or an
        /// exception, pluginData.Package is left as it was.
        /// </summary>
        private void CalcMiddleLoadAllCacheMainChromatogram(
            Welnovel.Chromatogram.Model.PluginData pluginData
            )
        {
            try
            {
                object
                    dataRead = new object();
                Welnovel.Chromatogram.Model.Chromatogram
                    graphId = pluginData.Package.Chromatogram;
                string
                    chromString = graphId.GetSavedProviderString(
                        ); //graphId.GetSavedProviderString()
                FinishedDataProviderArgs
                    loadResult = DataProvider.Load(
                        chromString
                        , new DataProviderArgsEx(
                            dataRead
                            , LoadOptions.Full
                            ) //new DataProviderArgsEx(dataRead, LoadOptions.Full)
                        ); //DataProvider.Load(chromString, new DataProviderArgsEx(dataRead, LoadOptions.Full))
                // An unsuccessful load is silently ignored, and the calculation continues with the
                // existing package.
                if (loadResult.IsSuccessful
                    ) //if (loadResult.IsSuccessful) {
                {
                    Welnovel.Chromatogram.Model.ChromatogramPackage
                        chromPack = loadResult.ChromatogramPackage;
                    chromPack.Chromatogram = graphId;
                    foreach (Welnovel.Chromatogram.Model.Chromatogram
                        chr in pluginData.Package.Chromatograms
                        ) //foreach (Welnovel.Chromatogram.Model.Chromatogram chr in pluginData.Package.Chromatograms) {
                    {
                        if (chromPack.Chromatograms.Any(
                            delegate(Welnovel.Chromatogram.Model.Chromatogram a)
                            {
                                return a.GetId() == chr.GetId();
                            }
                            ) //chromPack.Chromatograms.Any(delegate(Welnovel.Chromatogram.Model.Chromatogram a){return a.GetId() == chr.GetId();})
                            )
                        {
                            chromPack.AddToCollection(
                                chr, true
                                ); //chromPack.AddToCollection(chr, true)
                        } //}
                    } //}
                    // Subsequent steps in BackgroudRecalc, including SetupReport, work on this
                    // loaded package.
                    pluginData.Package = chromPack;
                } //}
            }
            catch (Exception error)
            {
                // Errors are logged, not rethrown, so the final recalculation step still runs.
                StaticLog.Log(error, false);
            }
        }
        #endregion //CalcMiddleLoadAllCacheMainChromatogram
        #region Middle
        /// <summary>
        /// Handles both CalcMiddleRecalc modes on the worker. Both recalculate a DeepClone of the
        /// package. The report mode then runs a report calculation on it, while the full mode has
        /// its result installed as the special package on the UI thread.
        /// </summary>
        private void BackgroundCalcMiddleRecalc(
            object calcMid, Func<bool> cancel
            )
        {
            CalcMiddleRecalc
                cMid = calcMid as CalcMiddleRecalc;
            if (cMid == null
                ) //if( null == cMid ) {
            {
                return;
            }
            bool
                isSuccesfull = false;
            Welnovel.Chromatogram.Model.ChromatogramPackage
                resultPackage = null;
            // Before cloning, the package to recalculate takes SpecialPackage's current
            // chromatogram collection, so the clone includes edits made since the work item was
            // created.
            cMid.RecalcPackage.Chromatograms = this.SpecialPackage.Chromatograms;
            SimpleCalculation
                calc
                = new SimpleCalculation(); //SimpleCalculation
            try
            {
                if (cMid.IsReport
                    ) //if (cMid.IsReport) {
                {
                    GuiUtils.Invoke(
                        delegate()
                        {
                        }
                        ); //GuiUtils.Invoke(delegate {})
                    // The recalculation works on a DeepClone result, not on RecalcPackage itself.
                    Welnovel.Chromatogram.Model.ChromatogramPackage
                        pack = cMid.RecalcPackage.DeepClone(
                            ); //cMid.RecalcPackage.DeepClone()
                    this.BackgroudRecalc(
                        ref pack, true, cancel
                        ); //this.BackgroudRecalc(ref pack, true, cancel)
                    // The report reuses the view's PluginData instance, whose Package is replaced
                    // with the recalculated copy.
                    Welnovel.Chromatogram.Model.PluginData
                        data = this.PluginData; //PluginData
                    data.Package = pack;
                    // The result object returned here is not kept by this method.
                    data.Package.CalcMiddleResult<Welnovel.Analytic31.CommonClasses.CalcMiddle.CalcMiddleResult>(
                        Welnovel.Analytic31.CommonClasses.Storage.ProjectSettings
                            .CalcMiddleSettings
                        ); //data.Package.CalcMiddleResult(Welnovel.Analytic31.CommonClasses.Storage.ProjectSettings.CalcMiddleSettings)
                    // The process list is cleared and only the report process is ensured, so the
                    // following ExecuteCalc runs the averaging report and no other processes.
                    data.Processes.Clear();
                    data.Processes.EnsureReportProcess(
                        Welnovel.Analytic31.Calculation.Classes.Extensions.GetCalcMiddleReportExtras(
                            )
                        ); //data.Processes.EnsureReportProcess(Extensions.GetCalcMiddleReportExtras())
                    DataProcessing.ExecuteCalc(
                        calc, data
                        , Welnovel.Analytic31.CommonClasses.Storage.ProjectSettings
                        , false
                        ); //DataProcessing.ExecuteCalc(calc, data, Welnovel.Analytic31.CommonClasses.Storage.ProjectSettings,false)
                    isSuccesfull = true;
                    resultPackage = pack;
                } //if (cMid.IsReport) { 
                else
                {
                    GuiUtils.Invoke(
                        delegate()
                        {
                        }
                        ); //GuiUtils.Invoke(delegate {})
                    Welnovel.Chromatogram.Model.ChromatogramPackage
                        retPack =
                        cMid.RecalcPackage.DeepClone(); //cMid.RecalcPackage.DeepClone()
                    this.BackgroudRecalc(ref retPack, true, cancel
                        ); //this.BackgroudRecalc(ref retPack, true, cancel)
                    // isSuccesfull and resultPackage are read in the finally block, which applies
                    // the recalculated package to the view.
                    isSuccesfull = true;
                    resultPackage = retPack;
                } //} else {
            }
            catch (Exception error)
            {
                StaticLog.Log(error, false);
            }
            finally
            {
                // Queued to the UI thread. Progress is hidden even after an error, and the
                // recalculated package is installed only after a successful full recalculation.
                GuiUtils.BeginInvoke(
                    delegate()
                    {
                        this.HideProgress();
                        // A report run never replaces SpecialPackage, and after an exception
                        // isSuccesfull stays false, leaving the current package in place.
                        if (isSuccesfull && !cMid.IsReport)
                        {
                            this.SetSpecialPackage(resultPackage);
                        }
                    }
                    ); //GuiUtils.BeginInvoke(delegate {})
            }
        }
        #endregion //BackgroundCalcMiddleRecalc
        #region Middle
        /// <summary>
        /// Points the PluginData at the averaging report extension, taking its template path, its
        /// program and its templates, and at SpecialPackage.
        /// </summary>
        private void SetupCalcMiddlePluginData(
            Welnovel.Chromatogram.Model.PluginData data
            )
        {
            data.ReportTemplatesPath = Welnovel.Analytic31.CommonClasses.Utils.GetReportTemplatesPath(
                "Welnovel.Analytic31.Calculation.CalculationMiddle"
                ); //data.ReportTemplatesPath = Utils.GetReportTemplatesPath("Welnovel.Analytic31.Calculation.CalculationMiddle")
            data.Program = Welnovel.Chromatogram.Model.Program.CalculationMiddle;
            data.Package = this.SpecialPackage;
            // The list is cleared first, so the first template is added and every later one is
            // inserted at the front. Templates [A, B, C] end up as [C, B, A].
            data.ReportTemplates.Clear();
            Welnovel.Analytic31.Calculation.ISmartReportExtensionSettings
                refSettings =
                Welnovel.Analytic31.Calculation.Classes.Extensions.GetExtension(
                    "Welnovel.Analytic31.Calculation.CalculationMiddle"
                    ).GetSettings(
                    ) as
                Welnovel.Analytic31.Calculation.ISmartReportExtensionSettings; //Extensions.GetExtension("Welnovel.Analytic31.Calculation.CalculationMiddle").GetSettings() as ISmartReportExtensionSettings
            if (refSettings != null
                ) //if (null != refSettings) {
            {
                // If the extension's settings are not ISmartReportExtensionSettings, the template
                // list stays empty.
                foreach (Welnovel.Chromatogram.Model.ReportTemplate
                    template in refSettings.ReportTemplates
                    )
                {
                    if (!data.ReportTemplates.Any(
                        ) //!data.ReportTemplates.Any()
                        )
                    {
                        data.ReportTemplates.Add(
                            template
                            ); //data.ReportTemplates.Add(template)
                    } //if (!data.ReportTemplates.Any()){data.ReportTemplates.Add(template)}else{
                    else
                    {
                        data.ReportTemplates.Insert(
                            0, template
                            ); //data.ReportTemplates.Insert(0, template)
                    } //}else{
                } //foreach (ReportTemplate template in refSettings.ReportTemplates) {
            } //}
        }
        #endregion
        #region Middle
        /// <summary>
        /// Adds the averaging results to a report's object tables. It does nothing outside
        /// averaging mode.
        /// </summary>
        private void PrepareDataForReport(
            Welnovel.Chromatogram.Model.PluginData data
            )
        {
            if (!this.IsMiddleMode
                ) //if (!this.IsMiddleMode) {
            {
                return;
            } //}
            // "Extension" receives the averaging result computed from the package with the current
            // project settings, and "Extension_Excel" receives the package itself.
            data.ObjectTables["Extension"]
                = data.Package.CalcMiddleResult<Welnovel.Analytic31.CommonClasses.CalcMiddle.CalcMiddleResult>(
                    Welnovel.Analytic31.CommonClasses.Storage.ProjectSettings
                        .CalcMiddleSettings
                    ); //data.ObjectTables["Extension"] = data.Package.CalcMiddleResult(Welnovel.Analytic31.CommonClasses.Storage.ProjectSettings.CalcMiddleSettings)
            data.ObjectTables["Extension_Excel"]
                = data.Package;
        }
        #endregion
    }
    #endregion
}
