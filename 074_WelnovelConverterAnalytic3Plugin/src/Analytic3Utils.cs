using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Analytic3Plugin.DataClasses;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic3Plugin
{
    /// <summary>
    /// Системные утилиты.
    /// <remarks>
    /// Статические члены класса позволяют выполнять действия системного характера по работе с данными, передаваемыми в качестве параметров.
    /// </remarks>
    /// </summary>
    internal class Analytic3Utils
    {
    }
}
