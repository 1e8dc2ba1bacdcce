/*
 * Provides static builders for service-mode command frames. Every frame comes from
 * ServiceExportCadr.Create, and every command except the mode switch itself first sets Mode to on
 * and then writes its own field. The 24 variants build the same frame and return Utils.WrapC0C1
 * applied to its WorkArray, not the frame object. Boolean switches are written as 1 for on and 2
 * for off.
 */
using System;
using Welnovel.Periphery.Connection;

namespace Welnovel.Periphery.ASService
{
    public static class Service
    {
        public static ServiceExportCadr TurnServiceMode(bool on)
        {
            return CreateBoolCadr(ServiceExportId.Mode, on);
        }

        public static byte[] TurnService24Mode(bool on)
        {
            return Utils.WrapC0C1(TurnServiceMode(on).WorkArray);
        }

        public static ServiceExportCadr TurnClapan(bool on)
        {
            return CreateBoolCadr(ServiceExportId.Clapan, on);
        }

        public static ServiceExportCadr TurnClapan(ClapanTest test)
        {
            // Any ClapanTest value other than On turns the valve field off (value 2).
            return TurnClapan(test == ClapanTest.On);
        }

        public static byte[] TurnClapan24(ClapanTest test)
        {
            return Utils.WrapC0C1(TurnClapan(test).WorkArray);
        }

        public static ServiceExportCadr TestEngine(EngineTest test)
        {
            // The engine test is a mode-on frame whose Engine field holds the passed enum value.
            ServiceExportCadr cadr = TurnServiceMode(true);
            cadr.SetValue(ServiceExportId.Engine, test);
            return cadr;
        }

        public static byte[] TestEngine24(EngineTest test)
        {
            return Utils.WrapC0C1(TestEngine(test).WorkArray);
        }

        public static ServiceExportCadr GetClibrationPos(PosType posType)
        {
            ServiceExportCadr cadr = TurnServiceMode(true);
            cadr.SetValue(ServiceExportId.CalibrationPosition, posType);
            return cadr;
        }

        /// <summary>
        /// This method takes no argument and always requests the Vial1 position.
        /// </summary>
        public static byte[] GetCalibration24Pos()
        {
            ServiceExportCadr cadr = TurnServiceMode(true);
            cadr.SetValue(ServiceExportId.CalibrationPosition, Pos24Type.Vial1);
            return Utils.WrapC0C1(cadr.WorkArray);
        }

        public static ServiceExportCadr MoveCalibrationPos(PosType posType)
        {
            ServiceExportCadr cadr = TurnServiceMode(true);
            cadr.SetValue(ServiceExportId.CalibrationZ, posType);
            return cadr;
        }

        public static byte[] MoveCalibration24Pos(Pos24Type pos24Type)
        {
            ServiceExportCadr cadr = TurnServiceMode(true);
            cadr.SetValue(ServiceExportId.CalibrationZ, pos24Type);
            return Utils.WrapC0C1(cadr.WorkArray);
        }

        public static ServiceExportCadr ResetCalibration()
        {
            ServiceExportCadr cadr = TurnServiceMode(true);
            // A reset is requested by writing 1 into ResetCalibrationPosition on a mode-on frame.
            cadr.SetValue(ServiceExportId.ResetCalibrationPosition, 1);
            return cadr;
        }

        public static byte[] ResetCalibration24()
        {
            return Utils.WrapC0C1(ResetCalibration().WorkArray);
        }

        static ServiceExportCadr CreateBoolCadr(Enum id, bool value)
        {
            // Only Mode starts from a bare frame; any other id first gets a mode-on frame, so this
            // recursion stops after one level. For example, TurnClapan(false) yields Id 0xF1, Mode
            // 1, Clapan 2.
            ServiceExportCadr cadr = Equals(ServiceExportId.Mode, id) ? ServiceExportCadr.Create() : TurnServiceMode(true);
            // The off state is encoded as 2, not 0.
            cadr.SetValue(id, value ? 1 : 2);
            return cadr;
        }
    }
}
