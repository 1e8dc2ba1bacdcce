/*
 * Moves one injection event between the model and Tbl_Events. Export resolves a missing sensor Id
 * from the sensor name and inserts one event row. Import fills the event from the current reader
 * row and then looks up the sensor name by its Id.
 */
using System;
using Welnovel.Converter.CommonTypes.Helpers;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    public class Analytic2Event : EventBase
    {
        /// <summary>Преобразование наследуемого класса</summary>
        /// <param name="target">Преобразуемый класс</param>
        /// <param name="parentResult">Результат обработки родительского класса</param>
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                var dataPack = (Analytic2ProjectDataPack)parentResult;
                var provider = ((Analytic2ProjectDataPack)parentResult).Provider;

                // Only the sensor name is matched here, while channels also match the unit; if
                // nothing matches, SensorId stays empty.
                if (string.IsNullOrEmpty(SensorId))
                {
                    var dataTable = provider.GetTable("SELECT Id FROM Tbl_Sensors WHERE (Name = @name)", new FbParameter("@name", SensorName ?? ""));
                    if (dataTable.Rows.Count > 0)
                        SensorId = GuidPacker.Unpack(dataTable.Rows[0]["Id"].ToString());
                }

                // No existence check is made before this insert, unlike the sensor and channel
                // rows written by Analytic2Channel.
                var columns = new[] { "Id", "InjectionId", "SensorId", "EventTypeId", "EventTime", "EventValue" };
                // A missing EventTime is written as the default value of its type.
                var values = new object[] { GuidPacker.Pack(Id), dataPack.InjectionId, GuidPacker.Pack(SensorId), EventType, EventTime.GetValueOrDefault(), EventValue };
                provider.InsertRecord("Tbl_Events", columns, values);
            }
            catch(Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{B05965AC-9B73-4BAA-A4FC-31369B8A7703}");
            }
            // The result is null whether or not the insert succeeded.
            return null;
        }

        /// <summary>Инициализация наследуемого класса</summary>
        /// <param name="source">Исходные данные для инициализации</param>
        /// <param name="parentResult">Результат обработки родительского класса</param>
        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                var reader = parentResult as FbDataReader;
                if (reader == null)
                    return parentResult;

                // Id and SensorId are unpacked from their stored form, while InjectionId is kept
                // exactly as stored.
                Id = GuidPacker.Unpack(ObjToStringDef(reader["Id"], ""));
                SensorId = GuidPacker.Unpack(ObjToStringDef(reader["SensorId"], ""));
                InjectionId = ObjToStringDef(reader["InjectionId"], "");
                EventType = ObjToIntDef(reader["EventTypeId"], 0);
                EventTime = ObjToDoubleDef(reader["EventTime"], 0).GetValueOrDefault();
                EventValue = ObjToDoubleDef(reader["EventValue"], 0).GetValueOrDefault();
                
                // The name lookup needs both a sensor Id and a source pack that supplies the
                // provider; otherwise SensorName keeps its previous value.
                if (!string.IsNullOrEmpty(SensorId))
                {
                    var dataPack = source as Analytic2ProjectDataPack;
                    if (dataPack != null)
                    {
                        var dataTable = dataPack.Provider.GetTable("SELECT Name FROM Tbl_Sensors Where Id=@id", new FbParameter("@id", GuidPacker.Pack(SensorId)));
                        if (dataTable.Rows.Count > 0)
                            SensorName = dataTable.Rows[0]["Name"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{8D6C2464-FB31-479E-B32E-F0C1F26AB719}");
            }
            return parentResult;
        }
    }
}
