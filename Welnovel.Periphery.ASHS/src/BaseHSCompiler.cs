/*
 * Builds a flat list of HSElement commands for a headspace program and provides the unit
 * conversions used while filling it. InitCompiler must run first, because it creates the top-level
 * list and the cycle stack. After that, Add and the Compile* helpers append to the innermost open
 * cycle, or to ProgramElements when no cycle is open. curVial is stamped on every element made
 * through Add, so callers set it before adding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.SequencePlayer;

namespace Welnovel.Periphery.ASHS {
  public abstract class BaseHSCompiler<N> {
    protected N curVial;

    protected const ushort ZeroPos = 0;
    protected const int CarretUpPosition = -1;
    protected const int ZeroPistonPosition = 0;

    public const double MultiplierMin = 60.0; // множитель для перевода из минут в секунды

    protected Stack<List<HSElement>> CycleStack { get; private set; }
    protected List<HSElement> ProgramElements { get; private set; }

    protected void InitCompiler() {
      CycleStack = new Stack<List<HSElement>>();
      ProgramElements = new List<HSElement>();

    }

    protected List<HSElement> GetProgramElements() {
      return CycleStack.Any() ? CycleStack.Peek() : ProgramElements;
    }

    /// <summary>
    /// Omitted parameters become 0 here, unlike the int.MinValue defaults of the HSElement
    /// constructor.
    /// </summary>
    protected void Add(HSCommand command, int parameter = 0, int parameter2 = 0, int parameter3 = 0) {
      GetProgramElements().Add(new HSElement(curVial, command, parameter, parameter2, parameter3));
    }

    public void BeginCycle() {
      CycleStack.Push(new List<HSElement>());
    }

    /// <summary>
    /// The body is appended count times, and a count of 0 or less discards it. HSTimer and
    /// HSEnterProbe items go in as the same instances on every pass; every other item goes in as a
    /// new HSElement copy. Pop runs first, so nested cycles unroll into their enclosing list.
    /// </summary>
    public void EndCycle(int count) {
      var cyclePart = CycleStack.Pop();
      var pe = GetProgramElements();
      while (count > 0) {
        foreach (var el in cyclePart) {
          var timer = el as HSTimer;
          var enrer = el as HSEnterProbe;
          pe.Add(timer ?? (enrer ?? new HSElement(el)));
        }
        count--;
      }
    }

    public static int Minutes2ASTime(double value) {
      // Minutes become whole seconds, with halves rounded away from zero: 1.5 gives 90, and 0.0125
      // gives 0.75, which rounds to 1.
      return (int)Math.Round(value * MultiplierMin, MidpointRounding.AwayFromZero);
    }

    protected int Sec2HSTime(double sec) {
      // Rounds seconds to an integer, so 2.5 gives 3.
      return (int)Math.Round(sec, MidpointRounding.AwayFromZero);
    }

    public static int ToAsTemperature(double value) {
      // Converts to tenths of a degree: 37.25 gives 372.5, which rounds to 373.
      return (int)Math.Round(value * 10d, MidpointRounding.AwayFromZero);
    }

    public SeqObject[] CompileTempMethod(double thermostatTemp,
                                                double syringeTemp,
                                                double needleTemp,
                                                bool init = false) {
      // Without init, the temperature command joins whatever program is current. The returned
      // array is always the top-level list, even while a cycle is open.
      if (init) {
        InitCompiler();
      }
      Add(HSCommand.Temperature, ToAsTemperature(thermostatTemp), ToAsTemperature(syringeTemp), ToAsTemperature(needleTemp));
      var r = ProgramElements.ToArray();
      return r;
    }


    /// <summary>
    /// Компиляция настроек шейкера
    /// </summary>
    /// <param name="shaker"></param>
    protected void CompileShaker(ShakerParam shaker = null) {
      // A null or inactive shaker still yields an HSShaker, with zero frequency and zero times.
      GetProgramElements().Add(shaker?.IsActive == true
        ? new HSShaker((int)shaker.ShakerFrequency, Sec2HSTime(shaker.ShakerTimeOn), Sec2HSTime(shaker.ShakerTimeOff))
        : new HSShaker());
    }

    protected void CompileDelay(double timeout, int numTimer) {
      var ms = Minutes2ASTime(timeout);
      // Durations that round to 0 s or less emit nothing. Otherwise a timer numbered numTimer is
      // set, followed by a WaitTimer on that number.
      if (ms <= 0) {
        return;
      }
      GetProgramElements().Add(new HSTimer(curVial, numTimer, ms, 0));
      Add(HSCommand.WaitTimer, numTimer);
    }

    /// <summary>
    /// Перемещение робота к позиции лотка с пробирками
    /// </summary>
    /// <param name="vialNumber"></param>
    protected void CompileMoveToVial(int vialNumber) {
      Add(HSCommand.MoveToVial, vialNumber);
    }

    protected void CompileMoveToIncubator(IHSVial vial) {
      Add(HSCommand.MoveToIncubator, GetIncubatorPosition(vial));
    }

    protected virtual int GetIncubatorPosition(IHSVial vial) {
      // Converts IncubatorNumber to a zero-based position clamped at 0, so 3 gives 2 and 0 gives
      // 0.
      return Math.Max(vial.IncubatorNumber - 1, 0);
    }

    protected void CompileValveOn() {
      Add(HSCommand.Valve, 1);
    }

    protected void CompileValveOff() {
      Add(HSCommand.Valve, 0);
    }


  }
}
