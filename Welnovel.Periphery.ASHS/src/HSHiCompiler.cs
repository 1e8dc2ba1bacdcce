/*
 * Schedules a batch of headspace vials in time and turns that schedule into a program of HSElement
 * commands. RecalcAllStartTime walks the vials in order and picks each start from the thermostat's
 * free incubator time, the per-column times in ChEndTime and ChDoubleInjectionTime, and any
 * offset. It then moves the start later until the vial's busy ranges no longer collide with a
 * shared RangeLine. Compile(OptimizeResult) replays those ranges in time order, framing each step
 * with a schedule timer and a wait. Compile(vials, …) runs both steps, keeps the schedule in
 * CompiledResult, numbers the elements and appends a reset element.
 */
using System;
using RangeType = Welnovel.Panel.Periphery.ASHeadSpace.RangeType;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.SequencePlayer;

namespace Welnovel.Periphery.ASHS {
  public class HSHiCompiler<N> : BaseHSCompiler<N> where N : IHSVial

  {
    // стандартные параметры СД, используются в процессе расчёта параметров программы
    public const int DefaultDeviceTime = 27;
    public const int DefaultSyringeMoveTime = 5;
    public const int DefaultMoveTime = 13;

    #region параметры СД, могут изменяться в процессе работы программы под конкретное СД и его параметры, в зависимости от ASHS-X или ASHS-IQ
    // количество шагов перемещения каретки при определении интервалов времени в компиляторе
    public int ASDefaultMoveTime { get; set; }
    // интервал времени перемещения шторки в ходе подготовки пробы и ввода в КХ
    public int ASDefaultSyringeMoveTime { get; set; }
    // интервал тайминга начального сброса устройства (вакууммирование)
    public int ASDefaultDeviceTime { get; set; }
    #endregion

    // количество колонок
    public int ChannelsCount = 4;

    /// <summary>
    /// конец процедуры ввода для каждой колонки
    /// </summary>
    private readonly int[] ChEndTime;
    /// <summary>
    /// время инжекции с учётом времени задержки
    /// </summary>
    private readonly int[] ChDoubleInjectionTime;

    /// <summary>
    /// The per-column arrays are indexed by StartChannel directly; columns are numbered from 1
    /// (0 marks an extra vial), so they hold count + 1 entries.
    /// </summary>
    public HSHiCompiler(int count) {
      ASDefaultDeviceTime = DefaultDeviceTime;
      ASDefaultSyringeMoveTime = DefaultSyringeMoveTime;
      ASDefaultMoveTime = DefaultMoveTime;
      ChannelsCount = count;
      // Indexed by StartChannel from 0 through ChannelsCount, which is exactly the range
      // ResetAllTimes walks.
      ChEndTime = new int[ChannelsCount + 1];
      ChDoubleInjectionTime = new int[ChannelsCount + 1];
    }

    /// <summary>
    /// Добавляет команду входа в испаритель
    /// </summary>
    /// <param name="injection"></param>
    /// <param name="evaporatorNumber">Номер испарителя</param>
    /// <param name="startChannel">Номер колонки</param>
    /// <param name="carretSteps">Метод из шагов каретки в миллиметры</param>
    /// <param name="volumeSpeed">Метод из скорости в шагах в секунду</param>
    /// <param name="hardwareStart">Старт аппаратно от сигнала с устройства</param>
    private void Injection(InjectionHS injection, int evaporatorNumber, int startChannel, Func<double, int> carretSteps, Func<double, int> volumeSpeed, bool hardwareStart) {
      // A DeviceNotReady vial gets the CompileSlivProbe steps instead of an HSEnterProbe. Compile
      // passes its millimetre conversion in as carretSteps, and it is used for the vial depth
      // here.
      if (curVial.Error.Contains(HSVialError.DeviceNotReady)) {
        var elements = GetProgramElements();
        var el = CompileSlivProbe(curVial, carretSteps(curVial.Method.Sampling.VialDepth), volumeSpeed(curVial.Method.Sampling.Speed));
        elements.AddRange(el);
        return;
      }
      var iElement = new HSEnterProbe(curVial, injection, evaporatorNumber, startChannel, carretSteps, volumeSpeed, Sec2HSTime) {
        HardwareStart = hardwareStart
      };
      var pe = GetProgramElements();
      pe.Add(iElement);
    }

