CREATE TABLE TBL_Props (
  ID VARCHAR(64) NOT NULL PRIMARY KEY,
  Val VARCHAR(255)
);
CREATE TABLE TBL_Injections (
  ID VARCHAR(64) NOT NULL PRIMARY KEY,
  Project VARCHAR(1024),
  InjectionDate DATE,
  Number1 INTEGER,
  Number2 INTEGER,
  Sample VARCHAR(255),
  SamplingPlace VARCHAR(255),
  CalculationDate DATE,
  ErrorType INTEGER,
  InjectionType INTEGER,
  AirCorrectionType INTEGER,
  MethanDetectionType INTEGER,
  CalibrationMixture VARCHAR(255),
  Warnings VARCHAR(8000),
  BurnTemperature DOUBLE PRECISION,
  MeasureTemperature DOUBLE PRECISION,
  MeasurePressure DOUBLE PRECISION,
  RefData VARCHAR(8000)
);
CREATE TABLE TBL_Calibrations (
  InjectionID VARCHAR(64) NOT NULL,
  ComponentName VARCHAR(255),
  K1 DOUBLE PRECISION,
  K2 DOUBLE PRECISION,
  K3 DOUBLE PRECISION,
  KAvg DOUBLE PRECISION,
  Divergence DOUBLE PRECISION,
  MaxDivergence DOUBLE PRECISION
);
CREATE TABLE TBL_Concentrations (
  InjectionID VARCHAR(64) NOT NULL,
  ComponentName VARCHAR(255),
  ComponentToken VARCHAR(255),
  MolarPercent DOUBLE PRECISION,
  VolumePercent DOUBLE PRECISION,
  MassPercent DOUBLE PRECISION
);
CREATE TABLE TBL_ConcentrationUncerts (
  ComponentToken VARCHAR(255) NOT NULL,
  ConcBoundLow DOUBLE PRECISION,
  ConcBoundHigh DOUBLE PRECISION,
  ValueCoeffMul DOUBLE PRECISION,
  ValueCoeffSum DOUBLE PRECISION
);
CREATE TABLE TBL_GasParams (
  InjectionID VARCHAR(64) NOT NULL,
  ParamName VARCHAR(255),
  IdealGas DOUBLE PRECISION,
  RealGas DOUBLE PRECISION,
  ConvergenceIdeal DOUBLE PRECISION,
  ConvergenceReal DOUBLE PRECISION,
  UncertaintyIdeal DOUBLE PRECISION,
  UncertaintyReal DOUBLE PRECISION,
  MaxUncertainty DOUBLE PRECISION,
  Round INTEGER
);
CREATE TABLE TBL_GasParamUncerts (
  ParamName VARCHAR(255) NOT NULL,
  ValueCoeffMul DOUBLE PRECISION,
  ValueCoeffSum DOUBLE PRECISION
);
