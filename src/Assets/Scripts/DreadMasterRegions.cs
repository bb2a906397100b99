// The world's main regions; each holds DreadSubRegions.
[System.Serializable]
public enum DreadMasterRegions    { None, Starting, Hallowshire, Endless, Clockwork, Underlands, VelaShip, MushroomIsle, ObservatoryIsle, DemoIsle }
