/*
 * Turns a sequence of high-level instrument steps into a byte program in a MemoryStream.
 * CommandBuilder encodes each instruction, and OnLog receives one readable line per step. Most
 * steps load arguments into Ax and Bx first, then emit the device command that reads them. Forward
 * jumps are emitted with a placeholder target and patched later through StoreJmpPlace and
 * RefreshPlace, while loop starts are kept on a compile-time stack. StartSequence must run first
 * because it creates the stream and builder; Finish appends the return and yields the bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace Welnovel.Periphery.Compilers
{
  public class ModernCompiler
  {
    /// <summary>
    /// Compile-time stack of code addresses, shared by StoreLabel/RestoreLabel and Cycle/EndCycle.
    /// Pushes and pops must stay balanced in LIFO order across both pairs.
    /// </summary>
    protected Stack<ushort> Stack;

    protected CommandBuilder CommandBuilder;
    public MemoryStream Stream { get; private set; }
    public Dictionary<Procedure, ushort> ProcAdresses { get; private set; }
    public DebugInfoEx DebugInfo { get; private set; }
    /// <summary>
    /// Converts a speed setting to a frequency for the piston commands. It is not assigned here, so
    /// it must be set before MovePiston, MovePistonToWashUpPosition or MovePistonToDown run.
    /// </summary>
    protected Func<int, ushort>  SpeedToHz { get; set; }
    public ushort Position
    {
      get
      {
        // Truncated to ushort, so addresses wrap once the program grows past 65535 bytes.
        return (ushort)Stream.Position;
      }
    }

    public event Action<string> OnLog;

    private void Log(string message, params object[] args)
    {
      // Copying the delegate first means the invoked handler list cannot become null between the
      // check and the call.
      var evt = OnLog;
      if (evt != null)
        evt(String.Format(message, args));
    }

    /// <summary>
    /// Replaces all compiler state with new objects, which discards any previously emitted code,
    /// debug info, procedure addresses and open labels.
    /// </summary>
    protected void InitCompiler()
    {
      DebugInfo = new DebugInfoEx();
      ProcAdresses = new Dictionary<Procedure, ushort>();
      Stream = new MemoryStream();
      CommandBuilder = new CommandBuilder(Stream);
      Stack = new Stack<ushort>();
    }

    protected ushort StoreJmpPlace()
    {
      // Address of the last two bytes written, which hold the 16-bit target of a jump just
      // emitted. It is only meaningful when called right after that jump.
      return (ushort)(Position - 2);
    }


    public void StoreLabel()
    {
      Stack.Push(Position);
    }

    public ushort RestoreLabel()
    {
      return Stack.Pop();
    }

    protected void RefreshPlace(ushort place)
    {
      // Writes the current end-of-code address into the two bytes at place, then seeks to the end
      // so later commands keep appending. The effect is that the earlier jump lands on whatever is
      // emitted next.
      var pos = (ushort)Stream.Position;
      Stream.Seek(place, SeekOrigin.Begin);

      Stream.WriteUShort(pos);

      Stream.Seek(0, SeekOrigin.End);
    }

    public void StartSequence(bool soft = false)
    {
      InitCompiler();
      if (soft)
        return;

      // The jump target is patched at once to the address right after the jump itself. Soft mode
      // still resets all state but emits no jump.
      CommandBuilder.Jmp(0);
      var place = StoreJmpPlace();

      RefreshPlace(place);

      Log("Начало последовательности");
    }

    public void MoveCassete(ushort position)
    {
      CommandBuilder.Mov(Reg.Ax, position);
      CommandBuilder.MovVialPos();
      Log("Идти к виале {0}", position);
    }


    public void MoveCassete(int position)
    {
      MoveCassete((ushort)position);
    }


    public void GetFreeVial()
    {
      CommandBuilder.GetFreeVial();
      Log("GetFreeVial");
    }

    public void MoveToLoadPosition(ushort position)
    {
      CommandBuilder.Mov(Reg.Ax, position);
      CommandBuilder.MoveVialLoadPos();
      Log("Перейти в позицию загрузки виалы: {0}", position);
    }

    public void CheckVialPosition(ushort position)
    {
      CommandBuilder.Mov(Reg.Ax, position);
      CommandBuilder.CheckVialPosition();
      Log("Проверить доступность позиции виалы: {0}", position);
    }

    public void MoveCarretBySensors(int position, byte speed)
    {
      // Zero is loaded with Xor Ax,Ax instead of a Mov; every other value, including negatives,
      // goes through Mov.
      if (position == 0)
        CommandBuilder.Xor(Reg.Ax, Reg.Ax);
      else
        CommandBuilder.Mov(Reg.Ax, position);
      CommandBuilder.Mov(Reg.Bx, ToAsSpeed(speed));
      CommandBuilder.MovCarret();
      Log("Опустить каретку на по датчикам={0} скорость={1}", position, speed);
    }

    /// <summary>
    /// Maps a speed level from 1 to 10 to a fixed table value; for example, 4 gives 224 and 9 gives
    /// 1786. Any other level, including 0, falls back to 224, the same as level 4.
    /// </summary>
    public static int ToAsSpeed(ushort speed)
    {
      switch (speed)
      {
        case 1:
          return 128;
        case 2:
          return 150;
        case 3:
          return 180;
        case 4:
          return 224;
        case 5:
          return 300;
        case 6:
          return 450;
        case 7:
          return 600;
        case 8:
          return 900;
        case 9:
          return 1786;
        case 10:
          return 3000;
      }
      return 224;
    }

    public void MoveCarretBySensorsToUp(byte speed)
    {
      // Ax = -1 marks the upward move, whereas the depth moves load a position into Ax.
      CommandBuilder.Mov(Reg.Ax, -1);
      CommandBuilder.Mov(Reg.Bx, ToAsSpeed(speed));
      CommandBuilder.MovCarret();
      Log("Поднять каретку вверх скорость={0}", speed);
    }

    public void MoveCarretBySteps(int position, byte speed)
    {
      CommandBuilder.Mov(Reg.Ax, position);
      CommandBuilder.Mov(Reg.Bx, ToAsSpeed(speed));
      CommandBuilder.MovCarret();
      Log("Опустить каретку на глубину={0} скорость={1}", position, speed);
    }


    public void MovePiston(short position, int speed)
    {
      MovePistonHz(position, SpeedToHz(speed));
    }

    public void MovePistonHz(short position, ushort speed)
    {
      CommandBuilder.Mov(Reg.Ax, position);
      CommandBuilder.Mov(Reg.Bx, speed);
      CommandBuilder.MovPiston();
      Log("Двигать поршень позиция={0} скорость={1} Гц", position, speed);
    }

    public void MovePistonToWashUpPosition(int speed)
    {
      CommandBuilder.Mov(Reg.Ax, -1);
      CommandBuilder.Mov(Reg.Bx, SpeedToHz(speed));
      CommandBuilder.MovPiston();
      Log("Двигать поршень в позицию для промывки сверху");
    }

    public void MovePistonToWashUpPositionHz(ushort speed)
    {
      CommandBuilder.Mov(Reg.Ax, -1);
      CommandBuilder.Mov(Reg.Bx, speed);
      CommandBuilder.MovPiston();
      Log("Двигать поршень в позицию для промывки сверху Гц");
    }

    public void MoveVialToIncubator(int vialPos, int incubatorPos)
    {
      // The incubator index is raised by one before use, so index 0 is sent as 1; the log shows
      // the raised value.
      ++incubatorPos;
      CommandBuilder.Mov(Reg.Ax, vialPos);
      // Ax is packed as vial << 8 | incubator, so vialPos 3 with incubatorPos 0 gives 0x0301. An
      // incubator value above 255 would spill into the vial byte.
      CommandBuilder.Shl(Reg.Ax, 8);
      CommandBuilder.Or(Reg.Ax, incubatorPos);
      CommandBuilder.MovVialToIncubator();
      Log("Переместить виалу={0} в термостат={1}", vialPos, incubatorPos);
    }


    public void MoveIncubatorToVial(int incubatorPos, int vialPos)
    {
      ++incubatorPos;
      CommandBuilder.Mov(Reg.Ax, vialPos);
      CommandBuilder.Shl(Reg.Ax, 8);
      CommandBuilder.Or(Reg.Ax, incubatorPos);
      CommandBuilder.MovIncubatorToVial();
      Log("Переместить виалу из термостата={0} в позицию={1}", incubatorPos, vialPos);
    }


    public void MovePistonToDown(int speed)
    {
      // Delegates to MovePistonHz with position 0, so this step writes two log lines.
      MovePistonHz(0, SpeedToHz(speed));
      Log("Опустить шток шприца вниз");
    }

    public void MovePistonToDownHz(ushort speed)
    {
      CommandBuilder.Mov(Reg.Ax, 0);
      CommandBuilder.Mov(Reg.Bx, speed);
      CommandBuilder.MovPiston();
      Log("Двигать поршень вниз скорость={0} Гц", speed);
    }

    public ushort Cycle(int count, Reg reg)
    {
      // The loop start is recorded after the Mov, at the Push. The counter is therefore set once,
      // and each pass re-enters at the Push.
      CommandBuilder.Mov(reg, count);
      var result = Position;
      CommandBuilder.Push(reg);
      Stack.Push(result);
      Log("Начало цикла количество={0}", count);
      return result;
    }


    public void EndCycle(Reg reg)
    {
      // Takes the start address recorded by the matching Cycle. It then emits Pop, a decrement and
      // a JG back to that Push, so the body lies between the Push and this Pop.
      var t = Stack.Pop();
      CommandBuilder.Pop(reg);
      CommandBuilder.Sub(reg, 1);

      CommandBuilder.JmpCondition(JmpEnum.JG, t);

      Log("Конец цикла");
    }

    /// <summary>
    /// Cycle with Cx as the counter; it must be closed by EndLoop.
    /// </summary>
    public void Loop(int count)
    {
      Cycle(count, Reg.Cx);
    }

    /// <summary>
    /// Используется счетчик cx
    /// </summary>
    public void EndLoop()
    {
      EndCycle(Reg.Cx);
    }

    public void StartTimer(byte num, double time)
    {
      // The time is rounded half away from zero, so 2.5 becomes 3.
      CommandBuilder.Mov(Reg.Ax, (int)Math.Round(time, MidpointRounding.AwayFromZero));
      CommandBuilder.Mov(Reg.Bx, num);
      CommandBuilder.StartTimer();
      Log("Запустить таймер={0} на время={1}", num, time);
    }

    public void WaitEndTimer(byte num)
    {
      CommandBuilder.GetTimer(num);
      CommandBuilder.Mov(Reg.Ax, Reg.Rx);
      // Emitted with target 0; the code below patches that placeholder to point past the Xor.
      CommandBuilder.JmpCondition(JmpEnum.JGE, 0);


      var place = StoreJmpPlace();
      // Runs only when the jump is not taken and clears Ax. When the jump is taken, Sleep runs
      // with the timer value copied from Rx.
      CommandBuilder.Xor(Reg.Ax, Reg.Ax);

      RefreshPlace(place);
      CommandBuilder.Sleep();


      Log("Дождаться окончания работы таймера={0}", num);
    }

    public void StartGC(int startChannel)
    {
      CommandBuilder.Mov(Reg.Ax, startChannel);
      CommandBuilder.StartAnalys();

      Log("СТАРТ хроматографа по каналу={0}", startChannel);
    }


    public void StartGC(int startChannel, int time)
    {
      CommandBuilder.Mov(Reg.Ax, startChannel);
      CommandBuilder.Mov(Reg.Bx, time);
      CommandBuilder.StartAnalys();

      Log("СТАРТ хроматографа по каналу={0} время={1}", startChannel, time);
    }

    public void StopGC()
    {
      CommandBuilder.Mov(Reg.Ax, 1);
      CommandBuilder.StopAnalys();
      Log("СТОП хроматографа");
    }

    public void Wait(uint time)
    {
      // Milliseconds become whole units of 1000, rounded half away from zero: 1500 gives 2 and
      // 1499 gives 1. Anything under 500 gives 0, and then no code is emitted.
      var temp = (int)Math.Round(time / 1000.0, MidpointRounding.AwayFromZero);
      if (temp <= 0)
        return;
      CommandBuilder.Mov(Reg.Ax, temp);
      CommandBuilder.Sleep();
      Log("Ждать = {0}мс", time);
    }

    public void Wait(int time)
    {
      Wait((uint)time);
    }

    public void WaitTime(double time)
    {
      // Converts seconds to milliseconds first, so 1.5 becomes 1500, which Wait then turns into 2.
      Wait((uint)Math.Round(time * 1000, MidpointRounding.AwayFromZero));
    }

    public void Valve(byte value)
    {
      CommandBuilder.Mov(Reg.Ax, value);
      CommandBuilder.Valve();
      Log("Клапан = {0}", value);
    }
    public void Valve(int value)
    {
      // The cast keeps only the low byte, so 256 is sent as 0.
      Valve((byte)value);
    }

    public void SetTemperature(int thermostatTemp, int syringeTemp, int needleTemp)
    {
      // Bx selects the target of each SetTemp: 0 goes with the syringe value, then 1 with the
      // thermostat value, then 10 with the needle value.
      CommandBuilder.Xor(Reg.Bx, Reg.Bx);
      CommandBuilder.Mov(Reg.Ax, syringeTemp);
      CommandBuilder.SetTemp();

      CommandBuilder.Add(Reg.Bx, 1);
      CommandBuilder.Mov(Reg.Ax, thermostatTemp);
      CommandBuilder.SetTemp();
      CommandBuilder.Mov(Reg.Bx, 10);
      CommandBuilder.Mov(Reg.Ax, needleTemp);
      CommandBuilder.SetTemp();

      Log("Установить температуру термостата={0} шприца={1} иглы={2}",
          thermostatTemp, syringeTemp, needleTemp);
    }


    public void SetShaker(int freq, int timeOn, int timeOff)
    {
      // timeOn goes in the upper 16 bits and timeOff in the lower 16, so 5 and 3 give 0x00050003.
      // A timeOff above 0xFFFF would overlap timeOn.
      CommandBuilder.Mov(Reg.Ax, (timeOn << 16) | timeOff);
      CommandBuilder.Mov(Reg.Bx, freq);
      CommandBuilder.Shaker();
      Log("Шэйкер Частота={0} Вкл={1} Выкл={2}", freq, timeOn, timeOff);
    }

    public void MoveToEvaporator(byte num)
    {
      CommandBuilder.Mov(Reg.Ax, num);
      CommandBuilder.MovEvaporatorPos();
      // Unlike MoveToIncubator, the number is sent unchanged; only the log adds one.
      Log("Идти к позиции испарителя={0} (позиция для дозатора={1})", num + 1, num);
    }

    public void MoveToEvaporator(int num)
    {
      MoveToEvaporator((byte)num);
    }


    public void MoveToIncubator(byte num)
    {
      // This is a byte increment, so 255 wraps to 0.
      ++num;
      CommandBuilder.Mov(Reg.Ax, num);
      CommandBuilder.MovIncubatorPos();
      Log("Идти к позиции термостата={0}", num);
    }


    public void MoveToIncubator(int num)
    {
      MoveToIncubator((byte)num);
    }

    public void FinishProgram()
    {
      CommandBuilder.Ret();
      Log(@"---------------------------");
    }

    public void SetState(int state)
    {
      CommandBuilder.SetState(state);
      Log("Установить состояние={0}", state);
    }

    public void MoveNeedle(byte needleNum, ushort position, byte speed)
    {
      // Packs the needle number into bits 24 to 31, the position into bits 8 to 23 and the speed
      // into bits 0 to 7. For example, needle 1, position 0x0100 and speed 5 give 0x01010005.
      CommandBuilder.Mov(Reg.Ax, (needleNum << 24) | (position << 8) | speed);
      CommandBuilder.MoveNeedle();
    }

    public void MoveNeedleSync(ushort position1, byte speed1, ushort position2, byte speed2)
    {
      // Each needle's position and speed go into its own register, using the same position << 8 |
      // speed layout.
      CommandBuilder.Mov(Reg.Ax, (position1 << 8) | speed1);
      CommandBuilder.Mov(Reg.Bx, (position2 << 8) | speed2);
      CommandBuilder.MoveNeedleSync();
    }

    public void Reset()
    {
      CommandBuilder.Reset();
      Log("Reset");
    }

    public byte[] Finish()
    {
      FinishProgram();
      // MemoryStream.ToArray returns the whole content whatever the position; the reset leaves the
      // stream positioned at its start.
      Stream.Position = 0;
      return Stream.ToArray();
    }
  }
}
