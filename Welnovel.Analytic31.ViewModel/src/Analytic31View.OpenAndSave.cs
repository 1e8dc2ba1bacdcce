/*
 * Saves, opens and disposes the chromatogram view's data. SavePackage holds the package lock while
 * it works through its steps in order: it drops cases with nothing to save, sends packages that
 * use a method provider to Save As, checks the log, settles the output format, clears the change
 * flags and then saves, either synchronously with a project-journal entry or asynchronously.
 * CacheOpen normalises or restores the target provider and skips the chromatogram already shown.
 * It also records the first main chromatogram in _cacheMainChromatogram and can collect graduation
 * data before opening. Dispose uses _isDisposed and the _logger lock to release resources once.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using DataFormat = Welnovel.Chromatogram.Model.DataFormat;

namespace Welnovel.Analytic31.ViewModel
{
    public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui, IAnalytic31View,
        IView, IProjectViewer, IAnalytic31SpecialView, IDisposable
    {
        private void SavePackage(object param = null, bool moveToMethod = false)
        {
            // The lock keeps the package and its change flags from being altered by other code
            // holding _packageObject while the save decision is made.
            lock (_packageObject)
            {
                var saveParam = GetCurrentSaveParam(param);
                var chromatogramPackage = ChromatogramPackage;
                if (chromatogramPackage == null)
                {
                    // With no package loaded, the changed flag is cleared even when NeedSave is
                    // false, so no unsaved state is reported.
                    IsChromatogramPackageChanged = false;
                }
                if (!saveParam.NeedSave || chromatogramPackage == null)
                {
                    return;
                }

                #region Пакете установлен провайдер метода
                // Only the method with Navigation.RewriteMethodId falls through to an in-place
                // save. Any other method provider is routed to Save As with the Method type, and
                // moveToMethod is passed on only here.
                if (ProjectProvider.IsMethod(chromatogramPackage.Chromatogram.Provider) &&
                    chromatogramPackage.Chromatogram.Provider != Navigation.RewriteMethodId)
                {
                    SaveAsExecute(ChromatogramType.Method, moveToMethod);
                    return;
                }
                #endregion

                #region Пакете не установлен провайдер
                // An empty provider gives the package nowhere to be written. Both flags are
                // cleared, so its pending changes are treated as saved.
                if (string.IsNullOrEmpty(chromatogramPackage.Chromatogram.Provider))
                {
                    IsChromatogramPackageChanged = false;
                    IsMSDSearchResultChanged = false;
                    return;
                }
                #endregion

                #region Обработка лога
                var result = CheckLogChange();
                // Any result other than Save stops here with the change flags still set, so the
                // changes stay pending.
                if (result != LogChangeResult.Save)
                {
                    return;
                }
                #endregion

                #region Обработка формата
                var type = ChromatogramPackageSerializer.Format;
                // With a proprietary serializer, SaveFormat is changed only when the user is
                // asked. For example, a package in another known format with AskFormat set gives:
                // Yes saves as Proprietary, No keeps the package's format, and any other answer
                // aborts without clearing the flags.
                if (type == DataFormat.Proprietary)
                {
                    if (saveParam.AskFormat && chromatogramPackage.Format != type &&
                        chromatogramPackage.Format != DataFormat.Unknown)
                    {
                        var messageboxResult =
                            GuiUtils.ShowQuestionMessageBox(
                                string.Format(Resources.Analytic31View_SavePackage_Текущий,
                                    chromatogramPackage.Format,
                                    ChromatogramPackageSerializer.Format));
                        if (messageboxResult == MessageBoxResult.Yes)
                        {
                            saveParam.SaveFormat = type;
                        }
                        else if (messageboxResult == MessageBoxResult.No)
                        {
                            saveParam.SaveFormat = chromatogramPackage.Format;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // A non-proprietary serializer format always replaces whatever SaveFormat
                    // GetCurrentSaveParam supplied.
                    saveParam.SaveFormat = type;
                }
                #endregion

                // The flags are cleared before the save starts. In async mode they therefore read
                // false while the save is still running.
                IsChromatogramPackageChanged = false;
                IsMSDSearchResultChanged = false;
                if (SyncMode)
                {
                    // Only the synchronous path passes the save result to FillProjectJournal.
                    FillProjectJournal(DataProvider.Save(chromatogramPackage,
                        new AddData(MSDSearchResult), saveParam));
                }
                else
                {
                    DataProvider.AsyncSave(chromatogramPackage, new AddData(MSDSearchResult), saveParam);
                }
            }

        }

        private void FillProjectJournal(FinishedDataProviderArgs args)
        {
            // A failed save leaves no journal entry.
            if (!args.IsSuccessful)
            {
                return;
            }

            //учет записи в журнал проекта
            ProjectJournal.ChromatogramChanged(args.Name, null);
        }

        #region Открытие хроматограммы
        public bool Open(IProjectProvider projectProvider)
        {
            // The single-argument overload passes true as the open parameter.
            return Open(projectProvider, true);
        }

        public bool Open(IProjectProvider projectProvider, object param)
        {
            // The MSD edit window is closed before a new chromatogram replaces the current one.
            CloseMSDWindowEdit();
            return ProjectProvider.Open(projectProvider, param);
        }
        #endregion

        #region Кэшированное открытие хроматограммы
        public void CacheOpen(Chromatogram.Model.Chromatogram chromatogram)
        {
            try
            {
                var provider = ProjectProvider.CorrectDataProviderString(chromatogram.GetProviderString());
                var chromatogramPackage = ChromatogramPackage;

                #region Обработка пустого провайдера
                // If the provider is empty, the chromatogram's link is restored; if that fails,
                // nothing is opened. The current package's link is restored too, and the provider
                // string is then computed again.
                if (string.IsNullOrEmpty(provider))
                {
                    if (!chromatogram.RestoreLink())
                    {
                        return;
                    }

                    if (chromatogramPackage != null)
                    {
                        Logic.RestoreLink(chromatogramPackage);
                    }

                    provider = ProjectProvider.CorrectDataProviderString(chromatogram.GetProviderString());
                }

                #endregion

                #region Обработка дальнейшего открытия
                if (chromatogramPackage != null)
                {
                    //Не кэшировать ту же хроматограмму
                    var mainChromatogram = chromatogramPackage.Chromatogram;
                    // Asking for the chromatogram already shown returns without reopening it.
                    if (mainChromatogram.IsSame(chromatogram))
                    {
                        return;
                    }

                    // The value is set only while empty, so a chain of cache opens keeps the first
                    // main chromatogram's provider string.
                    if (string.IsNullOrEmpty(_cacheMainChromatogram))
                    {
                        _cacheMainChromatogram = mainChromatogram.GetProviderString();
                    }
                }
                #endregion

                if (!ProjectProvider.CheckExists(provider))
                {
                    GuiUtils.ShowErrorMessageBox(string.Format(Resources.Analytic31View_CacheOpen_Хроматограмма__0____не_найдена, provider));
                    return;
                }

                // In Transfer mode, or while either Shift key is held, graduation data is
                // collected under the target chromatogram's id. The current package passed here
                // may be null.
                if (GraduationTransfer.GraduationTravelMode == GraduationTravelMode.Transfer ||
                    Keyboard.IsKeyDown(Key.LeftShift) ||
                    Keyboard.IsKeyDown(Key.RightShift))
                {
                    GraduationTransfer.Collect(chromatogram.GetId(), chromatogramPackage);
                }

                UserMovedFromRecord();

                Open(provider);
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so callers cannot tell that an open
                // failed.
                StaticLog.Log(e);
            }
        }

        public GraduationTransfer GraduationTransfer
        {
            // The GraduationTransfer is created lazily on first access.
            get { return _graduationTransfer ?? (_graduationTransfer = new GraduationTransfer()); }
        }

        #endregion

        #region Добавление канала к текущей хроматограмме
        public void AppendChannel(Channel channel)
        {
            try
            {
                // This uses LockObject, not the _packageObject lock that SavePackage takes.
                lock (LockObject)
                {
                    var package = ChromatogramPackage;
                    if (package == null)
                    {
                        return;
                    }

                    var channels = package.Chromatogram.Channels;
                    // Only the first channel with a matching name is removed, and the new channel
                    // is appended at the end. For example, [A,B,C] with B' appended becomes
                    // [A,C,B'].
                    var vChannel = channels.FirstOrDefault(a => a.Name == channel.Name);
                    if (vChannel != null)
                    {
                        channels.Remove(vChannel);
                    }
                    channels.Add(channel);

                }
            }
            catch (Exception e)
            {
                StaticLog.Log(e);
            }
        }
        #endregion

        public void SaveAsPreview(Bitmap bitmap)
        {
            // The preview is stored under the current ChromatogramName.
            DataProvider.SavePreview(ChromatogramName, bitmap);
        }

        #region Dispose
        public void Dispose()
        {
            // This quick check skips the lock. The check is repeated inside the _logger lock so
            // the logger and MSD resources are disposed only once.
            if (_isDisposed)
            {
                return;
            }

            try
            {
                lock (_logger)
                {
                    if (!_isDisposed)
                    {
                        _logger.Dispose();
                        DisposeMSD();
                    }
                }

                // _globalCommunication is disposed after the _logger lock is released.
                _globalCommunication.Dispose();
            }
            catch (Exception exception)
            {
                StaticLog.Log(exception, true);
            }
            finally
            {
                // The view is marked disposed even if disposal threw, so later calls return at
                // once and do not retry.
                _isDisposed = true;
            }
        }

        #endregion
    }
}
