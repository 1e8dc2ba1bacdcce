// The registers of the sampler's byte-code machine are those of 168 Welnovel.Periphery.Compilers
// (Reg in CommandBuilder.2.cs); this compiler's builder uses them under the same name.
global using Reg = Welnovel.Periphery.Compilers.Reg;