    /// <summary>
    /// Скомпилировать автосемплер для ввода вместо СД с номером номер visibleVialNumber
    /// </summary>
    /// <param name="vial"></param>
    /// <param name="vialDepth"></param>
    /// <param name="speed"></param>
    /// <returns></returns>
    private HSElement[] CompileSlivProbe(N vial, int vialDepth, int speed) {
      // Four steps: move to the incubator by its raw IncubatorNumber, lower the carriage to
      // vialDepth, move the piston to 0 at speed, and return the carriage to -1, the same value as
      // CarretUpPosition.
      var r = new List<HSElement>() {
                                      new HSElement(vial, HSCommand.MoveToIncubator, vial.IncubatorNumber),
                                      new HSElement(vial, HSCommand.MoveCarret, vialDepth),
                                      new HSElement(vial, HSCommand.MovePiston, 0, speed),
                                      new HSElement(vial, HSCommand.MoveCarret, -1)
                                    };

      return r.ToArray();
    }

    private void ResetAllTimes() {
      for (int i = 0; i <= ChannelsCount; i++) {
        ChEndTime[i] = 0;
        ChDoubleInjectionTime[i] = 0;
      }
    }

    public SeqObject[] Compile(IEnumerable<N> vials, HSConfig config, int timeOffset = 0) {
      // config.UseThermostatPositions is taken as the list of incubator positions.
      return Compile(vials, config, config.UseThermostatPositions, timeOffset);
    }


    public SeqObject[] Compile(IEnumerable<N> vials, HSConfig config, int[] thermoPositions, int timeOffset = 0) {
      var ts = new Thermostat(thermoPositions);

      // Stored even when null. Null means some vial had no method, and in that case nothing is
      // compiled.
      CompiledResult = RecalcAllStartTime(vials, ts, timeOffset);
      if (CompiledResult == null) {
        return null;
      }

      var r = Compile(CompiledResult, config, timeOffset);

      var ordinalNumber = 0;
      // Numbers elements from 0 in program order; every item Compile(OptimizeResult) builds is an
      // HSElement. The reset element is appended after numbering, so it gets no number.
      foreach (HSElement e in r)
        e.OrdinalNumber = ordinalNumber++;

      r = r.Concat(new SeqObject[] { new ResetProgramElement() }).ToArray();

      return r;
    }

    public OptimizeResult<N> CompiledResult { get; private set; }

    public SeqObject[] CompilePreTemp(HSConfig config, bool shaker) {
      // Resets the compiler, dropping earlier elements. The needle temperature is sent as 0.
      InitCompiler();
      CompileTempMethod(config.ThermostatTemp, config.SyringeTemp, 0);

      if (shaker) {
        var el = config.UseShaker
          ? new HSShaker((int)config.ShakerFrequency, Sec2HSTime(config.ShakerTimeOn), Sec2HSTime(config.ShakerTimeOff))
          : new HSShaker();
        GetProgramElements().Add(el);
      }
      var res = ProgramElements.ToArray();
      return res;
    }

    public SeqObject[] CompileTemp(HSMethod method, bool shaker) {
      // The reset happens before the null check, so a null method leaves an empty program behind.
      InitCompiler();
      if (method == null) {
        return new SeqObject[] { };
      }

      CompileTempMethod(method.Common.ThermostatTemp, method.Common.SyringeTemp, 0);
      if (shaker) {
        var el = method.Shaker.IsActive
          ? new HSShaker((int)method.Shaker.ShakerFrequency, Sec2HSTime(method.Shaker.ShakerTimeOn), Sec2HSTime(method.Shaker.ShakerTimeOff))
          : new HSShaker();
        GetProgramElements().Add(el);
      }
      var res = ProgramElements.ToArray();
      return res;
    }

