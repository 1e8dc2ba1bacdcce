using System;
using System.Collections.Generic;
using Welnovel.Panel.Common.Services;
using System.Runtime.CompilerServices;

namespace Welnovel.Panel.Common.Helpers
{
	public static class MessageHelper
	{
		private static IPanelMessages _messages;
		private static IPopupMessageService _popup;
		
		public static void Init(IPanelMessages messages, IPopupMessageService popup)
		{
			_messages = messages;
			_popup = popup;
		}

		/// <summary>
		/// Before Init, the action is confirmed at once, so code that runs early proceeds as if the
		/// user agreed.
		/// </summary>
		public static void Confirm(string message, string[] messageParams, Action confirmAction, Action notConfirmAction = null, object editor = null, int autoAnswerTime = 0)
		{
			// если еще нее произошла инициализация результат ок
			if (_messages == null) {
				confirmAction();
			} else {
				_messages.Confirm(message, messageParams, confirmAction, notConfirmAction, editor, autoAnswerTime);
			}
		}

		/// <summary>
		/// Before Init, nothing is edited and false is returned.
		/// </summary>
		public static bool Edit(string editorTitle, IEnumerable<IEditableItem> items)
		{
			if (_messages == null) {
				return false;
			}
			return _messages.Edit(editorTitle, items);
		}

		public static bool Edit(string editorTitle, params IEditableItem[] items)
		{
			return Edit(editorTitle, (IEnumerable<IEditableItem>)items);
		}


		public static void ShowMessage(string message, string[] messageParams, Action onOk = null)
		{
			if (_messages == null) {
				return;
			}
			_messages.ShowMessage(message, messageParams, onOk);
		}

		public static void PopupMessage(string message, string[] messageParams, uint color = 0xFFFF0000)
        {
			if (_popup == null) {
				return;
			}
			_popup.ShowMessage(message, messageParams, color);
		}

		/// <summary>
		/// Message with no parameter list, or with format arguments given as objects (the PM2
		/// driver's form): the arguments are handed on as their strings.
		/// </summary>
		public static void PopupMessage(string message, params object[] args)
		{
			PopupMessage(message, Array.ConvertAll(args ?? new object[0], a => a == null ? null : a.ToString()));
		}

		/// <summary>
		/// Confirmation with no parameter list (the PM2 driver's form).
		/// </summary>
		public static void Confirm(string message, Action confirmAction, Action notConfirmAction = null)
		{
			Confirm(message, new string[0], confirmAction, notConfirmAction);
		}

		/// <summary>
		/// Popup through a firmware service's message service, with no parameter list (the PM2
		/// driver's form).
		/// </summary>
		public static void ShowMessage(this IPopupMessageService service, string message)
		{
			service.ShowMessage(message, new string[0]);
		}

		/// <summary>
		/// Before Init, a progress callback that ignores its value is returned, so callers may
		/// always invoke it.
		/// </summary>
		public static Action<double> CancelWithProgress(string message, Action cancel)
		{
			if (_messages == null) {
				return delegate (double d) {};
			}
			return _messages.CancelWithProgress(message, cancel);
		}


		/// <summary>
		/// Before Init, null is returned; callers must check it before passing it to
		/// CloseInteraction.
		/// </summary>
		public static Interactivity Interaction(Interactivity interactivity)
        {
			if (_messages == null) {
				return null;
			}
			return _messages.Interaction(interactivity);
		}

		public static void CloseInteraction(Interactivity interactivity)
		{
			if (_messages == null) {
				return;
			}
			_messages.CloseInteraction(interactivity);
		}

		/// <summary>
		/// This one has no Init guard and throws if called before Init.
		/// </summary>
		public static void Commands(string title, IContentCommand[] commands, Action<IContentCommand> onCommand)
		{
			_messages.Commands(title, commands, onCommand);
		}
	}
}
