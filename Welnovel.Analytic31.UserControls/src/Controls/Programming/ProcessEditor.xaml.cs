/*
 * Code editor for user-defined processes that are held in a CustomProgramming object. The open
 * process's code lives in txtCode while it is being edited and is written back to the process when
 * another process is selected, or when it is compiled. An "open" drop-down menu lists the
 * processes by Id and is rebuilt whenever the process collection changes, through a weak
 * CollectionChanged listener. Commands create, delete, compile and open processes, revert edits
 * and insert sample snippets. Compile errors are published in CompileErrors, and a double-clicked
 * error moves the caret to its place in the code. CreateCommands must run before CreateSampleCode,
 * because the sample menu items capture the InsertCode command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.A4MSD.UI.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.Programming
{
    public partial class ProcessEditor : INotifyPropertyChanged, IWeakEventListener
    {
        /// <summary>
        /// Process whose code is currently shown in txtCode; null when no process is open.
        /// </summary>
        private CustomProcessInfo _selectedProcess;
        private CompileError[] _compileErrors;
        private CustomProgramming _programming;
        private string _cursorPosition;

        /// <summary>
        /// Sample-code menu entries, each of which runs InsertCode with its snippet as the
        /// parameter; filled once in the constructor.
        /// </summary>
        private readonly List<CommandWithParam> _sampleCommands = new List<CommandWithParam>();
        
        public ProcessEditor()
        {
            InitializeComponent();

            CreateCommands();
            CreateSampleCode();
        }

        #region Properties

        public CustomProcessInfo SelectedProcess
        {
            get { return _selectedProcess; }
            // The outgoing process gets the editor text before the switch, so unsaved edits
            // survive switching. Setting null keeps the old text in the editor and still clears
            // the errors.
            set
            {
                if (_selectedProcess != null)
                {
                    _selectedProcess.Code = txtCode.Text;
                }
                _selectedProcess = value;
                if (value != null)
                {
                    txtCode.Text = value.Code;
                }
                CompileErrors = null;
                OnPropertyChanged("SelectedProcess");
            }
        }

        public CompileError[] CompileErrors
        {
            get { return _compileErrors; }
            private set
            {
                _compileErrors = value;
                OnPropertyChanged("CompileErrors");
            }
        }

        public CustomProgramming Programming
        {
            get { return _programming; }
            // Moves the collection listener from the old Programming to the new one, then rebuilds
            // the open menu from the new process list.
            set
            {
                Subscribe(_programming, false);
                _programming = value;
                Subscribe(_programming, true);
                RebuildMenu();
            }
        }

        private void Subscribe(CustomProgramming programming, bool flg)
        {
            // The listener is always removed first, so subscribing the same collection twice never
            // adds a second listener.
            if (programming == null) return;
            CollectionChangedEventManager.RemoveListener(programming.CustomProcesses, this);
            if (flg)
            {
                CollectionChangedEventManager.AddListener(programming.CustomProcesses, this);
            }
        }

        #endregion Properties

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        
        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Events

        private void HyperlinkTextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CreateNewProcess.Execute(null);
        }

        #region Menu

        /// <summary>
        /// Each menu item runs OpenProcess with the process Id as its parameter, and
        /// OpenProcessExecuted looks the process up again by that Id.
        /// </summary>
        private void RebuildMenu()
        {
            buttonOpen.MenuItems.Clear();

            foreach (var cpu in Programming.CustomProcesses)
            {
                CreateMenuItem(buttonOpen.MenuItems, cpu.Name, OpenProcess, cpu.Id);
            }
            // Актуализация, чтобы новые менюшки обвесились всякоразными хэндлерами
            buttonOpen.RefreshMenuItems();
        }

        private MenuItem CreateMenuItem(IList collection, string header, IAnalytic31Command command, object param, string icon = null)
        {
            var mi = new MenuItem { Command = command, Header = header, CommandParameter = param };
            collection.Add(mi);
            if (!string.IsNullOrEmpty(icon))
            {
                mi.Icon = UserControlClasses.CreateMenuIcon(icon);
            }
            return mi;
        }

        #endregion Menu

        #region WeakEvents

        /// <summary>
        /// Any change to the process collection (add, remove, reset) rebuilds the whole menu.
        /// Returning true tells the event manager the event was handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            RebuildMenu();

            return true;
        }

        #endregion WeakEvents

        #region CursorPosition

        public string CursorPosition
        {
            get { return _cursorPosition; }
            private set
            {
                _cursorPosition = value;
                OnPropertyChanged("CursorPosition");
            }
        }

        private void UpdateCursorPosition()
        {
            int line = txtCode.GetLineIndexFromCharacterIndex(txtCode.SelectionStart) + 1;
            if (line < 1)
            {
                return;
            }
            int column = txtCode.SelectionStart - txtCode.GetCharacterIndexFromLineIndex(line - 1) + 1;
            CursorPosition = string.Format(Properties.Resources.ProcessEditor_UpdateCursorPosition_Строка___0_____Колонка___1_, line, column);
        }

        #endregion

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox == null)
            {
                return;
            }
            ShowErrorInCode(listBox.SelectedItem as CompileError);
        }

        private void ShowErrorInCode(CompileError ce)
        {
            if (ce == null)
            {
                return;
            }

            GuiUtils.BeginInvoke(() =>
                {
                    // Стараемся предотвратить вылетание
                    try
                    {
                        // Выбираем текст в txtCode
                        txtCode.SelectionStart = txtCode.GetCharacterIndexFromLineIndex(ce.Line - 1) + ce.Column - 1;
                        txtCode.ScrollToLine(ce.Line - 1);
                        txtCode.Focus();
                    }
                    catch (Exception)
                    {
                        // Ошибка мне не важна 
                    }
                });
        }

        private void TxtCodeSelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateCursorPosition();
        }

        private void txtCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = txtCode;
            // Tab inserts two spaces at the caret. Marking the key as handled keeps the default
            // focus move to the next control.
            if (e.Key == Key.Tab)
            {
                // Перемещения табигу
                string edit = new string(' ', 2);
                int caretIndex = textBox.CaretIndex;
                // Replacing Text resets the caret, so the caret is restored explicitly to just
                // after the inserted spaces.
                textBox.Text = textBox.Text.Insert(caretIndex, edit);
                textBox.CaretIndex = caretIndex + 2;
                e.Handled = true;
            }
        }

        #region Commands

        private void CreateCommands()
        {
            CreateNewProcess = Analytic31Command.CreateCommand(a => CreateNewProcessExecuted(), a => true
                , "PlusBtnIcon", "PlusBtnDisabledIcon"
                , Properties.Resources.ProcessEditor_CreateCommands_Создать_новый_процесс);

            // Commands that act on the open process can run only while SelectedProcess is set.
            DeleteProcess = Analytic31Command.CreateCommand(a => DeleteProcessExecuted(), a => SelectedProcess != null
                , "MinusBtnIcon", "MinusBtnDisabledIcon"
                , Properties.Resources.ProcessEditor_CreateCommands_Удалить_открытый_процесс);

            CompileProcess = Analytic31Command.CreateCommand(a => CompileProcessExecuted(), a => SelectedProcess != null
                , "PluginCompileIcon", "PluginCompileDisabledIcon"
                , Properties.Resources.ProcessEditor_CreateCommands_Компилировать);
            OpenProcess = Analytic31Command.CreateCommand(a => OpenProcessExecuted(a as string), a => true);
            HelpProcess = Analytic31Command.CreateCommand(a => HelpProcessExecuted(), a => true
                , "HelpIcon", "DisabledHelpIcon"
                , Properties.Resources.ProcessEditor_CreateCommands_Справка);
            InsertCode = Analytic31Command.CreateCommand(a => InsertCodeExecuted(a as string), a => SelectedProcess != null);
            Undo = Analytic31Command.CreateCommand(a => UndoExecuted(), a => SelectedProcess != null
                , "UndoIcon", "DisabledUndoIcon"
                , Properties.Resources.ProcessEditor_CreateCommands_Отменить_все_изменения);
        }
        
        /// <summary>
        /// Reverts the editor to the code last written back to the process, which happens on a
        /// process switch or on compile, and discards later edits.
        /// </summary>
        private void UndoExecuted()
        {
            txtCode.Text = SelectedProcess.Code;
        }

        public IAnalytic31Command Undo { get; private set; }

        public IAnalytic31Command HelpProcess { get; private set; }

        private void HelpProcessExecuted()
        {
            External.RunHelp("/Programming");
        }

        public IAnalytic31Command InsertCode { get; private set; }

        private void InsertCodeExecuted(string s)
        {
            if (string.IsNullOrEmpty(s)) return;

            // The caret index is taken before Text is replaced, because the replacement moves the
            // caret. Inserting a 20-character snippet at offset 50 later selects offsets 50 to 69.
            var index = txtCode.CaretIndex;

            txtCode.Text = txtCode.Text.Insert(txtCode.CaretIndex, s);

            // Focus, scrolling and selection are queued so that they run after the text change has
            // been processed.
            GuiUtils.BeginInvoke(() =>
            {
                txtCode.Focus();
                var pos = txtCode.GetLineIndexFromCharacterIndex(index);
                txtCode.ScrollToLine(pos);
                txtCode.SelectionStart = index;
                txtCode.SelectionLength = s.Length;
            });
        }

        public IAnalytic31Command DeleteProcess { get; private set; }

        private void DeleteProcessExecuted()
        {
            var spi = SelectedProcess;
            if (spi == null)
                return;

            if (GuiUtils.ShowQuestionMessageBox(string.Format(Properties.Resources.ProcessEditor_DeleteProcessExecuted_Вы_действительно_хотите_навсегда_удалить_процесс___0__, spi.Name), 0) == MessageBoxResult.Yes)
            {
                // Setting SelectedProcess to null afterwards goes through the setter, so the
                // editor text is written into the removed process object and then left in the
                // editor.
                Programming.DeleteProcess(SelectedProcess);
                SelectedProcess = null;
            }
        }

        public IAnalytic31Command CreateNewProcess { get; private set; }

        private void CreateNewProcessExecuted()
        {
            var itw = new InputTextWindow();
            itw.Setup(Properties.Resources.ProcessEditor_CreateNewProcessExecuted_Создание_нового_процесса, GetNewProcessName(), Properties.Resources.ProcessEditor_CreateNewProcessExecuted_Имя_нового_процесса);

            // The name check runs inside the dialog. It is detached after the dialog closes, so
            // the window no longer holds a reference to this editor.
            itw.CheckDelegate = CheckName;
            GuiUtils.SetupWindow(itw, VisualHelper.FindVisualParent<Window>(this), true);
            var flg = GuiUtils.ShowDialog(itw, true);

            // ShowDialog yields a nullable bool; only an explicit true creates the process, and
            // the new process becomes the open one.
            if (flg == true)
            {
                SelectedProcess = Programming.CreateNewCustomProcess(itw.InputText);
            }
            itw.CheckDelegate = null;
        }

        private bool CheckName(InputTextWindow window)
        {
            if (string.IsNullOrEmpty(window.InputText))
            {
                GuiUtils.ShowErrorMessageBox(VisualHelper.FindVisualParent<Window>(this), Properties.Resources.ProcessEditor_CheckName_Нельзя_создать_безымянный_процесс, 3);
                return false;
            }
            // Uniqueness is judged by the Id generated from the file-name-valid form of the name,
            // so two names that sanitize to the same text count as duplicates.
            var validName = Utils.MakeFileNameValid(window.InputText);
            if (Programming.GetProcessInfoById(CustomProcessInfo.GenerateId(validName)) != null)
            {
                GuiUtils.ShowErrorMessageBox(VisualHelper.FindVisualParent<Window>(this), string.Format(Properties.Resources.ProcessEditor_CheckName_Процесс_с_именем___0_____уже_существует, validName), 3);
                return false;
            }
            return true;
        }

        private string GetNewProcessName()
        {
            string sourceName = Properties.Resources.ProcessEditor_GetNewProcessName_Новый_процесс;
            string newName = sourceName;
            int count = 1;
            // Appends an increasing counter until no process has the generated Id. If the base
            // name and "base (1)" both exist, the result is "base (2)".
            while (Programming.GetProcessInfoById(CustomProcessInfo.GenerateId(newName)) != null)
            {
                newName = string.Format("{0} ({1})", sourceName, count++);
            }
            return newName;
        }

        public IAnalytic31Command OpenProcess { get; private set; }

        private void OpenProcessExecuted(string processId)
        {
            SelectedProcess = Programming.GetProcessInfoById(processId);
        }

        public IAnalytic31Command CompileProcess { get; private set; }

        private void CompileProcessExecuted()
        {
            // The current editor text is stored in the process before compiling. Any
            // CompileException raised in the try block fills CompileErrors and jumps to the first
            // error; on success the error list is cleared.
            var spi = SelectedProcess;
            try
            {
                spi.NeedCompile = true;
                spi.Code = txtCode.Text;
                var p = spi.Plugin;
                
                CompileErrors = null;

                GuiUtils.ShowInformationMessageBox(Properties.Resources.ProcessEditor_CompileProcessExecuted_Компиляция_выполнена_успешно, 2);
            }
            catch (CompileException ce)
            {
                CompileErrors = ce.Errors;
                GuiUtils.ShowErrorMessageBox(Properties.Resources.ProcessEditor_CompileProcessExecuted_Ошибка_компиляции, 0);
                ShowErrorInCode(ce.Errors.FirstOrDefault());
            }
            catch (Exception e)
            {
                GuiUtils.ShowErrorMessageBox(e.Message, 0);
            }
            // Reached after success and after either caught failure, so Programming is notified of
            // every compile attempt.
            Programming.WasCompiled(spi);
        }

        private void CreateSampleCode()
        {
            Add(Properties.Resources.ProcessEditor_CreateSampleCode_Компоненты, Properties.Resources.SampleCode_Components);
            Add(Properties.Resources.ProcessEditor_CreateSampleCode_Каналы, Properties.Resources.SampleCode_Channels);
            Add(Properties.Resources.ProcessEditor_CreateSampleCode_Колонки, Properties.Resources.SampleCode_Columns);
            Add(Properties.Resources.ProcessEditor_CreateSampleCode_Параметры, Properties.Resources.SampleCode_Parameters);
            Add(Properties.Resources.ProcessEditor_CreateSampleCode_Хроматограмма, Properties.Resources.SampleCode_Chromatogram);
            Add(Properties.Resources.ProcessEditor_CreateSampleCode_Группа_процесса, Properties.Resources.SampleCode_Group);
            Add(Properties.Resources.ProcessEditor_CreateSampleCode_Подключение_DLL, Properties.Resources.SampleCode_Include);
            // The menu is built once from the list, so entries added later do not appear.
            UserControlClasses.CreateMenuItems(buttonSample.MenuItems, _sampleCommands);
        }

        private void Add(string name, string code)
        {
            // The snippet text is the command parameter and the name is the menu label.
            _sampleCommands.Add(new CommandWithParam(InsertCode, code, name));
        }

        #endregion Commands

    }
}