    /// <summary>
    /// Компиляция резаультатов оптимизации
    /// </summary>
    /// <param name="res">результат оптимизации</param>
    /// <param name="config">Конфигурация</param>
    /// <param name="timeOffset">Смещение всего расписания спешите равно</param>
    /// <returns></returns>
    public SeqObject[] Compile(OptimizeResult<N> res, HSConfig config, int timeOffset = 0) {
      // The program is rebuilt from scratch, because CompileTemp calls InitCompiler at the start.
      var syringe = config.Syringe;
      // Перевод объёма в шаги штока шприца
      Func<double, int> volumeSteps = a => {
        var cd = syringe.VolumeToSteps(a, config.PP3);
        return cd;
      };
      // Divides by config.PP4 and rounds half away from zero, passing through ushort; for example,
      // 25.0 / 0.5 gives 50.
      Func<double, int> toMm = a => (ushort)Math.Round(a / config.PP4, MidpointRounding.AwayFromZero);
      Func<double, int> volumeSpeed = a => {
        var cxd = syringe.SpeedTo(a, config.PP3);
        return cxd;
      };


      // BlowDown ranges get no step of their own. The valve is opened at StartBlowDown and closed
      // at EndBlowDown, and the schedule timer of the step before covers the time between.
      var ranges = res.TimeLine.Ranges.Where(a => a.RangeType != RangeType.BlowDown).ToArray();

      // Temperatures and the shaker come from the first remaining range's vial. With no ranges the
      // method is null, CompileTemp returns early, and only the closing shaker element is
      // produced.
      CompileTemp(ranges.FirstOrDefault()?.Vial?.Method, true);

      for (var i = 0; i < ranges.Length; i++) {
        var cur = ranges[i];

        var vial = cur.Vial;
        curVial = vial;
        var method = vial.Method;
        // Gap to the next range's start, used as timer 0's timeout, with cur.Min as its absolute
        // time. For example, Min 100 followed by Min 130 gives 30, and the last range gets 0.
        var nextTime = i < ranges.Length - 1 ? ranges[i + 1].Min - cur.Min : 0;
        // A following range that starts earlier would give a negative gap, so the gap is clamped
        // to 0.
        if (nextTime < 0) {
          nextTime = 0;
        }
        GetProgramElements().Add(new HSTimer(curVial, 0, nextTime, cur.Min));

        switch (cur.RangeType) {
          case RangeType.Load:
            Add(HSCommand.MoveVialToIncubator, vial.VialNumber, vial.IncubatorNumber);
            break;
          case RangeType.Unload:
            Add(HSCommand.MoveIncubatorToVial, vial.IncubatorNumber, vial.VialNumber);
            
            break;
          case RangeType.StartBlowDown:
            // Piston to -1 plus valve on opens the blowdown. EndBlowDown reverses this in the
            // opposite order: valve off first, then the piston back to 0.
            Add(HSCommand.MovePiston, -1, volumeSpeed(vial.Method.Sampling.Speed));
            CompileValveOn();
            break;
          case RangeType.EndBlowDown:
            CompileValveOff();
            Add(HSCommand.MovePiston, 0, volumeSpeed(vial.Method.Sampling.Speed));
            break;
          case RangeType.Sampling:
            Add(HSCommand.MoveToIncubator, vial.IncubatorNumber);
            var beforeVol = 0;
            var speed = volumeSpeed(vial.Method.Sampling.Speed);
            // With blowdown before sampling, the valve is closed and the piston draws the blowdown
            // volume before the carriage enters the vial. The piston is sent to 0 instead when
            // that volume converts to no steps.
            if (method.BlowdownBefore.IsActive) {
              CompileValveOff();
              beforeVol = volumeSteps(method.BlowdownBefore.Volume);
              if (beforeVol > 0) {
                Add(HSCommand.MovePiston, beforeVol, speed);
              } else {
                Add(HSCommand.MovePiston, 0, speed);
              }
            }
            Add(HSCommand.MoveCarret, toMm(method.Sampling.VialDepth));
            

            // Only a positive pre-draw is pushed back out, and then the piston latency wait
            // follows.
            if (beforeVol > 0) {
              Add(HSCommand.MovePiston, 0, speed);
              WriteLatency(method.Sampling);
            }

            // The SyringeCount extra draw-and-empty passes are recorded once inside a cycle and
            // unrolled by EndCycle. For example, 2 adds the draw, latency, empty and latency
            // elements twice, and 0 adds none.
            var cycleCount = method.Sampling.SyringeCount;
            if (cycleCount > 0) {
              BeginCycle();
              WriteSampling(method.Sampling, volumeSteps, speed);
              Add(HSCommand.MovePiston, 0, speed);
              WriteLatency(method.Sampling);
              EndCycle(cycleCount);
            }

            // пробоотбор
            WriteSampling(method.Sampling, volumeSteps, speed);
            
            // вынимаем каретку
            Add(HSCommand.MoveCarret, -1);

            // Reached after the final draw and the carriage lift, so the sample is held in the
            // syringe when the injection step is added.
            Injection(method.Injection, vial.EvaporatorNumber, vial.StartChannel, toMm, volumeSpeed, config.HardwareStart);
            break;
        }
        // Only after the last range, a MoveToVial with parameter 0 is emitted before the final
        // wait.
        if (i == ranges.Length - 1) {
          Add(HSCommand.MoveToVial);
        }
        // A WaitTimer with parameter 0 waits on timer 0, the schedule timer set at the top of this
        // iteration, so each step holds its scheduled slot.
        Add(HSCommand.WaitTimer);
      }

      // Ends the program with a zero shaker element.
      GetProgramElements().Add(new HSShaker());
      var r = ProgramElements.ToArray();


      return r;
    }

