/*
 * Declares the steps for building an autosampler program: sequence start, cycles, cassette,
 * carriage and piston moves, GC start and stop, timers, stopwatches, waits, and valve and state
 * steps. Finish returns the built result as a byte array.
 */
using System;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon
{
    public interface IASCompiler
    {
        void StartSequence(bool soft = false);
        void BeginCycle(int count);
        void EndCycle(int count);
        void MoveCassete(ushort[] positions);
        void MoveCassete(ushort position, PositionPurpose? purpose = null);
        void TopWashingMoveCassete(ushort[] positions);
        /// <summary>
        /// Any enum value is accepted, such as SpecialVials, whose plugin names share values
        /// (WashA, VialSlow and UpWash all equal A). The number alone therefore cannot tell which
        /// plugin's name was meant.
        /// </summary>
        void MoveCassete(Enum vial);
        void MoveCarretBySensors(SensorPosition position, byte speed);
        void MoveCarretBySteps(int position, byte speed);
        void MoveCarretByDepth(double depth, byte speed);
        void MoveCarretByEvaporatorDepth(double depth, double max, byte speed);
        void MovePiston(short position, int speed);
        /// <summary>
        /// Each piston move comes in two forms: an int speed, and a ushort speed in the Hz-suffixed
        /// form.
        /// </summary>
        void MovePistonHz(short position, ushort speed);
        void MovePistonByVolume(double volume, int speed);
        void MovePistonByVolumeHz(double volume, ushort speed);
        void MovePistonToWashUpPosition(int speed);
        void MovePistonToWashUpPositionHz(ushort speed);
        void MovePistonToDown(int speed);
        void MovePistonToDownHz(ushort speed);
        bool EnterProbe(double depth, int speed, double timeBefore, double timeAfter, int startChannel, double sampleVolume, int evaporatorPosition = 0);
        void StartGC(int startChannel);
        void StopGC();
        void Wait(uint time);
        void WaitTime(double time);
        void StartTimer(byte num, double time);
        void WaitEndTimer(byte num);
        void Valve(ValveState state);
        void SetState(byte state);
        void WaitOnNewState(double delay);
        void MoveToEvaporator(byte num);
        byte[] Finish();
        void SetStage(int stage);
		/// <summary>
		/// In Goal, SampleNeedle equals Extended and SlivNeedle equals Compact, so either name
		/// passes the same value.
		/// </summary>
		void SetGoal(Goal goal);
	    void StartStopwatch(int num);
	    void FinishStopwatch(int num);
        void SmartWait(double time);
        void GetFreeVial();
        void MoveToLoadPosition(ushort position);
        void CheckVialPosition(ushort position);
    }
}
