/*
 * Logging at three levels; each call takes a description and an optional Action, null by default.
 */
using System;

namespace Welnovel.Chromatogram.Model
{
    public interface ILog
    {
        void Error(string description, Action action = null);
        void Warn(string description, Action action = null);
        void Info(string description, Action action = null);
    }
}
