// Index into AtmosphereAudio.atmosphereDatabase.
[System.Serializable]
public enum AtmosphereType        { Default, Town }
