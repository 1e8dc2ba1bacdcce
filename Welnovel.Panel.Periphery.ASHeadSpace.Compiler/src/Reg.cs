// The registers of the sampler's byte-code machine and the program's debug labels are those of
// Welnovel.Periphery.Compilers (Reg in CommandBuilder.Enums.cs, DebugInfo, DebugInfoEx, StringBuilderEx); this
// compiler's builder uses them under the same names.
global using Reg = Welnovel.Periphery.Compilers.Reg;
global using DebugInfo = Welnovel.Periphery.Compilers.DebugInfo;
global using DebugInfoEx = Welnovel.Periphery.Compilers.DebugInfoEx;
global using StringBuilderEx = Welnovel.Periphery.Compilers.StringBuilderEx;