    private void WriteSampling(SamplingHS sampling, Func<double, int> volumeSteps, int speed) {
      Add(HSCommand.MovePiston, volumeSteps(sampling.Volume), speed);
      WriteLatency(sampling);
    }

    private void WriteLatency(SamplingHS sampling) {
      // Piston latency in seconds runs on timer 1, leaving timer 0 for the schedule. A latency
      // that rounds to 0, such as 0.4 s, adds nothing.
      var pistonLatencyTime = Sec2HSTime(sampling.PistonLatency);
      if (pistonLatencyTime > 0) {
        GetProgramElements().Add(new HSTimer(curVial, 1, pistonLatencyTime, 0));
        Add(HSCommand.WaitTimer, 1);
      }
    }

    /// <summary>
    /// Перерасчёт стартового времени всей последовательности
    /// </summary>
    /// <param name="vials"></param>
    /// <param name="timeOffset"></param>
    /// <returns></returns>
    public OptimizeResult<N> RecalcAllStartTime(IEnumerable<N> vials, Thermostat thermostat,
      int timeOffset = 0) {
      // The finally block releases BlockPropertyChangedEvent on every vial, whether the method
      // returns a result, returns null or throws.
      try {
        var timeLine = new RangeLine<int, N>();

        ResetAllTimes();
        N lastVial = default(N);
        var cache = new List<N>();
        var minTime = 0;
        var endAnalyseTime = 0;
        int incubatorNumber;
        // Analysis start of the latest vial with its own column. A later such vial's incubation
        // cannot end before this time.
        var headChannelNoEndAnalyse = 0;

        // Блокируем присоединяемые свойства к владельцам
        foreach (var vial in vials) {
          vial.BlockPropertyChangedEvent = true;
        }
        // Присваиваем владельцам времена
        foreach (var vial in vials.Where(a => !a.Error.Contains(HSVialError.MissVial))) {
          // A vial with ErrLoad makes every incubator in its BlockThermo list unavailable before
          // scheduling continues.
          if (vial.Error.Contains(HSVialError.ErrLoad)) {
            InfinityThermo(vial, thermostat);
          }


          // Once every incubator is blocked, scheduling stops and the remaining vials keep the
          // times they already had.
          if (thermostat.AllInfinity()) {
            break;
          }
          var method = vial.Method;
          if (method == null) {
            // Any vial without a method aborts the whole recalculation with null.
            return null;
          }

          // Uses the DefaultDeviceTime constant, not the adjustable ASDefaultDeviceTime.
          vial.SamplingTime = method.GetSamplingTime(DefaultDeviceTime);

          // The first scheduled vial starts when an incubator is free, never before 0. It starts
          // at timeOffset instead when that is later and the vial is still Unknown. It seeds the
          // column times and enters the timeline without a collision check.
          if (lastVial == null) {
            lastVial = vial;
            var firstStartTime = Math.Max(thermostat.GetTimeFree(out incubatorNumber), 0);
            if (timeOffset > firstStartTime && vial.Stage == HSVialStage.Unknown) {
              firstStartTime = timeOffset;
            }
            SetStartTime(lastVial, firstStartTime, method, vials);
            SetupEnds(lastVial);
            timeLine.Add(GetRanges(lastVial, method));
          } else {
            // StartChannel 0 marks an extra vial, which shares the column of the last vial that
            // had its own.
            var channel = vial.StartChannel == 0 ? lastVial.StartChannel : vial.StartChannel;
            if (vial.StartChannel == 0) {
              // Дополнительная колонка
              cache.Add(vial);
              // Places the extra vial so its incubation ends at the previous injection on this
              // column, shifted by its own DelayTime. For example, injection 500,
              // RealIncubationTime 300 and DelayTime 20 give 220.
              var min             = ChDoubleInjectionTime[channel] - vial.RealIncubationTime;
              var doubleStartTime = min + vial.DelayTime;
              if (timeOffset > doubleStartTime && vial.Stage == HSVialStage.Unknown) {
                // The expression reduces to timeOffset.
                doubleStartTime = doubleStartTime + timeOffset - doubleStartTime;
              }
              var startTime = Math.Max(thermostat.GetTimeFree(out incubatorNumber), doubleStartTime);
              SetStartTime(vial, startTime, method, vials);
              CorrectByTimeLine(timeLine, vial, vials, method);
              vial.SetSampleInfo(lastVial);
              // The analysis time is the column end, less the head vial's DelayTime, less this
              // vial's analysis start.
              var analyseTime = ChEndTime[channel] - lastVial.DelayTime - vial.StartAnalyseTime;
              vial.SetAnalyseTime(analyseTime);
              ChDoubleInjectionTime[channel] = vial.StartAnalyseTime;
              var end = Math.Max(vial.PostAnalyseTime, lastVial.EndTime);
              // When this vial outlasts the column, the column end moves, and the head vial's
              // CorrectDelay takes up the difference. For example, an end of 950 against an
              // EndTime of 900 gives 50.
              if (ChEndTime[channel] < end) {
                ChEndTime[channel] = end;
                lastVial.CorrectDelay = 0;
                lastVial.CorrectDelay = end - lastVial.EndTime;
              }
              // Each extra vial since the head vial gets a CorrectDelay so that its analysis
              // start, analysis time, user delay and correction add up to the head vial's EndTime.
              // For example, EndTime 900, start 600, analysis 200 and user delay 50 give 50.
              foreach (var sampleVial in cache) {
                sampleVial.CorrectDelay = lastVial.EndTime -
                                          (sampleVial.StartAnalyseTime + sampleVial.AnalyseTime + sampleVial.UserDelay);
              }

              vial.MainChannelStart = lastVial.StartChannel;
            } else {
              // A vial with its own column starts a new group: the extra-vial cache is emptied and
              // this vial becomes the head vial.
              cache.Clear();
              lastVial = vial;
              // Incubation must end no earlier than both the column end and the previous head
              // vial's analysis start, and the start is never below 0. For example, ChEndTime 800,
              // previous start 700 and RealIncubationTime 300 give 500.
              var doubleStartTime = Math.Max(Math.Max(ChEndTime[channel], headChannelNoEndAnalyse) - vial.RealIncubationTime, 0);

              if (timeOffset > doubleStartTime && vial.Stage == HSVialStage.Unknown) {
                doubleStartTime = doubleStartTime + timeOffset - doubleStartTime;
              }
              var startTime = Math.Max(thermostat.GetTimeFree(out incubatorNumber), doubleStartTime);
              SetStartTime(vial, startTime, method, vials);

              CorrectByTimeLine(timeLine, vial, vials, method);

              SetupEnds(vial);
            }
          }


          // incubatorNumber comes from the GetTimeFree call in whichever branch ran.
          vial.IncubatorNumber = incubatorNumber;

          // An ErrUnload vial blocks its incubator for good. Otherwise the incubator stays busy
          // until this vial's analysis start.
          if (vial.Error.Contains(HSVialError.ErrUnload)) {
            InfinityThermo(incubatorNumber, thermostat);
          } else {
            thermostat.SetTime(incubatorNumber, vial.StartAnalyseTime);
          }


          if (vial.StartChannel > 0) {
            headChannelNoEndAnalyse = vial.StartAnalyseTime;
          }

          // minTime starts at 0, so only a negative MinTime moves it.
          minTime = Math.Min(vial.MinTime, minTime);
          // Head vials count up to EndTime, and extra vials up to analysis start plus analysis
          // time. PostAnalyseTime counts for both.
          endAnalyseTime = Math.Max(endAnalyseTime,
            Math.Max(vial.PostAnalyseTime, vial.StartChannel > 0 ? vial.EndTime : vial.StartAnalyseTime + vial.AnalyseTime));

          if (thermostat.AllInfinity()) {
            break;
          }
        }
        // Корректировка времени относительно минимума, если оно отрицательное
        if (minTime < 0) {
          foreach (var vial in vials) {
            SetStartTime(vial, vial.StartTime - minTime, vial.Method, null);
          }
          endAnalyseTime -= minTime;
          foreach (var range in timeLine.Ranges) {
            range.Min = range.Min - minTime;
            range.Max = range.Max - minTime;
          }
        }

        return new OptimizeResult<N>(timeLine, endAnalyseTime);
      }
      finally {
        // Разблокируем присоединяемые свойства к владельцам
        foreach (var vial in vials) {
          vial.BlockPropertyChangedEvent = false;
        }
      }
    }


