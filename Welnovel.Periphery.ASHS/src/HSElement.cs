/*
 * Defines the command records that the compiler emits as SeqObjects. Each record carries a
 * command, up to three integer parameters and the vial it belongs to. Subclasses keep extra data
 * in their own properties. They also expose timer timeouts, shaker on/off times and warm times
 * through Parameter and Parameter2, so code that reads only the base fields still sees those
 * values.
 */
using System.Collections.Generic;
using Welnovel.Periphery.SequencePlayer;

namespace Welnovel.Periphery.ASHS {
  public class HSElement : SeqObject {
    /// <summary>
    /// Omitted parameters default to int.MinValue, whereas BaseHSCompiler.Add passes 0 for omitted
    /// ones.
    /// </summary>
    public HSElement(object vial, HSCommand command, int parameter = int.MinValue, int parameter2 = int.MinValue,
      int parameter3 = int.MinValue) {
      Command = command;
      Parameter = parameter;
      Parameter2 = parameter2;
      Parameter3 = parameter3;
      Vial = vial;
    }

    /// <summary>
    /// Copies only the five base values into a plain HSElement. OrdinalNumber and anything a
    /// subclass adds are not carried over.
    /// </summary>
    public HSElement(HSElement el) {
      Command = el.Command;
      Parameter = el.Parameter;
      Parameter2 = el.Parameter2;
      Parameter3 = el.Parameter3;
      Vial = el.Vial;
    }

    public object Vial { get; private set; }
    public HSCommand Command { get; private set; }
    public int Parameter { get; set; }
    public int Parameter2 { get; set; }
    public int Parameter3 { get; set; }

    /// <summary>
    /// Position in the final program, assigned from 0 by HSHiCompiler.Compile after compilation.
    /// </summary>
    public int OrdinalNumber { get; set; }
  }

  /// <summary>
  /// Описывает программный таймер
  /// </summary>
  public class HSTimer : HSElement {
    /// <summary>
    /// The timeout goes into Parameter and absTime into Parameter2. NumTimer is the number that a
    /// later WaitTimer refers to.
    /// </summary>
    public HSTimer(object curVial, int numTimer, int timeout, int absTime) : base(curVial, HSCommand.Timer, timeout, absTime) {
      NumTimer = numTimer;
    }

    public int NumTimer { get; private set; }
    public int Timeout => Parameter;
    public int AbsTime => Parameter2;

  }

  public class HSEnterProbe : HSElement {

    private Dictionary<SeqenceErrors, HSElement[]> _alt;

    private HSEnterProbe(HSElement el) : base(el) {
    }

    /// <summary>
    /// Unit conversions arrive as delegates. Depth and speed are stored in their own properties,
    /// and the warm times pass through sec2HSTime into Parameter and Parameter2.
    /// </summary>
    public HSEnterProbe(object vial, InjectionHS injection, int evaporatorNumber, int startChannel, System.Func<double, int> carretSteps, System.Func<double, int> volumeSpeed, System.Func<double, int> sec2HSTime) :
      base(vial, HSCommand.EnterProbe) {
      EvaporatorDepth = carretSteps(injection.EvaporatorDepth);
      Speed = volumeSpeed(injection.Speed);
      StartChannel = startChannel;
      EvaporatorNumber = evaporatorNumber;
      WarmTimeBefore = sec2HSTime(injection.WarmTimeBefore);
      WarmTimeAfter = sec2HSTime(injection.WarmTimeAfter);
    }
    public int Speed { get; private set; }
    public int StartChannel { get; private set; }
    public int EvaporatorNumber { get; private set; }
    public int EvaporatorDepth { get; private set; }

    public int WarmTimeBefore {
      get => Parameter;
      private set => Parameter = value;
    }
    public int WarmTimeAfter {
      get => Parameter2;
      private set => Parameter2 = value;
    }
    /// <summary>
    /// Старт аппаратно от сигнала с устройства
    /// </summary>
    public bool HardwareStart { get; set; }

    /// <summary>
    /// Программа должна подать старт программно
    /// </summary>
    public bool CallStart => !HardwareStart || ForceStart;

    /// <summary>
    /// Форсированный вызов старта
    /// </summary>
    public bool ForceStart { get; set; }

    /// <summary>
    /// Элемент команд, которые должны выполниться вместо текущей команды, если произошла ошибка
    /// </summary>
    public Dictionary<SeqenceErrors, HSElement[]> Alt => _alt ?? (_alt = new Dictionary<SeqenceErrors, HSElement[]>());

  }

  public class HSShaker : HSElement {

    private HSShaker(HSElement el) : base(el) {
    }

    /// <summary>
    /// Vial is null for shaker elements. timeOn and timeOff are stored in Parameter and Parameter2.
    /// </summary>
    public HSShaker(int freq, int timeOn, int timeOff) : base(null, HSCommand.Shaker, timeOn, timeOff) {
      Freq = freq;
    }

    /// <summary>
    /// Sets zero frequency and zero on/off times.
    /// </summary>
    public HSShaker() : base(null, HSCommand.Shaker, 0, 0) {
      Freq = 0;
    }

    public int Freq { get; private set; }
    /// <summary>
    /// Время в секундах 00.00
    /// </summary>
    public int TimeOn => Parameter;
    /// <summary>
    /// Время в секундах 00.00
    /// </summary>
    public int TimeOff => Parameter2;
  }
  /// <summary>
  /// Команда выполняющая точку сохранения SeqWorkflow.
  /// При её выполнении предыдущий шаг считается выполненным и последовательность переходит к выполнению команды следующего шага
  /// </summary>
  public class HSWorkflowCheckPointElement : HSElement {
    /// <summary>
    /// No parameters are passed, so Parameter through Parameter3 hold int.MinValue.
    /// </summary>
    public HSWorkflowCheckPointElement(object curVial, string info) : base(curVial, HSCommand.WorkflowInfo) {
      Info = info;
    }

    public string Info { get; private set; }
  }
}
