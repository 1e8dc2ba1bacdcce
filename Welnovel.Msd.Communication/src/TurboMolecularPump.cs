/*
 * Identifies the turbomolecular pump by sending text commands through the query delegate and
 * parsing the replies into Name, Version and MaxRpm. Changes are raised as notifications through
 * SetProperty. Query first tries one combined command, then three separate commands, and last a
 * fixed identity chosen from the diagnostic vacuum config.
 */
using System;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication
{
    public class TurboMolecularPump : NotifyPropertyChanged
    {
        private readonly Func<byte[], byte[]> _query;

        private string _name;

        private string _version;

        private int _maxRpm;

        public string Name
        {
            get { return _name; }
            private set { SetProperty(ref _name, value); }
        }

        public string Version
        {
            get { return _version; }
            private set { SetProperty(ref _version, value); }
        }

        public int MaxRpm
        {
            get { return _maxRpm; }
            private set { SetProperty(ref _maxRpm, value); }
        }

        private double _rotationPercent = double.NaN;

        public double RotationPercent
        {
            get { return _rotationPercent; }
            internal set { SetProperty(ref _rotationPercent, value); }
        }

        internal bool IsQueried => Name != null;

        internal void Query(DiagnosticReadable diagnostic)
        {
            // Resetting first makes Name non-null, so IsQueried is true after any call, even when
            // every attempt fails.
            Name = string.Empty;
            Version = string.Empty;
            MaxRpm = 0;
            RotationPercent = double.NaN;

            var encoding = Globals.Encoding;
            var bytes = _query(encoding.GetBytes("?S851\r"));

            if (bytes != null)
            {
                var response = encoding.GetString(bytes);

                if (response.StartsWith("=S851 "))
                {
                    // Example: "=S851 P1;2.0;1500\r" gives Name P1, Version 2.0 and MaxRpm 1500.
                    // Any other field count falls through to the next attempt.
                    var parts = response.Remove(0, 6).TrimEnd('\r').Split(';');

                    if (parts.Length == 3)
                    {
                        Name = parts[0];
                        Version = parts[1];
                        // A non-numeric speed field leaves the maximum speed at zero.
                        int maxRpm;
                        MaxRpm = int.TryParse(parts[2], out maxRpm) ? maxRpm : 0;

                        return;
                    }
                }
            }

            Func<string, string, string> query = (command, start) =>
            {
                var bytesValue = _query(encoding.GetBytes(command + "\r"));

                if (bytesValue == null)
                {
                    return string.Empty;
                }

                var value = encoding.GetString(bytesValue).TrimEnd('\r');

                // A usable reply is the expected prefix, then a two-digit length, then the value;
                // for example, the prefix plus "03ABC" returns ABC. A non-numeric length, or one
                // that runs past the end of the reply, throws.
                if (value.Length < start.Length + 2 || !value.StartsWith(start))
                {
                    return string.Empty;
                }

                var length = int.Parse(value.Substring(start.Length, 2));

                return value.Substring(start.Length + 2, length);
            };

            var name = query("0010034902=?111", "00110349");

            // An empty name means this protocol did not answer.
            if (!string.IsNullOrEmpty(name))
            {
                Name = name;
                Version = query("0010031202=?101", "00110312");
                // An empty or non-numeric reply leaves the maximum speed at zero.
                int maxRpm;
                MaxRpm = int.TryParse(query("0010030802=?106", "00110308"), out maxRpm) ? maxRpm : 0;

                return;
            }

            // Only the soft-start flag picks a fixed name and speed here. Otherwise Name and
            // Version stay empty and MaxRpm stays zero.
            if (diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.SoftStart))
            {
                Name = "KYKY";
                MaxRpm = 850;
            }
        }

        /// <summary>
        /// The query delegate takes the command bytes and returns the reply bytes, or null when
        /// there is no reply.
        /// </summary>
        internal TurboMolecularPump(Func<byte[], byte[]> query)
        {
            _query = query;
        }
    }
}
