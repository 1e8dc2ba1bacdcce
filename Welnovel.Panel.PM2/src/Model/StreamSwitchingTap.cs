/*
 * Exposes one numbered stream switching tap as a device whose properties mirror that tap's slot in
 * a shared method packet and its bits in two state packets. A PropertyMapper keyed by packet links
 * each property to a packet field. When a subscribed packet raises Updated, PacketUpdated copies
 * that packet's values into the properties. TransferMode copies the properties back into the
 * method packet and hands it over. State-derived fields flow one way only, since their write-back
 * delegates do nothing. Several taps can share the same packets, each addressing its own slot
 * through Number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
   internal class StreamSwitchingTap : NotifyPropertyChanged, INamedDevice<byte>
   {
      /// <summary>
      /// Shared by all taps; this tap reads and writes only Taps[Number - 1].
      /// </summary>
      private readonly StreamTapsMethodPacket _methodPacket;
      /// <summary>
      /// Read only for its connection flags; no Updated subscription is made on it, so its flags
      /// are picked up when _statePacket updates.
      /// </summary>
      private readonly StreamTapsStatePacket _tapsStatePacket;
      /// <summary>
      /// Source of the packed positions word (Taps) and of IsTransmitter; its Updated event drives
      /// both state mappings.
      /// </summary>
      private readonly StatePacket _statePacket;
      private const string Id = "StreamSwitchingTap";
      /// <summary>
      /// Задает, нужно ли отображать текущее положение крана.
      /// </summary>
      public const string CurrentPositionVisiblePropertyName = "CurrentPositionVisible";
      private bool _currentPositionVisible = false;
      /// <summary>
      /// Не подключен (Not connected).
      /// </summary>
      public const string NcPropertyName = "NC";
      private bool _nc;
      /// <summary>
      /// Не подключен, фэйковое (FAKE! Not connected).
      /// </summary>
      public const string NCFakePropertyName = "NCFake";
      /// <summary>
      /// Integer copy of NC (1 or 0), kept in step by the NC setter.
      /// </summary>
      private int _ncFake = 0;
      /// <summary>
      /// Текущее положение крана.
      /// </summary>
      public const string CurrentPositionPropertyName = "CurrentPosition";
      private int _currentPosition;
      /// <summary>
      /// Время задержки в секундах.
      /// </summary>
      public const string WaitingTimePropertyName = "WaitingTime";
      private double _waitingTime;
      /// <summary>
      /// Тип крана (аналог - цифровой).
      /// </summary>
      public const string TapTypePropertyName = "TapType";
      private StreamTapsMethodPacket.TapType _tapType;
      /// <summary>
      /// Позиция манипулятора (Вход, Проба, Сброс, АЦП-стоп).
      /// </summary>
      public const string TapPositionPropertyName = "TapPosition";
      private StreamTapsMethodPacket.TapPosition _tapPosition;
      /// <summary>
      /// Клапан I.
      /// </summary>
      public const string Valve1PropertyName = "ValveI";
      private int _valveI;
      /// <summary>
      /// Клапан II.
      /// </summary>
      public const string Valve2PropertyName = "ValveII";
      private int _valveIi;
      /// <summary>
      /// Предзапуск.
      /// </summary>
      public const string PrelaunchPropertyName = "Prelaunch";
      private bool _prelaunch = false;

      /// <summary>
      /// Holds one mapping set per packet; indexing with a packet object selects the set that
      /// PacketUpdated and TransferMode act on.
      /// </summary>
      private readonly PropertyMapper _mapper = new PropertyMapper();

      public StreamSwitchingTap(IInstrument instrument, int number,
         StreamTapsMethodPacket methodPacket,
         StreamTapsStatePacket tapsStatePacket,
         StatePacket statePacket)
      {
         Number = number;
         _methodPacket = methodPacket;
         _tapsStatePacket = tapsStatePacket;
         _statePacket = statePacket;

         _methodPacket.Updated += PacketUpdated;
         _statePacket.Updated += PacketUpdated;

         // маппинг полей
         var map = _mapper[_methodPacket];
         // In each AddMap the first two delegates act on this object and the last two on this
         // tap's packet entry, indexed by the 1-based Number. Program goes through SetProgram and
         // GetProgramForPacket, so the stored list loses trailing zeros while the packet always
         // receives exactly four values.
         map.AddMap(x => SetProgram(x), GetProgramForPacket, d => _methodPacket.Taps[Number - 1].SwitchingTime = d,
            () => _methodPacket.Taps[Number - 1].SwitchingTime);

         map.AddMap(d => WaitingTime = d,
                    () => WaitingTime,
                    d => _methodPacket.Taps[Number - 1].WaitingTime = d,
                    () => _methodPacket.Taps[Number - 1].WaitingTime);

         map.AddMap(d => TapType = d,
                    () => TapType,
                    d => _methodPacket.Taps[Number - 1].TapType = d,
                    () => _methodPacket.Taps[Number - 1].TapType);

         map.AddMap(d => TapPosition = d,
                    () => TapPosition,
                    d => _methodPacket.Taps[Number - 1].TapPosition = d,
                    () => _methodPacket.Taps[Number - 1].TapPosition);

         // The int is narrowed to byte on the way into the packet, so only its low eight bits are
         // kept, e.g. 300 becomes 44.
         map.AddMap(d => ValveI = d,
                    () => ValveI,
                    d => _methodPacket.Taps[Number - 1].Valve1Number = (byte)d,
                    () => _methodPacket.Taps[Number - 1].Valve1Number);

         map.AddMap(d => ValveII = d,
                    () => ValveII,
                    d => _methodPacket.Taps[Number - 1].Valve2Number = (byte)d,
                    () => _methodPacket.Taps[Number - 1].Valve2Number);

         map.AddMap(d => Prelaunch = d,
                    () => Prelaunch,
                    d => _methodPacket.Taps[Number - 1].Prelaunch = d,
                    () => _methodPacket.Taps[Number - 1].Prelaunch);

         // Each tap owns three bits of the positions word, giving values 0–7; tap 2 shifts by 3,
         // so Taps = 43 (binary 101011) yields (43 >> 3) & 7 = 5.
         int tapShift = (number - 1) * 3;

         // The owner getter returns 0 and write-back does nothing, so this mapping only carries
         // values from the packet into CurrentPosition.
         _mapper[_statePacket].AddMap(d => CurrentPosition = (d >> tapShift) & 7,
                    () => 0,
                    i => {},
                    () => _statePacket.Taps);

         // The tap's connection bit sits at position number + 7: tap 1 tests 256 and tap 2 tests
         // 512. NC becomes true when that bit is clear.
         int ncFlags = 1 << (number + 7);

         // The value comes from _tapsStatePacket, but the mapping is registered under
         // _statePacket, so it runs when the instrument state packet updates.
         _mapper[_statePacket].AddMap(d => NC = (d & ncFlags) != ncFlags,
                    () => 0,
                    d => { },
                    () => (int)_tapsStatePacket.Flags);

         // When the method packet is exactly StreamTapsMethodPacket, the filter hides the six
         // method-side settings from the flat parameter list; a derived packet type keeps them.
         // Program and the state properties pass in either case.
         FlatParams = new FlatParams<byte>(this, instrument,
            info => // выделяет только те поля, которые нужно
            {
               if (methodPacket.GetType() == typeof(StreamTapsMethodPacket))
               {
                  if (info.Name == TapTypePropertyName ||
                      info.Name == Valve1PropertyName ||
                      info.Name == Valve2PropertyName ||
                      info.Name == PrelaunchPropertyName ||
                      info.Name == WaitingTimePropertyName ||
                      info.Name == TapPositionPropertyName)
                     return false;
               }
               return true;
            }
            );
      }

      /// <summary>
      /// Задает, нужно ли отображать текущее положение крана.
      /// </summary>
      [MeasuredParameter(Alias = "CurrentPositionVisible")]
      public bool CurrentPositionVisible
      {
         get { return _currentPositionVisible; }
         set { SetProperty(ref _currentPositionVisible, value, CurrentPositionVisiblePropertyName); }
      }

      /// <summary>
      /// Состояние: не подключен.
      /// </summary>
      [WarningParameter(Alias = "NC")]
      public bool NC
      {
         get { return _nc; }
         set
         {
            SetProperty(ref _nc, value, NcPropertyName);
            // NCFake mirrors the flag as 1 or 0. The position is shown only for a connected tap on
            // a transmitter.
            NCFake = value ? 1 : 0;
            CurrentPositionVisible = !NC && _statePacket.IsTransmitter;
         }
      }

      /// <summary>
      /// Состояние: не подключен, фэйковое.
      /// </summary>
      [MeasuredParameter(Alias = "NC")]
      public int NCFake
      {
         get { return _ncFake; }
	      set
         {
            SetProperty(ref _ncFake, value, NCFakePropertyName);
         }
      }

      /// <summary>
      /// Текущее положение крана.
      /// </summary>
      [MeasuredParameter(Alias = "CurrentPosition")]
      public int CurrentPosition
      {
         get { return _currentPosition; }
         set
         {
            // Unlike the other setters, this one raises the change notification on every
            // assignment, even when the value is unchanged.
            _currentPosition = value;
            RaisePropertyChanged(CurrentPositionPropertyName);
         }
      }

      /// <summary>
      /// Pads Program with zeros or truncates it to four values; [5, 10] becomes [5, 10, 0, 0], and
      /// a six-value list keeps its first four.
      /// </summary>
      protected double[] GetProgramForPacket()
      {
         var newProg = Program.ToList();

         while (newProg.Count < 4)
         {
            newProg.Add(0);
         }

         return newProg.Take(4).ToArray();
      }

      /// <summary>
      /// Strips trailing entries whose magnitude is not above double.Epsilon, but keeps at least
      /// one. For example, [5, 0, 7, 0] becomes [5, 0, 7], [0, 0, 0, 0] becomes [0], and an empty
      /// array gives an empty list.
      /// </summary>
      protected void SetProgram(double[] program)
      {
         int lastValue = -1;

         for (int index = 0; index < program.Length; index++)
         {
            if (Math.Abs(program[index]) > double.Epsilon)
            {
               lastValue = index;
            }
         }

         Program = program.Take(Math.Max(lastValue + 1, 1)).ToList();
      }

      /// <summary>
      /// Prg:Время. Вретя переключения крана.
      /// </summary>
      [AssignedParameter]
      public List<double> Program
      {
         get { return _program; }
         set { SetProperty(ref _program, value, "Program"); }
      }
      private List<double> _program = new List<double>();

      /// <summary>
      /// Время задержки в секундах.
      /// </summary>
      [AssignedParameter()]
      public double WaitingTime
      {
         get { return _waitingTime; }
         set { SetProperty(ref _waitingTime, value, WaitingTimePropertyName); }
      }

      /// <summary>
      /// Зад:Тип. Тип крана (аналог - цифровой).
      /// </summary>
      [AssignedParameter()]
      public StreamTapsMethodPacket.TapType TapType
      {
         get { return _tapType; }
         set { SetProperty(ref _tapType, value, TapTypePropertyName); }
      }

      /// <summary>
      /// Позиция манипулятора (Вход, Проба, Сброс, АЦП-стоп).
      /// </summary>
      [AssignedParameter()]
      public StreamTapsMethodPacket.TapPosition TapPosition
      {
         get { return _tapPosition; }
         set { SetProperty(ref _tapPosition, value, TapPositionPropertyName); }
      }

      /// <summary>
      /// Клапан I.
      /// </summary>
      [AssignedParameter()]
      public int ValveI
      {
         get { return _valveI; }
         set { SetProperty(ref _valveI, value, Valve1PropertyName); }
      }

      /// <summary>
      /// Клапан II.
      /// </summary>
      [AssignedParameter()]
      public int ValveII
      {
         get { return _valveIi; }
         set { SetProperty(ref _valveIi, value, Valve2PropertyName); }
      }

      /// <summary>
      /// Предзапуск.
      /// </summary>
      [AssignedParameter()]
      public bool Prelaunch
      {
         get { return _prelaunch; }
         set { SetProperty(ref _prelaunch, value, PrelaunchPropertyName); }
      }

      /// <summary>
      /// sender selects the mapping set for whichever packet fired, so one handler serves both
      /// subscriptions.
      /// </summary>
      private void PacketUpdated(object sender, EventArgs e)
      {
         _mapper[sender].ToOwner();
      }

      /// <summary>
      /// Yields nothing; the method packet is offered only through TransferMode.
      /// </summary>
      public IEnumerable<IPacket<byte>> Packets
      {
         get { yield break; }
      }

      public FlatParams<byte> FlatParams { get; private set; }

      string INamedDevice<byte>.Id
      {
         get { return Id; }
      }

      public int Number { get; private set; }

      /// <summary>
      /// Writes the properties into this tap's entry and returns the whole shared packet, so other
      /// taps' entries go with it as they last stood.
      /// </summary>
      public IEnumerable<IPacket<byte>> TransferMode()
      {
         _mapper[_methodPacket].ToMember();
         return new[] { _methodPacket };
      }

      /// <summary>
      /// Drops the two Updated subscriptions made in the constructor.
      /// </summary>
      public void Dispose()
      {
         _methodPacket.Updated -= PacketUpdated;
         _statePacket.Updated -= PacketUpdated;
      }
   }
}
