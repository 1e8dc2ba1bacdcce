using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    /// <summary>
    /// Представляет методы расширения для удобного коирования экземпляров <see cref="ParamInfo"/>
    /// </summary>
    public static class ParamInfoCloneHelper
    {
        /// <summary>
        /// Определяет метод расширения для удобного клонирования описателя <see cref="ParamInfo"/>
        /// </summary>
        /// <typeparam name="T">Тип клонируемого описателя</typeparam>
        /// <param name="source">Клонируемый описатель</param>
        /// <returns>Копия описателя</returns>
        public static T Clone<T>(T source) where T : ParamInfo
        {
            // RangeInfo is tested before the more general checks so that the clone keeps the
            // concrete descriptor type. The constructor call is followed by a property-by-property
            // copy.
            if (source is RangeInfo) {
                var rangeInfo = new RangeInfo(source);
                source.CopyTo(rangeInfo);
                return rangeInfo as T;
            } if (source is EnumInfo) {
                var enumInfo = new EnumInfo(source);
                source.CopyTo(enumInfo);
                return enumInfo as T;
            } if (source is ProgInfo) {
                var progInfo = new ProgInfo(source);
                source.CopyTo(progInfo);
                return progInfo as T;
            } 
            // Fallback for a plain ParamInfo or any other subtype not listed above. A subtype gets
            // cloned as a base ParamInfo, so "as T" yields null.
            var paramInfo = new ParamInfo(source.Id.DeviceId, source.Id.ParamId, source.Device);
            source.CopyTo(paramInfo);
            return paramInfo as T;
        }
    }
}
