using System.Reflection;
using System.Windows;
using System.Windows.Markup;

// общие сведения о сборке задаются следующим набором
// атрибутов; изменение значений этих атрибутов изменяет
// информацию, связанную со сборкой.
[assembly:AssemblyCompany("Welnovel-S")]
[assembly:AssemblyCopyright("Copyright © 2013")]
[assembly:AssemblyTrademark("")]
[assembly:AssemblyVersion("1.1.2210.400")]

[assembly:AssemblyProduct("MSD Tuner")]
[assembly:AssemblyTitle("Welnovel.Msd.Tuner")]
[assembly:AssemblyCulture("")]
