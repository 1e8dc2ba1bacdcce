/*
 * Writes firmware images to the instrument's main and vacuum controllers while the instrument
 * reports that it is waiting for ROM, and lets the user leave that mode. Each of the two selectors
 * holds a chosen file and a check that compares the file's type and hardware version with what the
 * connected device reports. Write sends each ticked image in turn on the calling thread, pumping
 * UI events so that progress text appears. Exit leaves ROM mode and replaces the global instrument
 * with a reconnected one.
 */
using System.Windows.Input;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Properties;

namespace Welnovel.Msd.Tuner.Pages
{
    internal class RomPageViewModel : NotifyPropertyChanged
    {
        private readonly RomSelector _mainRom;
        private readonly RomSelector _vacuumRom;

        /// <summary>
        /// Returns false when there is no instrument or no identify data, so Write and Exit stay
        /// disabled until the connection reports the waiting-for-ROM flag.
        /// </summary>
        private static bool IsWaitingForRom
        {
            get
            {
                var msd = Globals.Msd;
                if (msd != null)
                {
                    var info = msd.Connection.Identify;
                    if (info != null)
                        return info.Flags.HasFlag(IdentifyFlags.WaitingForRom);
                }
                return false;
            }
        }

        public RomSelector MainRom
        {
            get { return _mainRom; }
        }

        public RomSelector VacuumRom
        {
            get { return _vacuumRom; }
        }

        public ICommand Write
        {
            get
            {
                return new Command(
                    OnWrite,
                    delegate
                    {
                        return IsWaitingForRom && (MainRom.IsChecked || VacuumRom.IsChecked);
                    }
                    );
            }
        }


        private void OnWrite(object obj)
        {
            var msd = Globals.Msd;
            if (msd == null)
                return;

            var writing = Resources.Msg_Writing;
            var error = Resources.Msg_Error;
            // The cursor is restored in finally, so a failed file read or send does not leave the
            // wait cursor on.
            var savedCursor = Mouse.OverrideCursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (MainRom.IsChecked)
                {
                    MainRom.Result = writing;
                    // Lets the "writing" text render before the blocking send, which runs on this
                    // same thread.
                    Wpf.DoEvents();
                    // The whole file is read into memory first. A read error throws, which skips
                    // the vacuum write, and the result shows "OK" or the error text.
                    MainRom.Result = msd.Connection.SendMainRom(System.IO.File.ReadAllBytes(MainRom.FileName)) ? "OK" : error;
                    // The box is unticked after any completed send, whether it succeeded or not,
                    // so pressing Write again does not resend the image.
                    MainRom.IsChecked = false;
                    Wpf.DoEvents();
                }
                // Runs after the main image whatever the main result was; the two writes are
                // independent.
                if (VacuumRom.IsChecked)
                {
                    VacuumRom.Result = writing;
                    Wpf.DoEvents();
                    VacuumRom.Result = msd.Connection.SendVacuumRom(System.IO.File.ReadAllBytes(VacuumRom.FileName)) ? "OK" : error;
                    VacuumRom.IsChecked = false;
                    Wpf.DoEvents();
                }
            }
            finally
            {
                Mouse.OverrideCursor = savedCursor;
            }
        }
        
        public ICommand Exit
        {
            get
            {
                return new Command(
                    OnExit,
                    delegate
                    {
                        return IsWaitingForRom;
                    }
                    );
            }
        }

        private static void OnExit(object obj)
        {
            var msd = Globals.Msd;
            if (msd == null)
                return;

            // ROM mode is exited before reconnecting, and Globals.Msd is replaced by the object
            // that Reconnect returns.
            msd.Connection.ExitRom();
            // The null is cast so that the ConnectionInfo overload of Reconnect is chosen.
            Globals.Msd = msd.Reconnect((ConnectionInfo)null);
        }

        public RomPageViewModel()
        {
            // The selectors read the instrument that is current at each check, so a later
            // reconnect is picked up by these checks.
            _mainRom = new RomSelector(
                delegate(RomSelector selector)
                {
                    var msd = Globals.Msd;
                    // A selection is rejected when there is no instrument or when the file gave no
                    // info.
                    if (msd == null || selector.Info == null)
                        return false;
                    var id = msd.Connection.Identify;
                    return id != null &&
                        selector.Info.Type == id.Type &&
                        selector.Info.Hardware == id.HardVersion;
                }
                );

            _vacuumRom = new RomSelector(
                delegate(RomSelector selector)
                {
                    var msd = Globals.Msd;
                    if (msd == null || selector.Info == null)
                        return false;
                    // Unlike the main check, this calls a query on the connection each time
                    // instead of reading the Identify property.
                    var vh = msd.Connection.QueryVacuumHardware();
                    return vh != null &&
                        selector.Info.Type == vh.Type &&
                        selector.Info.Hardware == vh.HardVersion;
                }
                );
        }
    }
}
