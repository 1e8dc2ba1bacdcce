// The AS3DU error codes that the headspace sampler reports are Welnovel.Periphery.AS3DU's AS3DUError.
global using AS3DUError = Welnovel.Periphery.AS3DU.AS3DUError;
