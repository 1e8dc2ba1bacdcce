namespace Welnovel.Periphery.TDS2
{
    /// <summary>
    /// Idle = 0 is the default state. Codes 1 to 8 follow the order of one tube cycle: move to cap
    /// removal, remove caps, load, seal, clamp, move back to cap removal, install caps, return to
    /// the tray. Codes 15 to 19 keep their numbers so that the axis and grip moves from 20 onward
    /// stay unchanged. Codes 28 to 31 come in pairs: 28 and 29 move a tube between the thermostat
    /// and the reserve position, and 30 and 31 do the same between the gas line and the reserve
    /// position.
    /// </summary>
    public enum ArmOper
    {
        Idle = 0,   //Ничего не делает, так как не активен.
        MoveTubeToCapRemoval = 1,   //Перемещает пробирку в зону снятия заглушек со штока.
        RemoveCaps = 2, //Снимает заглушки со штока. Пробирка находится в захвате.
        MoveTubeToThermostat = 3,   //Перемещает пробирку в рабочую позицию в термостат.
        SealTube = 4,   //Герметизирует пробирку в термостате уплотнителем.
        MoveTubeClamp = 5,  //Предположително перемещает пробирку в газовую линию.
        MoveTubeToCapRemovalAgain = 6,  //Снова перемещает пробирку в зону снятия заглушек со штока.
        InstallCaps = 7,    //Устанавливает заглушки на пробирку. Пробирка находится в захвате.
        ReturnTubeToTray = 8,   //Возвращает пробирку в транспортный лоток.
        Calibration = 9,    //Калибровка робота по выбранной своей позиции.
        MoveTubeToReservePosition = 10, //Перемещает пробирку в резервную позицию для выгрузки. Также каким-то образом связано с перемещением стекла.
        MoveTubeFromReservePosition = 11,   //Перемещает пробирку из резервной позиции. Также каким-то образом связано с перемещением стекла.
        InstallHeaterOnTube = 12,   //Устанавливает нагревательное устройство на пробирку. Пробирка находится в захвате.
        RetractHeater = 13, //Убирает нагревательное устройство с пробирки. Пробирка находится в захвате.
        InstallTubeInThermostat = 14,   //Устанавливает пробирку в термостат. (Не убирает заглушки).
        Undocumented1 = 15, //Незадокументированная команда 15.
        Undocumented2 = 16, //Незадокументированная команда 16.
        Undocumented3 = 17, //Незадокументированная команда 17.
        Undocumented4 = 18, //Незадокументированная команда 18.
        Undocumented5 = 19, //Незадокументированная команда 19.
        MoveAlongXAxisTowardSensor = 20,    //Сдвигает захват вдоль оси X в сторону концевика датчика.
        MoveAlongXAxisAwayFromSensor = 21,  //Сдвигает захват вдоль оси X в сторону от концевика датчика.
        MoveAlongYAxisTowardSensor = 22,    //Сдвигает захват вдоль оси Y в сторону концевика датчика.
        MoveAlongYAxisAwayFromSensor = 23,  //Сдвигает захват вдоль оси Y в сторону от концевика датчика.
        MoveToGripTubeWithGripCheck = 24,   //Двигает захват робота для удержания трубки, но с проверкой, взята ли трубка.
        MoveToReleaseTubeWithReleaseCheck = 25, //Двигает захват, удерживающий пробирку, чтобы отпустить её и с проверкой, отпущена ли трубка.
        MoveAlongZAxisTowardSensor = 26,    //Сдвигает захват вдоль оси Z в сторону концевика датчика.
        MoveAlongZAxisAwayFromSensor = 27,  //Сдвигает захват вдоль оси Z в сторону от концевика датчика.
        TransferTubeFromThermostat = 28,    //Перемещает пробирку из термостата в резервную позицию
        TransferTubeToThermostat = 29,  //Перемещает пробирку из резервной позиции в термостат
        ReleaseTubeFromGasLine = 30,    //Перемещает пробирку из газовой линии в резервную позицию
        SealTubeInGasLine = 31,         //Перемещает пробирку из резервной позиции в газовую линию
    }
}
