/*
 * Holds three sets of processing parameters: previous, by method and by planner. Each set is
 * registered with a UniversalStorage under a fixed key and stored as a Base64 serialized string.
 * Loading goes through FromString, which falls back to the Logic default for the matching
 * TypeCombine when the data is empty or unreadable, and otherwise passes the result through
 * Logic.CheckFixProperties.
 */
using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    public class ProcessBySampleSettings
    {
        public ProcessBySampleSettings(UniversalStorage storage)
        {
            // Defaults are set before registering, so each getter has a value to save even if
            // storage never calls the setter.
            ProcessByPrev = Logic.CreateDefault(TypeCombine.Prev);
            ProcessByMethod = Logic.CreateDefault(TypeCombine.ProcessBySample);
            ProcessByPlanner = Logic.CreateDefault(TypeCombine.Planner);

            storage.Register("ProcessByPrev",
                      () => ToString(ProcessByPrev),
                      a => ProcessByPrev = FromString(a as String, TypeCombine.Prev),
                              (object)null);
            storage.Register("ProcessByMethod",
                      () => ToString(ProcessByMethod),
                      a => ProcessByMethod = FromString(a as String, TypeCombine.ProcessBySample),
                              (object)null);
            storage.Register("ProcessByPlanner",
                      () => ToString(ProcessByPlanner),
                      a => ProcessByPlanner = FromString(a as String, TypeCombine.Planner),
                              (object)null);
        }

        private String ToString(ProcessBySampleParams param)
        {
            return Serializer.SerializeToBase64String(param);
        }
        /// <summary>
        /// An empty string, or any exception while decoding or checking, gives a fresh default. For
        /// example, a corrupted stored value for ProcessByPlanner yields the planner default
        /// instead of an error.
        /// </summary>
        private ProcessBySampleParams FromString(string value, TypeCombine type)
        {
            try
            {
                if (String.IsNullOrEmpty(value))
                {
                    return Logic.CreateDefault(type);
                }
                return Logic.CheckFixProperties
                    (Serializer.DeserializeFromBase64String<ProcessBySampleParams>(value), type);
            }
            catch (Exception)
            {
                return Logic.CreateDefault(type);
            }
        }

        public ProcessBySampleParams ProcessByPrev { get; private set; }
        public ProcessBySampleParams ProcessByMethod { get; private set; }
        public ProcessBySampleParams ProcessByPlanner { get; private set; }
    }
}