    /// <summary>
    /// Records the column's end and its injection time, start plus RealIncubationTime, for the
    /// vials that follow on this column.
    /// </summary>
    private void SetupEnds(N vial) {
      var channel = vial.StartChannel;
      ChEndTime[channel] = vial.EndTime;
      ChDoubleInjectionTime[channel] = vial.StartTime + vial.RealIncubationTime;
    }

    /// <summary>
    /// Установка времён для контейнера
    /// </summary>
    /// <param name="time">стартовое время</param>
    private void SetStartTime<T0>(T0 vial, int time, HSMethod method, IEnumerable<T0> vials) where T0 : IHSVial {
      // A vial already past the Unknown (not yet loaded) stage keeps its start time; only such vials can be moved.
      if (vial.Stage != HSVialStage.Unknown) {
        // препробоподготовка надо делать всегда
        time = vial.StartTime;
      }

      vial.StartTime = time;

      // Loading begins one device time before the start, so a start of 1000 with
      // ASDefaultDeviceTime 27 gives 973.
      vial.PreStartTime = time - ASDefaultDeviceTime;

      // Reserves one syringe move before analysis, plus a second move and the blowdown duration
      // when blowdown before is active. A one-minute blowdown gives 5 + 5 + 60 = 70.
      var blowTime = ASDefaultSyringeMoveTime;
      if (method.BlowdownBefore.IsActive) {
        blowTime += ASDefaultSyringeMoveTime + Minutes2ASTime(method.BlowdownBefore.Duration);
      }

      var blowAfter = ASDefaultDeviceTime;
      if (method.BlowdownAfter.IsActive) {
        blowAfter += ASDefaultSyringeMoveTime + Minutes2ASTime(method.BlowdownAfter.Duration);
      }

      // Read after StartTime is assigned. For example, 1400 − 70 − SamplingTime 60 gives a
      // BeforeAnalyseTime of 1270.
      var aTime = vial.StartAnalyseTime;
      vial.BeforeAnalyseTime = aTime - blowTime - vial.SamplingTime;

      // Extends one device time past analysis start, plus a syringe move and the blowdown duration
      // when blowdown after is active.
      vial.PostAnalyseTime = aTime + blowAfter;
    }

