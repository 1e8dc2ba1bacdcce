namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Состояния автосамплера AS3D.
    /// </summary>
    public enum AS3DState {
        /// <summary>
        /// Промывка растворителем.
        /// </summary>
        SolventWashing = 2,
        /// <summary>
        /// Промывка пробой.
        /// </summary>
        SampleWashing = 3,
        /// <summary>
        /// Отбор пробы.
        /// </summary>
        Sampling = 4,
        /// <summary>
        /// Ввод пробы.
        /// </summary>
        Injection = 5,
        /// <summary>
        /// Ожидание нового состояния (двойной ввод).
        /// </summary>
        WaitOnNewState = 6,
        /// <summary>
        /// Цикл завершён.
        /// </summary>
        CycleComplite = 7
    }
}
