/// <summary>
/// Parameterless void callback type; any matching method or lambda fits.
/// </summary>
public delegate void DialogueAction();