    /// <summary>
    /// Обеспечивает смещение положения шприца в случае возникновения коллизии в таймлайне без конфликта
    /// с временными параметрами методов
    /// </summary>
    /// <param name="timeLine">Линия времени для проверки</param>
    /// <param name="asVial">Автосемплер - владелец методов</param>
    private void CorrectByTimeLine(RangeLine<int, N> timeLine, N asVial, IEnumerable<N> asVials, HSMethod method) {
      var ranges = GetRanges(asVial, method);

      var collision = timeLine.GetCollision(ranges);
      if (collision != null) {
        var list = asVials.ToList();
        // After every shift the ranges are rebuilt and checked again, until none collides.
        while (collision != null) {
          // StartTime moves later by the overlap plus one. For example, busy Max 500 and new Min
          // 480 give 21.
          var delta = collision.BusyRange.Max - collision.NewRange.Min + 1;
          SetStartTime(asVial, asVial.StartTime + delta, method, asVials);
          // For extra vials the shift is recorded as a user delay.
          CorrectUserDelay(asVial, list);
          ranges = GetRanges(asVial, method);
          collision = timeLine.GetCollision(ranges);
        }
      }

      // Added only once collisions are resolved, so later vials are checked against this vial's
      // final ranges.
      timeLine.Add(ranges);
    }

