/*
 * Implements ILog with empty Error, Warn and Info bodies, so every description and action passed
 * in is ignored.
 */
using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public class FakeLog : ILog
    {
        public void Error(string description, Action action = null)
        {
        }

        public void Warn(string description, Action action = null)
        {
        }

        public void Info(string description, Action action = null)
        {
        }
    }
}
