// The sampler's error code of the state frame (7 bits) is Welnovel.Periphery.AS3DU's AS3DUError, the same
// codes; its names are also the keys "HSError_" + name of this part's resources.
global using HSError = Welnovel.Periphery.AS3DU.AS3DUError;