    /// <summary>
    /// Корректировка задержки пользователя. Таким образом происходит смещение вправо по времени из-за
    /// того, что было обнаружено смещение
    /// </summary>
    /// <param name="asVial"></param>
    /// <param name="asVials"></param>
    private void CorrectUserDelay(N asVial, IList<N> asVials) {
      // Vials with their own column keep their delays.
      if (asVial.StartChannel > 0) {
        return;
      }

      var lastIndex = asVials.IndexOf(asVial) - 1;
      var lastVial = asVials[lastIndex];

      // UserDelay becomes the gap between the analysis starts of this vial and the one before it
      // in the list, and CorrectDelay is reset to 0.
      asVial.UserDelay = asVial.StartAnalyseTime - lastVial.StartAnalyseTime;
      asVial.CorrectDelay = 0;
    }

    /// <summary>
    /// Builds the syringe busy ranges from the times SetStartTime set, sorted by Min. With no
    /// blowdowns there are three: Load, Sampling up to StartAnalyseTime, and Unload lasting one
    /// device time.
    /// </summary>
    public List<Range<int, N>> GetRanges(N vial, HSMethod method) {
      var result = new List<Range<int, N>>();

      // Диапазом занятости шприца бедет время подготовки + период пробоотбора

      result.Add(new Range<int, N>(vial) { Min = vial.PreStartTime, Max = vial.StartTime, RangeType = RangeType.Load });


      // Blowdown before splits the pre-analysis span into StartBlowDown for one syringe move,
      // BlowDown for its duration, and Sampling for the rest.
      if (method.BlowdownBefore.IsActive) {
        var range1 = vial.BeforeAnalyseTime + ASDefaultSyringeMoveTime;
        var blowTime = Minutes2ASTime(method.BlowdownBefore.Duration);
        result.Add(new Range<int, N>(vial) { Min = vial.BeforeAnalyseTime, Max = range1, RangeType = RangeType.StartBlowDown });
        result.Add(new Range<int, N>(vial) { Min = range1, Max = range1 + blowTime, RangeType = RangeType.BlowDown });
        result.Add(new Range<int, N>(vial) { Min = range1 + blowTime, Max = vial.StartAnalyseTime, RangeType = RangeType.Sampling });
      } else {
        result.Add(new Range<int, N>(vial) { Min = vial.BeforeAnalyseTime, Max = vial.StartAnalyseTime, RangeType = RangeType.Sampling });
      }


      // Unload lies inside the after-blowdown. For example, analysis start 1400 with a one-minute
      // blowdown gives StartBlowDown 1400–1405, Unload 1405–1432, BlowDown 1432–1465 and
      // EndBlowDown 1465–1470.
      if (method.BlowdownAfter.IsActive) {
        var range1 = vial.StartAnalyseTime + ASDefaultSyringeMoveTime;
        var blowTime1 = Minutes2ASTime(method.BlowdownAfter.Duration);
        var range2 = range1 + blowTime1;
        result.Add(new Range<int, N>(vial) { Min = vial.StartAnalyseTime, Max = range1, RangeType = RangeType.StartBlowDown });
        result.Add(new Range<int, N>(vial) { Min = range1, Max = range1 + ASDefaultDeviceTime, RangeType = RangeType.Unload });
        result.Add(new Range<int, N>(vial) { Min = range1 + ASDefaultDeviceTime, Max = range2, RangeType = RangeType.BlowDown });
        result.Add(new Range<int, N>(vial) { Min = range2, Max = range2 + ASDefaultSyringeMoveTime, RangeType = RangeType.EndBlowDown });
      } else {
        result.Add(new Range<int, N>(vial) { Min = vial.StartAnalyseTime, Max = vial.StartAnalyseTime + ASDefaultDeviceTime, RangeType = RangeType.Unload });
      }
      return result.OrderBy(a => a.Min).ToList();
    }

    private void InfinityThermo(N vial, Thermostat thermostat) {
      // Every incubator in the vial's BlockThermo list is marked as never free.
      foreach (var incubatorNumber in vial.BlockThermo) {
        thermostat.SetInfinityTime(incubatorNumber);
      }
    }

    private void InfinityThermo(int incubatorNumber, Thermostat thermostat) {
      thermostat.SetInfinityTime(incubatorNumber);
    }
  }
}
