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
        CycleComplite = 7,
        // States of the later AS2M plugin (Welnovel.Panel.Periphery.AS2M); this project's own codes (8 and 9 are unnamed in
        // the AS3D plugin's state list).
        Washing = 8,
        INJECTION_START = 9
    }
}
