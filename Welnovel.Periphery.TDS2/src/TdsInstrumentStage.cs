using System.Xml.Serialization;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Common;

namespace Welnovel.Periphery.TDS2
{
    /// <summary>
    /// Every stage carries an explicit number from 0 to 24. Null = 0 is also the value of an
    /// unassigned field. Waiting = 1 and WaitingStage = 22 are separate codes, as are Tightness = 3
    /// and CheckingTightness = 19, so they must not be merged. ManipulatorAction1 to 4 take the
    /// consecutive codes 12 to 15.
    /// </summary>
    public enum TdsInstrumentStage
    {
        Null = 0,               //Возможно, никогда не участвует в данном приборе
        Waiting = 1,            //Кратковременное состояние между циклами измерений
        Preparing = 2,          //Подготовка прибора к анализу - предварительный прогрев и напуск газов
        Tightness = 3,          //Проверка герметичности
        Desorbtion = 4,         //Термодесорбция
        Analysis = 5,           //Анализ эффушировавших из трубки соединений
        Cleaning = 6,           //Обратная продувка трубки
        Ready = 7,
        Blowing = 8,
        Conditioning = 9,
        Checking = 10,
        Demo = 11,
        ManipulatorAction1 = 12,
        ManipulatorAction2 = 13,
        ManipulatorAction3 = 14,
        ManipulatorAction4 = 15,
        PreparingReserve = 16,
        CleaningTrap = 17,
        TrapTest = 18,
        CheckingTightness = 19, //Идет проверка герметичности
        ValveInitialization = 20,
        Annealing = 21,
        WaitingStage = 22,
        Pause = 23,
        Eco = 24,
    }
}
