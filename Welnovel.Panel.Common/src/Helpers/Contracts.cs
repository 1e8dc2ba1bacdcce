using System;
using System.Collections.Generic;
using Welnovel.Panel.Common.Services;

namespace Welnovel.Panel.Common.Helpers
{
    public interface IIdentifiable<T>
    {
        T Id { get; }
    }

    public interface IIndexedList<TId, TItem> : IList<TItem>
    {
        TItem this[TId id] { get; set; }
    }

    /// <summary>
    /// String settings kept with the profile.
    /// </summary>
    public interface IProfileStorage
    {
        string this[string key] { get; set; }
        string[] Keys { get; }
    }

    /// <summary>
    /// Copies a value between an owner property and the member it stands for.
    /// </summary>
    public interface IPropertyMap
    {
        void ToMember();
        void ToOwner();
    }

    public interface IEditableItem
    {
        string Name { get; }
        object Value { get; set; }
        string PostName { get; }
    }

    public interface IContentCommand
    {
        string Id { get; }
        string Name { get; }
    }

    public interface IPopupMessageService
    {
        void ShowMessage(string message, string[] messageParams, uint color = 0xFFFF0000);
    }

    public interface IFileNameService
    {
        string GetFileName(string subdir, string title);
    }

    public interface IEditService
    {
        bool Edit(string editorTitle, IEnumerable<IEditableItem> items);
    }

    /// <summary>
    /// The dialogs of the Panel's main window (MessageHelper hands on to it).
    /// </summary>
    public interface IPanelMessages : IEditService
    {
        void Confirm(string message, string[] messageParams, Action confirmAction, Action notConfirmAction, object editorControl, int autoAnswerTime);
        void ShowMessage(string message, string[] messageParams, Action onOk);
        Action<double> CancelWithProgress(string message, Action cancel);
        Interactivity Interaction(Interactivity interactivity);
        void CloseInteraction(Interactivity interactivity);
        void Commands(string title, IContentCommand[] commands, Action<IContentCommand> onCommand);
    }

    /// <summary>
    /// What a firmware upload asks of the Panel: messages, the firmware file and edits.
    /// </summary>
    public interface IFirmwareService
    {
        IPopupMessageService MessageService { get; }
        IFileNameService FileService { get; }
        IEditService EditService { get; }
    }

    public interface IProgressViewer
    {
        double Percents { get; set; }
    }

    public interface IProgressViewerEx
    {
        double PercentsEx { get; set; }
        string TitleEx { get; set; }
    }

    /// <summary>
    /// Shows a param's value as text; found by ParamTextPresenterPluginManager under the id
    /// "DeviceId_ParamId".
    /// </summary>
    public interface IParamTextPresenter : Welnovel.Panel.Plugin.Common.IPluginMetadata
    {
        string GetText(Param param);
    }
}
